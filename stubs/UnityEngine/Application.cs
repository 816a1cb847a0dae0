// Stand-in for the Unity engine (not the engine itself): Application paths and quit flag, Screen size, PlayerPrefs in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string m_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
        static string m_DataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');

        // Set by Quit(); the host loop reads it.
        public static bool quitRequested;

        // An existing, writable folder (created on first use).
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(m_PersistentDataPath);
                return m_PersistentDataPath;
            }
        }

        // The folder that holds Resources/.
        public static string dataPath
        {
            get { return m_DataPath; }
        }

        public static void SetPersistentDataPath(string path)
        {
            m_PersistentDataPath = Path.GetFullPath(path).TrimEnd('/', '\\');
        }

        public static void Quit()
        {
            // Only sets the flag for the host loop to read. Unity's Quit shuts the player down
            // itself (and is ignored in the editor).
            quitRequested = true;
        }
    }

    public sealed class Screen
    {
        static int m_Width = 1080;

        public static int width
        {
            get { return m_Width; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The height and fullscreen arguments are ignored and only the stored width changes.
            // Unity applies all three to the actual display.
            m_Width = width;
        }
    }

    // Values live in persistentDataPath/playerprefs.json, written on every Set and on Save, and read
    // again whenever persistentDataPath has changed since the last access.
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.json";
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string loadedFrom;

        public static bool HasKey(string key)
        {
            return Prefs().ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            string v;
            int i;
            return Prefs().TryGetValue(key, out v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out i) ? i : 0;
        }

        public static string GetString(string key)
        {
            string v;
            return Prefs().TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : "";
        }

        public static void SetInt(string key, int value)
        {
            Prefs()[key] = "i:" + value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Prefs()[key] = "s:" + (value ?? "");
            Save();
        }

        public static void Save()
        {
            Prefs();
            string file = Path.Combine(loadedFrom, FileName);
            string temp = file + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, file, true);
        }

        static Dictionary<string, string> Prefs()
        {
            string dir = Application.persistentDataPath;
            if (dir != loadedFrom)
            {
                loadedFrom = dir;
                values = new Dictionary<string, string>();
                string file = Path.Combine(dir, FileName);
                if (File.Exists(file))
                {
                    values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        ?? new Dictionary<string, string>();
                }
            }
            return values;
        }
    }
}
