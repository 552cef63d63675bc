/*
 * Reads every file in the images folder beside the add-on, keeps those that decode in a static
 * list of textures, and builds sprites from them on request, by index or at random. GetImages
 * must run before Get or RandImage. FilesLoaded is false while loading and stays false when the
 * folder is missing and gets created. Instance holds no state, since every member is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

internal class Images
{
    /// <summary>
    /// A singleton that :
    ///     - Stores images into a List of Unity.Sprite
    ///     - Gets random images
    /// </summary>
    private static readonly object singletonLock = new();
    
    private static Images instance = null;
    private static string imageFolderLocation = Path.Combine(ModInfo.AssemblyLocation, "images");
    public static bool FilesLoaded = false;
    
    //List
    private static List<Texture2D> textures = new List<Texture2D>();
    
    private Images()
    {}

    public static Images Instance
    {
        get
        {
            lock (singletonLock)
            {
                if (instance == null) instance = new Images();
                return instance;
            }
        }
    }
        
    

    /// <summary>
    /// Get the amount of stored images.
    /// </summary>
    /// <returns>Returns an integer indiciting the number of sprites currently stored.</returns>
    public static int GetSize()
    {
        return textures.Count;
    }

    /// <summary>
    /// Get an image via index.
    /// </summary>
    /// <param name="index">The index of the image to get.</param>
    /// <returns>A Unity.Sprite corresponding to the given index.</returns>
    public static Sprite Get(int index)
    {
        // An index past the end is clamped to the last image, so with 4 images an index of 7
        // returns image 3.
        if (index >= textures.Count)
        {
            Log.Write.LogWarning("Index exceeds list size, Defaulting to end of list.");
            index = textures.Count - 1;
        }
        // Each call builds a new Sprite covering the whole texture, with its pivot at the centre.
        return Sprite.Create(textures[index], new Rect(0f, 0f, textures[index].width, textures[index].height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Get a random image.
    /// </summary>
    /// <returns>A Unity.Sprite.</returns>
    public static Sprite RandImage()
    {
        int size = textures.Count;
        // The upper bound is exclusive, so a size of 4 gives an index from 0 to 3.
        var randId = Random.Range(0, size);

        return Sprite.Create(textures[randId], new Rect(0f, 0f, textures[randId].width, textures[randId].height), new Vector2(0.5f, 0.5f));
    }
    
    /// <summary>
    /// Retrieves all images from /images/ and stores them in a list
    /// </summary>
    public static void GetImages()
    {
        FilesLoaded = false;
        Log.Write.LogInfo($"Attempting to retrieve images from {imageFolderLocation}.");
        
        if (Directory.Exists(imageFolderLocation) is false)
        {
            Log.Write.LogError($"Location is inaccessible or doesn't exist! Trying to create a valid directory...");
            Directory.CreateDirectory(imageFolderLocation);
            return;
        }
        else
        {
            // Clearing first means a reload replaces the list rather than appending to it.
            textures.Clear();
            byte[] byteTexture;
            Texture2D tex2d;
            // No extension filter is applied, so every file is read and passed to LoadImage.
            string[] files = Directory.GetFiles(imageFolderLocation);
            foreach (string file in files)
            {
                byteTexture = File.ReadAllBytes(file);
                // LoadImage resizes the texture to the decoded image's dimensions, so the starting
                // size has no effect.
                tex2d = new Texture2D(0, 0);
                // A file that does not decode is skipped rather than added as a broken texture.
                if (!tex2d.LoadImage(byteTexture)) continue;
                textures.Add(tex2d);
                
                Log.Write.LogInfo($"Loaded {Path.GetFileName(file)}");
            }
            
            Log.Write.LogInfo($"Images finished loading.");
            
            FilesLoaded = true;
        }
    }   
}
