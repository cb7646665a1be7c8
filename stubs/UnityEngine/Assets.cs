// Stands in for UnityEngine's asset types and Resources: text files are read from disk, other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache() { cache.Clear(); }

        static string Root { get { return Application.dataPath + "/Resources"; } }

        static string FindFile(string path)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var stem = Path.GetFileName(full);
            if (File.Exists(full)) return full;
            foreach (var f in Directory.GetFiles(dir, stem + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
            return null;
        }

        static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var file = type.IsAssignableFrom(typeof(TextAsset)) ? FindFile(path) : null;
            if (file != null) return Cached("text:" + path, () => new TextAsset(File.ReadAllBytes(file)) { name = LastPart(path) });
            // Where no text file is found, GameObject and component types are served from a cached
            // blank prefab named after the last path part, even when no asset exists there, while
            // Unity's Resources.Load returns null for a missing path.
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = (GameObject)Cached("prefab:" + path, () => Placeholder(LastPart(path)));
                return type == typeof(Object) || type == typeof(GameObject) ? (Object)prefab : prefab.GetComponent(type);
            }
            if (type == typeof(TextAsset) || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null && !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            // Other concrete types also get a cached blank instance with no file behind it, where
            // Unity would return null.
            return Cached(type.FullName + ":" + path, () =>
            {
                var blank = (Object)Activator.CreateInstance(type, true);
                blank.name = LastPart(path);
                return blank;
            });
        }

        /// <summary>One asset object per path, as Unity returns the same asset to every load.</summary>
        static Object Cached(string key, Func<Object> make)
        {
            Object found;
            if (!cache.TryGetValue(key, out found) || !found) cache[key] = found = make();
            return found;
        }

        /// <summary>A blank prefab: kept out of the scene, with the placeholder rules on.</summary>
        internal static GameObject Placeholder(string name)
        {
            var go = new GameObject(name, false);
            go.placeholder = true;
            return go;
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var all = LoadAll(path, typeof(T));
            var result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }
        public static Object[] LoadAll(string path, Type type)
        {
            var list = new List<Object>();
            var dir = Path.Combine(Root, path);
            // Only text files are listed here, each call making new objects; Unity returns every
            // asset of the type under the folder, textures and prefabs included.
            if (Directory.Exists(dir) && type.IsAssignableFrom(typeof(TextAsset)))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    if (!f.EndsWith(".meta")) list.Add(new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) });
            return list.ToArray();
        }

        /// <summary>
        /// Does nothing here; Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Completes at once here; Unity unloads unused assets over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
    }

    public class ScriptableObject : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, ETC_RGB4 = 34 }

    public class Texture : Object
    {
        public int width { get; protected set; } = 2;
        public int height { get; protected set; } = 2;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// Format and mipmap are ignored here, and the pixels are always kept as 32-bit colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }
        void Resize(int w, int h)
        {
            width = Math.Max(1, w); height = Math.Max(1, h);
            pixels = new Color32[width * height];
        }
        /// <summary>Reads the screen, which here is always black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = destY; y < destY + (int)source.height && y < height; y++)
                for (int x = destX; x < destX + (int)source.width && x < width; x++) pixels[y * width + x] = Color.black;
        }

        /// <summary>Reads the size and leaves blank pixels: images are not decoded here.</summary>
        internal bool LoadImage(byte[] data)
        {
            // JPG data gives false here, while Unity decodes JPG as well as PNG.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            Resize(BigEndian(data, 16), BigEndian(data, 20));
            return true;
        }
        static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }

        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        public byte[] EncodeToJPG(int quality) { return Jpeg.Encode(pixels, width, height, quality); }
        /// <summary>
        /// Does nothing here; Unity converts the texture to a compressed format.
        /// </summary>
        public void Compress(bool highQuality) { }

        /// <summary>A real PNG (8-bit RGBA) of the pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    var p = pixels[y * width + x];
                    raw.WriteByte(p.r); raw.WriteByte(p.g); raw.WriteByte(p.b); raw.WriteByte(p.a);
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, width); PutBigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            PutBigEndian(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public Vector2 pivot { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, textureRect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here, unlike a real clip, so a non-looping AudioSource is never reported as
        /// playing.
        /// </summary>
        public float length { get { return 0f; } }
    }

    /// <summary>A bundle file is never decoded: its assets are blank placeholders named after the request.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null;
        }
        public Object LoadAsset(string name)
        {
            return name == "AssetBundleManifest" ? new AssetBundleManifest { name = name } : (Object)Resources.Placeholder(name);
        }
        /// <summary>
        /// The argument is ignored and loaded objects stay as they are; Unity destroys them when it
        /// is true.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleManifest : Object
    {
        /// <summary>
        /// Empty here; Unity lists the bundles the manifest names.
        /// </summary>
        public string[] GetAllAssetBundles() { return new string[0]; }
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }
}
