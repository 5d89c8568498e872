using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LoginCountryCode 
{
    public string country;
}

/// <summary>
/// Country list read from the "countrycodes" text resource, one listing per line.
/// </summary>
public static class LoginCountryCodeLookup
{
    public struct CountryCodeListing
    {
        public string countryName;
        public string countryCode;
    }
    public static List<CountryCodeListing> countryCodeListings = new List<CountryCodeListing>();

    /// <summary>
    /// Each line must be two quoted fields separated by a comma, e.g. "\"UNITED KINGDOM\",\"GB\"".
    /// A blank line or one without a comma makes Substring throw, so the file must not end with a
    /// trailing newline.
    /// </summary>
    public static void LoadCountryCodes()
    {
        TextAsset countryCodesTxt = Resources.Load<TextAsset>("countrycodes");
        string[] lines = countryCodesTxt.text.Split('\n');

        // Replaces rather than appends, so calling this again does not duplicate entries.
        countryCodeListings = new List<CountryCodeListing>();
        foreach (string line in lines)
        {
            // The last comma is taken as the separator so a country name may itself contain
            // commas.
            int countryCodeSeparatorIndex = line.LastIndexOf(',');
            string countryName = line.Substring(0, countryCodeSeparatorIndex).Trim();
            string countryCode = line.Substring(countryCodeSeparatorIndex + 1).Trim();

            // Strips out those pesky quotation marks
            countryName = countryName.Substring(1, countryName.Length - 2);
            // Removes one leading and one trailing character, assumed to be the quotes; a field
            // shorter than two characters throws.
            countryCode = countryCode.Substring(1, countryCode.Length - 2);

            CountryCodeListing currentListing = new CountryCodeListing { countryName = countryName, countryCode = countryCode };
            countryCodeListings.Add(currentListing);
        }
    }

    /// <summary>
    /// Takes an index into countryCodeListings and returns "" when it is out of range.
    /// GetCountryCodeByName passes the index of a country name, -1 for a name not listed.
    /// </summary>
    public static string GetCountryCode(int dropDownValue)
    {
        string returnCountryCode = "";
        if (0 <= dropDownValue && dropDownValue < countryCodeListings.Count)
        {
            // This returns the country name, not the code, and that name is what gets sent as the
            // country.
            returnCountryCode = countryCodeListings[dropDownValue].countryName;
        }

        return returnCountryCode;
    }

    /// <summary>
    /// GetCountryCode for the listing of the given country name; a name not listed, such as the
    /// "Select country" placeholder, gives "".
    /// </summary>
    public static string GetCountryCodeByName(string countryName)
    {
        return GetCountryCode(countryCodeListings.FindIndex(listing => listing.countryName == countryName));
    }
}
