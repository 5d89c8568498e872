/*
 * A JSON reply for a currency grant, parsed with JsonUtility, whose keys must match the two field
 * names.
 */
using System;

[Serializable]
public class VirtualCurrencyAddResponse
{
    public int valueAdded;
    public int currentBalance;

    public static VirtualCurrencyAddResponse CreateFromJSON(string jsonString)
    {
        return UnityEngine.JsonUtility.FromJson<VirtualCurrencyAddResponse>(jsonString);
    }

}
