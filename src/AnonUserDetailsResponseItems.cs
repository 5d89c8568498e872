/*
 * Serializable response item pairing a status string with a list of attribute entries.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class AnonUserDetailsResponseItems
{
    public string status;
    public List<AnonUserDetailsResponseAtributes> attributes;
}
