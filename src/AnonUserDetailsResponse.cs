/*
 * Serializable holder for a user-details response: a rels string and one item.
 */
using System;

[Serializable]
public class AnonUserDetailsResponse
{
    public string rels;
    public AnonUserDetailsResponseItems item;
}
