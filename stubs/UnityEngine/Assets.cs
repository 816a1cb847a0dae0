// Stand-in for the Unity engine (not the engine itself): materials, textures, text assets, Resources and RenderSettings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum TextureWrapMode
    {
        Clamp = 1
    }

    // Keeps its properties in dictionaries; nothing is drawn.
    public class Material : Object
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            Texture t;
            return textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float f;
            return floats.TryGetValue(name, out f) ? f : 0f;
        }
    }

    public class Texture : Object
    {
        TextureWrapMode m_WrapMode;

        public TextureWrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }
    }

    // Keeps the image file bytes (a PNG or JPEG, known by its header). No pixels are decoded.
    public sealed class Texture2D : Texture
    {
        byte[] m_Data;

        /// <summary>
        /// All four arguments are ignored, so the texture holds no pixels of that size. Unity
        /// allocates a texture with the given width, height, format and mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
        }

        // Replaces the bytes with the image's; false (texture unchanged) when the data is no PNG or JPEG.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadPngSize(data, out w, out h) && !ReadJpegSize(data, out w, out h))
            {
                return false;
            }
            m_Data = (byte[])data.Clone();
            return true;
        }

        // The image the texture holds, as it was loaded (no pixels are decoded or re-encoded here).
        public byte[] EncodeToPNG()
        {
            // A texture that never loaded an image gives an empty array. Unity would encode its
            // blank pixels into a real PNG.
            return m_Data == null ? new byte[0] : (byte[])m_Data.Clone();
        }

        public byte[] EncodeToJPG()
        {
            // Returns the same stored bytes as EncodeToPNG, so a texture loaded from a PNG yields
            // PNG data here. Unity always encodes a JPEG.
            return EncodeToPNG();
        }

        static bool ReadPngSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (d == null || d.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (d[i] != sig[i])
                {
                    return false;
                }
            }
            w = BigEndian(d, 16, 4);
            h = BigEndian(d, 20, 4);
            return w > 0 && h > 0;
        }

        static bool ReadJpegSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
            {
                return false;
            }
            int p = 2;
            while (p + 1 < d.Length)
            {
                if (d[p] != 0xFF)
                {
                    return false;
                }
                while (p < d.Length && d[p] == 0xFF)
                {
                    p++;
                }
                if (p >= d.Length)
                {
                    return false;
                }
                int marker = d[p++];
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA || p + 2 > d.Length)
                {
                    return false;
                }
                int len = BigEndian(d, p, 2);
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof)
                {
                    if (p + 7 > d.Length)
                    {
                        return false;
                    }
                    h = BigEndian(d, p + 3, 2);
                    w = BigEndian(d, p + 5, 2);
                    return w > 0 && h > 0;
                }
                p += len;
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++)
            {
                v = (v << 8) | d[at + i];
            }
            return v;
        }
    }

    public class TextAsset : Object
    {
        string m_Text;

        public TextAsset(string text)
        {
            m_Text = text;
        }

        public override string ToString()
        {
            return m_Text;
        }
    }

    // Prefabs registered by the host first, then files under Application.dataPath + "/Resources/"
    // (.json/.txt as TextAsset, .png/.jpg as Texture2D); null when nothing matches.
    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static void AddPrefab(string path, GameObject prefab)
        {
            prefabs[path] = prefab;
        }

        public static void ClearPrefabs()
        {
            prefabs.Clear();
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab) && systemTypeInstance.IsInstanceOfType(prefab))
            {
                return prefab;
            }
            string basePath = Path.Combine(Application.dataPath, "Resources", path);
            foreach (string ext in new[] { ".json", ".txt", ".png", ".jpg" })
            {
                string file = basePath + ext;
                if (!File.Exists(file))
                {
                    continue;
                }
                Object asset;
                if (!loaded.TryGetValue(file, out asset))
                {
                    asset = ReadAsset(file, ext);
                    if (asset == null)
                    {
                        continue;
                    }
                    asset.name = Path.GetFileName(path);
                    loaded[file] = asset;
                }
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    return asset;
                }
            }
            return null;
        }

        static Object ReadAsset(string file, string ext)
        {
            if (ext == ".json" || ext == ".txt")
            {
                return new TextAsset(File.ReadAllText(file));
            }
            Texture2D tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            return tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
        }
    }

    public sealed class RenderSettings
    {
        static Material m_Skybox = new Material();

        public static Material skybox
        {
            get { return m_Skybox; }
            set { m_Skybox = value; }
        }
    }
}
