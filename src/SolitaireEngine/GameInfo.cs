/*
 * Parses game-file text line by line into top-level settings and a list of stack descriptions. A
 * line that is not a stack line stores everything after its first space under its first word, and
 * a repeated key keeps the last value. A stack line is split on '|': the first part gives the
 * stack type and its key:value properties, and each later part gives a named list of rule words.
 */
using System;
using System.Collections.Generic;

namespace SolitaireEngine
{
    /// <summary>
    /// A parsed game file. Each line is "key value" (game, variant, deck, scoring) or
    /// "stack Type key:value ... | move: words | build: words | win: words | deal: words";
    /// '#' starts a comment line.
    /// </summary>
    public class GameInfo
    {
        public class StackInfo
        {
            public string type;
            public Dictionary<string, string> values = new Dictionary<string, string>();

            public string Get(string key, string fallback)
            {
                return values.TryGetValue(key, out string v) ? v : fallback;
            }
        }

        public Dictionary<string, string> settings = new Dictionary<string, string>();
        public List<StackInfo> stacks = new List<StackInfo>();

        public GameInfo(string text)
        {
            // Splitting on '\n' alone also works for CRLF text, since Trim removes the trailing
            // '\r'.
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                string[] keyRest = line.Split(new[] { ' ' }, 2);
                string rest = keyRest.Length > 1 ? keyRest[1].Trim() : "";
                if (keyRest[0] != "stack")
                {
                    settings[keyRest[0]] = rest;
                    continue;
                }
                string[] parts = rest.Split('|');
                string[] props = parts[0].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                // props[0] is the stack type: "stack Tableau x:1 y:2" gives type Tableau, with x
                // "1" and y "2".
                StackInfo info = new StackInfo { type = props[0] };
                for (int i = 1; i < props.Length; i++)
                {
                    string[] kv = props[i].Split(':');
                    info.values[kv[0]] = kv[1];
                }
                // Rule words keep a leading space, as ReflectObject reads " name:value".
                for (int i = 1; i < parts.Length; i++)
                {
                    // A rule part such as "build: descending alternating" gives key build and
                    // value " descending alternating".
                    int colon = parts[i].IndexOf(':');
                    info.values[parts[i].Substring(0, colon).Trim()] = " " + parts[i].Substring(colon + 1).Trim();
                }
                stacks.Add(info);
            }
        }

        public string Get(string key, string fallback)
        {
            return settings.TryGetValue(key, out string v) ? v : fallback;
        }
    }
}
