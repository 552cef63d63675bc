/*
 * Stand-in for Unity's assets and media (textures, sprites, asset bundles, audio, animator,
 * collider), which the game process provides. An asset bundle here is a zip archive whose entry
 * names are the asset names; a GameObject asset lists one component type name a line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Reads the size of PNG or JPEG data; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && Encoding.ASCII.GetString(data, 1, 3) == "PNG")
            {
                width = BigEndian(data, 16, 4);
                height = BigEndian(data, 20, 4);
                return true;
            }
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return false;
            // JPEG: walk the segments to the start-of-frame marker, which holds the size.
            for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = BigEndian(data, i + 5, 2);
                    width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> entries;

        /// <summary>Null when the file is missing.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            using ZipArchive archive = ZipFile.OpenRead(path);
            return new AssetBundle { entries = archive.Entries.ToDictionary(e => e.FullName, Read) };
        }

        private static byte[] Read(ZipArchiveEntry entry)
        {
            using Stream stream = entry.Open();
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!entries.TryGetValue(name, out byte[] data)) return null;
            if (typeof(T) == typeof(Sprite))
            {
                var texture = new Texture2D(2, 2);
                texture.LoadImage(data);
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) as T;
            }
            // A GameObject asset is a prefab: it is not in the scene until it is instantiated.
            var prefab = new GameObject(Path.GetFileNameWithoutExtension(name), false);
            foreach (string typeName in Encoding.UTF8.GetString(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).First(t => t != null));
            }
            return prefab as T;
        }

        public void Unload(bool unloadAllLoadedObjects) => entries = null;
    }

    public enum AudioType
    {
        WAV,
        MPEG,
        OGGVORBIS
    }

    public class AudioClip : Object
    {
        internal byte[] data;
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;
        public float volume = 1f;
        /// <summary>The last clip given to PlayOneShot and the pitch it played at.</summary>
        public AudioClip lastPlayedClip;
        public float lastPlayedPitch;

        public void PlayOneShot(AudioClip clip)
        {
            lastPlayedClip = clip;
            lastPlayedPitch = pitch;
        }
    }

    public class Animator : Component
    {
        /// <summary>Triggers set and not yet consumed by a transition.</summary>
        public readonly HashSet<string> triggers = new HashSet<string>();

        public void SetTrigger(string name) => triggers.Add(name);

        public void ResetTrigger(string name) => triggers.Remove(name);
    }

    public class Collider : Component
    {
    }
}
