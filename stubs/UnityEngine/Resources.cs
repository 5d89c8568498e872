// Stand-in for UnityEngine's Resources, TextAsset and GUIUtility. Resources reads the files in
// the "Resources" folder beside the running program; art the project lacks comes back as a
// blank placeholder Sprite or Texture2D named by its path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        const int SheetSize = 55;
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out var asset)) return asset;
            string file = FindFile(path);
            if (file != null && (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)))
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (systemTypeInstance == typeof(Sprite))
            {
                // A missing sprite comes back as a blank 64 by 64 sprite named by its path; Unity
                // gives null.
                asset = Sprite.Create(Blank(path), new Rect(0, 0, 64, 64), Vector2.one / 2f);
                asset.name = path;
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
                asset = Blank(path);
            return loaded[(path, systemTypeInstance)] = asset;
        }

        /// <summary>A sprite sheet: for sprites, a blank sheet of slots named like Unity's sliced sprites.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (typeof(T) != typeof(Sprite)) return new[] { Load<T>(path) }.Where(a => a != null).ToArray();
            Texture2D sheet = Blank(path);
            string baseName = Path.GetFileName(path);
            // Every sheet gives SheetSize blank slots named base_0 onward, however Unity would
            // slice it.
            return Enumerable.Range(0, SheetSize).Select(i =>
            {
                var s = Sprite.Create(sheet, new Rect(0, 0, 64, 64), Vector2.one / 2f);
                s.name = baseName + "_" + i;
                return (T)(Object)s;
            }).ToArray();
        }

        static Texture2D Blank(string path) => new Texture2D(64, 64) { name = path };

        static string FindFile(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.EnumerateFiles(dir).OrderBy(f => f).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Held in memory only, not the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}
