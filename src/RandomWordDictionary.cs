/*
 * Loads a text asset with one word per line on Awake and converts it to uppercase. It then hands
 * out wordCount words, either picked at random with repeats allowed or taken as the longest words.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class RandomWordDictionary : MonoBehaviour
{
    private void Awake()
    {
        this.ProcessText();
    }

    private void ProcessText()
    {
        string upperCaseText = this.dictionaryFile.text.ToUpperInvariant();
        // CRLF is tried first so that it counts as a single break. A trailing newline leaves an
        // empty last entry.
        this.dictionaryWords = Regex.Split(upperCaseText, "\r\n|\n|\r");
    }

    public string[] getRandomWords()
    {
        string[] words = new string[this.wordCount];
        switch (this.mode)
        {
            case RandomWordDictionary.DictionaryMode.Random:
                for (int i = 0; i < this.wordCount; i++)
                {
                    words[i] = this.dictionaryWords[UnityEngine.Random.Range(0, this.dictionaryWords.Length)];
                }
                break;

            case RandomWordDictionary.DictionaryMode.Longest:
                // Sorts dictionaryWords in place, longest first. If wordCount exceeds the number
                // of words, the loop below throws IndexOutOfRangeException.
                Array.Sort(this.dictionaryWords, (string a, string b) => b.Length - a.Length);
                for (int j = 0; j < this.wordCount; j++)
                {
                    words[j] = this.dictionaryWords[j];
                }
                break;
        }
        return words;
    }

    public TextAsset dictionaryFile;
    public string[] dictionaryWords;
    public int wordCount = 1;
    public RandomWordDictionary.DictionaryMode mode;
    public enum DictionaryMode
    {
        Random,
        Longest,
    }
}
