/*
 * Supplies random first and last names, read one per line from the text resources
 * "displayNameFirst" and "displayNameLast". Both lists load together on the first request and then
 * stay in static fields. GenerateDisplayName joins a random first and last name and adds a
 * trailing "#".
 */
using System;
using System.Collections.Generic;
using SolitaireEngine;
using UnityEngine;

public static class DisplayNameProvider
{
    private static List<string> firstNames = new List<string>();
    private static List<string> lastNames = new List<string>();
    /// <summary>
    /// Set only after both lists are filled, so a load that throws partway is retried on the next
    /// request.
    /// </summary>
    private static bool loadedDisplayNames = false;

    public static string GenerateDisplayName()
    {
        return GetRandomFirstName() + GetRandomLastName() + "#";
    }

    public static string GetRandomFirstName()
    {
        if (!loadedDisplayNames)
        {
            LoadDisplayNames();
        }

        Rand randomizer = new Rand();
        // Next on an empty list would fail the index below, so each resource must hold at least
        // one name.
        int randFirstNameIndex = randomizer.Next(firstNames.Count);

        // Trim removes whitespace such as a '\r' left at the end of a line, which splitting on
        // '\n' keeps.
        return (firstNames[randFirstNameIndex].Trim());
    }

    public static string GetRandomLastName()
    {
        if (!loadedDisplayNames)
        {
            LoadDisplayNames();
        }

        Rand randomizer = new Rand();
        int randLastNameIndex = randomizer.Next(lastNames.Count);
        
        return (lastNames[randLastNameIndex].Trim());
    }

    ///////////////////
    // Name Loaders  //
    ///////////////////

    private static void LoadDisplayNames()
    {
        // First Name
        string[] lines = Resources.Load<TextAsset>("displayNameFirst").text.Split('\n');
        
        // Blank lines, such as the one after a trailing newline, are skipped.
        foreach (string line in lines)
        {
            if (!String.IsNullOrWhiteSpace(line))
            {
                firstNames.Add(line);
            }
        }
        
        string[] lastNameLines = Resources.Load<TextAsset>("displayNameLast").text.Split('\n');

        foreach (string line in lastNameLines)
        {
            if (!String.IsNullOrWhiteSpace(line))
            {
                lastNames.Add(line);
            }
        }
        
        // LoadDisplayNames never clears the lists, so this flag is what keeps a second load from
        // adding duplicate names.
        loadedDisplayNames = true;
    }
}
