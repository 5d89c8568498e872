/*
 * Converts a string-to-string dictionary to and from JSON by copying it into an array of key/value
 * objects, because JsonUtility cannot serialize dictionaries. The two serializable classes below
 * are that wire format. ToJSON produces {"items":[{"key":..,"value":..}]}, and FromJSON expects
 * that same shape back.
 */
using System.Collections.Generic;
using UnityEngine;

public static class JSONUtils {
    public static string ToJSON(Dictionary<string, string> dictionary) {
        List<StringStringDictionary> pairs = new List<StringStringDictionary>();
        foreach (var pair in dictionary) {
            pairs.Add(new StringStringDictionary {
                key = pair.Key,
                value = pair.Value
            });
        }

        return JsonUtility.ToJson(new StringStringDictionaryArray {
            items = pairs.ToArray()
        });
    }

    public static Dictionary<string, string> FromJSON(string json) {
        StringStringDictionaryArray container = JsonUtility.FromJson<StringStringDictionaryArray>(json);
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        for (int i = 0; i < container.items.Length; i++) {
            // Dictionary.Add throws on a repeated key, so JSON that lists the same key twice fails
            // rather than keeping one of the values.
            dictionary.Add(container.items[i].key, container.items[i].value);
        }

        return dictionary;
    }
}

[System.Serializable]
public class StringStringDictionary {
    public string key;
    public string value;
}

[System.Serializable]
public class StringStringDictionaryArray {
    public StringStringDictionary[] items;
}
