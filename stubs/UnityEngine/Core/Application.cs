// Stand-in for Unity's Application, Debug, PlayerPrefs, Screen and Cursor (the engine is not here).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // From the PERSISTENT_DATA_PATH environment variable, else <current dir>/persistentData; created when missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "persistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Nothing quits here: the host sees Host.quitRequested.
        public static void Quit() { Host.quitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }

        // Nothing is drawn here.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        // Nothing is stored in PlayerPrefs here, so there is nothing to delete.
        public static void DeleteAll() { }
    }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.AutoRotation;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }
}
