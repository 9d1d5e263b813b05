// Stand-in for the engine's resources (UnityEngine.Resources, TextAsset): what the host registered by path, else a text file under Resources/ beside the build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] data = new byte[0];
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly string[] extensions = { ".txt", ".xml", ".json", ".bytes" };

        // Host: what Load(path) answers.
        public static void Register(string path, Object asset) { registered[path] = asset; }

        public static Object Load(string path)
        {
            Object o;
            if (registered.TryGetValue(path, out o) && Object.Alive(o)) return o;
            foreach (string ext in extensions)
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        /// <summary>
        /// Empty here, so nothing is freed; Unity's UnloadAsset releases the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        internal static void Reset() { registered.Clear(); }
    }
}
