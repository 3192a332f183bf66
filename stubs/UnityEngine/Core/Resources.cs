// Stand-in for Unity's Resources and TextAsset (the engine is not here): registered assets, else files under the output's Resources/ folder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }

        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly string[] textExtensions = { ".txt", ".csv", ".tsv", ".json", ".bytes" };
        static readonly string[] soundExtensions = { ".wav", ".ogg", ".mp3" };

        // A registered asset (Host.Register), else a file <path>.<ext>, loaded once; null when there is neither.
        public static Object Load(string path)
        {
            Object asset;
            if (Host.registered.TryGetValue(path, out asset) || loaded.TryGetValue(path, out asset)) return asset;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string ext in textExtensions)
                if (asset == null && File.Exists(basePath + ext)) asset = new TextAsset(File.ReadAllText(basePath + ext));
            foreach (string ext in soundExtensions)
                if (asset == null && File.Exists(basePath + ext)) asset = AudioClip.FromFile(basePath + ext);
            if (asset == null && File.Exists(basePath + ".mat")) asset = Material.FromFile(basePath + ".mat");
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            loaded[path] = asset;
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }
}
