/*
 * Stand-in for Unity's UI, networking and scene modules (UnityEngine.UI,
 * UnityEngine.UnityWebRequestAudioModule, UnityEngine.SceneManagement), which the game process
 * provides. A web request here reads a file:// path at once; Image keeps its sprite and colour.
 */
using System;
using System.IO;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1, 1);

        /// <summary>A UI graphic lives on a RectTransform; it takes the place of the plain one.</summary>
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        internal string uri;
        internal AudioClip clip;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = new Uri(uri).LocalPath;
            clip = new AudioClip { name = Path.GetFileNameWithoutExtension(path), data = File.ReadAllBytes(path) };
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest { uri = uri };
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => www.clip;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The plugin imports this namespace and calls nothing in it.</summary>
    public static class SceneManager
    {
    }
}
