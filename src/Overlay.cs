/*
 * Shows a sprite over a parent UI element with a sound, holds it for a pause, fades it out and
 * then enforces a cooldown. Awake stores the static instance, and Create must run next to parent
 * the object and add its Image and AudioSource. Display either routes through the network object
 * or calls DisplayClient directly. DisplayClient starts two coroutines: one fades the image, the
 * other times the cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

internal class Overlay : MonoBehaviour
{
    public static Overlay instance;
    private GameObject obj;
    private static Image image;
    private static AudioSource audioSource;
    /// <summary>
    /// True from a display until Delay plus pause plus fade time has passed; while it is set,
    /// DisplayClient refuses new images unless force is true.
    /// </summary>
    private static bool waiting;
    private static float cooldownElapsed;
    private static float cooldownDuration;
    
    private IEnumerator StartTimer(float duration)
    {
        waiting = true;
        cooldownElapsed = 0f;
        cooldownDuration = duration;
        while (cooldownElapsed < duration)
        {
            cooldownElapsed += Time.deltaTime;
            yield return null;
        }
        waiting = false;
    }

    public static void Display(int spriteIndex, int clipIndex, float pause = 0f, bool force = false)
    {
        if (ConfigEntries.Global.Value) EDJM_Base.networkObject.DisplayImage(spriteIndex, clipIndex, pause, force);
        else DisplayClient(spriteIndex, clipIndex, pause, force);
    }
    
    public static void DisplayClient(int spriteIndex, int clipIndex, float pause = 0f, bool force = false)
    {
        Sprite sprite = Images.Get(spriteIndex);
        AudioClip clip = AudioFiles.Get(clipIndex);
        
        
        if (!waiting || force is true)
        {
            float fadeOutTime = 1;

            // Min and max are scaled by 10 and the result is divided by 10. With min 1 and max 3
            // the fade lasts between 1 and 3 seconds; otherwise it lasts 1 second.
            if (ConfigEntries.DoRandom.Value is true)
                fadeOutTime = Random.Range(ConfigEntries.MinRandomFadeout.Value * 10, ConfigEntries.MaxRandomFadeout.Value * 10) / 10;


            // Stops the previous fade and timer so the new ones start from zero.
            instance.StopAllCoroutines();
            image.color = new Vector4(1, 1, 1, 1.5f);
            image.sprite = sprite;
            // With a fade of 2 and a pause of 0.5, the pitch is 0.9 + 2.5/10 = 1.15.
            audioSource.pitch = 0.9f + (fadeOutTime + pause)/10;
            audioSource.PlayOneShot(clip);
            
            Log.Write.LogInfo($"Displaying with a fade out time of {fadeOutTime} and a pause of {pause}, total duration of {fadeOutTime + pause}, pitch: {audioSource.pitch}");
            
            instance.StartCoroutine(instance.FadeOutOver(pause, fadeOutTime));
            // With Delay 5, a pause of 0.5 and a fade of 2, the cooldown lasts 7.5 seconds.
            instance.StartCoroutine(instance.StartTimer(ConfigEntries.Delay.Value + pause + fadeOutTime));
        }
        else
        {
            Log.Write.LogWarning($"Tried to display image, but cooldown isn't over! ({cooldownDuration - cooldownElapsed} second(s) left)");
        }
        
    }

    private IEnumerator FadeOutOver(float pause, float duration)
    {
        var final = new Vector4(1, 1, 1, 0);
        float normalisedTime = 1f;
        // This local time is separate from cooldownElapsed, which the cooldown timer uses.
        float time = 0;
        
        for(; time < pause; time += Time.deltaTime)
        {
            yield return null;
            image.rectTransform.sizeDelta = image.gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta;
        }

        time = 0;
        
        // Alpha falls linearly from 1 to 0 while the image is resized to its parent every frame,
        // and the last assignment guarantees it ends fully transparent.
        while (time < duration)
        {
            normalisedTime = time / duration;
            image.color = Color.Lerp(Vector4.one, final, normalisedTime);
            image.rectTransform.sizeDelta = image.gameObject.transform.parent.GetComponent<RectTransform>().sizeDelta;
            time += Time.deltaTime;
            yield return null;
        }
        image.color = final;
    }

    void Awake()
    {
        instance = this;
        obj = gameObject;
    }

    public static void Create(string path)
    {
        if (instance.obj == null) return;
        
        instance.obj.transform.parent = GameObject.Find(path).transform;
        instance.obj.AddComponent<UnityEngine.UI.Image>();
        instance.obj.AddComponent<AudioSource>();
        instance.obj.transform.localPosition = Vector3.zero;
        instance.obj.transform.localScale = Vector3.one;
        image = instance.obj.GetComponent<UnityEngine.UI.Image>();
        audioSource = instance.obj.GetComponent<AudioSource>();
        image.color = new Color(1f, 1f, 1f, 0f);
    }

}
