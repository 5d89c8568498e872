/*
 * Small helpers for the engine: linear interpolation for floats and ints, console logging, and
 * reflection over an object's public fields to set them from a rules string or to print the ones
 * that are set.
 */
using System;
using System.Reflection;

namespace SolitaireEngine {
    public class Utility {
        public static float Lerp(float from, float to, float percent)
        {
            float diff = to - from;
            return from + diff * percent;
        }

        public static int Lerp(int from, int to, float percent)
        {
            float diff = to - from;
            // The result is truncated toward zero: Lerp(0, 10, 0.55f) gives 5.5, which is returned
            // as 5.
            return (int)(from + diff * percent);
        }

        public static void Log(string s)
        {
            Console.WriteLine(s);
        }

        public static void ReflectObject(object obj, string rules)
        {
            if (rules == null)
                return;

            FieldInfo[] infos = obj.GetType().GetFields();

            foreach (var info in infos)
            {
                string name = info.Name.ToLower();
                object val = info.GetValue(obj);

                // Field names are lowercased and looked up as a plain case-sensitive substring of
                // rules; a bool that is found is set to true, never to false.
                int pos = rules.IndexOf(name);
                if (pos != -1)
                {
                    if (val is bool)
                        info.SetValue(obj, true);
                    else if (val is int)
                    {
                        // The text after " name" up to the next space is read as :value, so "a
                        // maxredeals:2" yields 2. A name at the very start also works, because
                        // IndexOf's -1 plus the space length lands right after the name.
                        string[] cols = rules.Substring(rules.IndexOf(" " + name) + name.Length + 1).Split(new char[] { ' ' });
                        string[] nameValue = cols[0].Split(new char[] { ':' });
                        int n;
                        if (nameValue.Length > 1 && int.TryParse(nameValue[1], out n))
                            info.SetValue(obj, n);
                    }
                }
            }
        }

        public static void PrintObject(object obj)
        {
            string text = "";

            FieldInfo[] infos = obj.GetType().GetFields();

            foreach (var info in infos)
            {
                string name = info.Name.ToLower();
                object val = info.GetValue(obj);

                if (val is bool)
                {
                    if ((bool)val == true)
                    {
                        text += name;
                        text += "\n";
                    }
                }
                else if (val is int)
                {
                    // Ints equal to -1 are left out, as are false bools and fields of any other
                    // type.
                    if ((int)val != -1)
                    {
                        text += name;
                        text += "=";
                        text += val;
                        text += "\n";
                    }
                }
            }

            Log(text);
        }
    }
}
