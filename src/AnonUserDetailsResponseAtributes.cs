/*
 * Serializable attribute entry in a user-details response, holding one playfab string.
 */
using System;


[Serializable]
public class AnonUserDetailsResponseAtributes
{
    public string playfab;

}
