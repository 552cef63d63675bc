using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

internal class AudioFiles
{
    private static readonly object singletonLock = new();
    private static AudioFiles instance;
    /// <summary>
    /// List order follows Directory.GetFiles, and indices passed in from elsewhere resolve against
    /// this list on whichever machine reads them.
    /// </summary>
    private static List<AudioClip> audioClips = new();
    private static string audioFolderLocation = Path.Combine(ModInfo.AssemblyLocation, "audios");
    public static bool FilesLoaded = false;

    private AudioFiles()
    {
    }

    public static AudioFiles Instance
    {
        get
        {
            lock (singletonLock)
            {
                if (instance == null)
                    instance = new AudioFiles();
                return instance;
            }
        }
    }

    /// <summary>
    /// Get the amount of stored audio files.
    /// </summary>
    /// <returns>Returns an integer indiciting the number of sounds currently stored.</returns>
    public static int GetSize()
    {
        return audioClips.Count;
    }

    /// <summary>
    /// Get an audio file via index.
    /// </summary>
    /// <param name="index">The index of the audio file to get.</param>
    /// <returns>An audio clip corresponding to the given index.</returns>
    public static AudioClip Get(int index)
    {
        return audioClips[index];
    }

    /// <summary>
    /// Get a random audio file.
    /// </summary>
    /// <returns>A AudioClip.</returns>
    public static AudioClip RandAudio()
    {
        int size = audioClips.Count;
        // Random.Range with ints excludes the upper bound, so with 3 clips randId is 0, 1 or 2.
        var randId = Random.Range(0, size);

        return audioClips[randId];
    }

    /// <summary>
    /// Retrieves all audio files from /audios/ and stores them in a list
    /// </summary>
    public static void GetAudioFiles()
    {
        FilesLoaded = false;
        Log.Write.LogInfo($"Attempting to retrieve audio files from {audioFolderLocation}.");

        if (Directory.Exists(audioFolderLocation) is false)
        {
            Log.Write.LogError($"Location is inaccessible or doesn't exist! Trying to create a valid directory...");
            // The new folder is empty, so the method returns without clearing the list or setting
            // FilesLoaded.
            Directory.CreateDirectory(audioFolderLocation);
            return;
        }
        else
        {
            audioClips.Clear();
            AudioClip clip;
            AudioType audioType = AudioType.WAV;
            string[] files = Directory.GetFiles(audioFolderLocation);
            string extension;
            bool doGet = true;

            
            foreach (string file in files)
            {
                doGet = true;
                extension = Path.GetExtension(file);
                // The match is exact and case-sensitive, so a file ending .WAV sets doGet false
                // and is skipped.
                if (extension == ".wav") audioType = AudioType.WAV;
                else if (extension == ".mp3") audioType = AudioType.MPEG;
                else if (extension == ".ogg") audioType = AudioType.OGGVORBIS;
                else doGet = false;

                if (doGet is true)
                {
                    // The using declaration disposes the request at the end of each loop pass.
                    using var www = UnityWebRequestMultimedia.GetAudioClip("file://" + file, audioType);
                    // Polling sleeps 100 ms at a time, blocking the calling thread until the read
                    // finishes.
                    var op = www.SendWebRequest();
                    
                    while (!op.isDone) Thread.Sleep(100);
                    
                    clip = DownloadHandlerAudioClip.GetContent(www);

                    // Clips are appended in file order, so a clip's index is its position among
                    // the accepted files.
                    audioClips.Add(clip);
                    Log.Write.LogInfo($"Loaded {Path.GetFileName(file)}");
                }
            }
            
            Log.Write.LogInfo($"Audio files finished loading.");
            
            FilesLoaded = true;
        }
    }
}
