/*
 * Prepares per-session state for the overlay through two Harmony prefixes. When the menu turns its
 * loading screen on, the first prefix hides parts of the menu and starts a coroutine that loads
 * the image and audio files, raising EDJM_Base.instance.FilesLoading while they load. When
 * StartOfRound wakes, the second prefix resets two EDJM_Update flags, has only the host or server
 * spawn the shared network object, rebuilds the two per-enemy flag lists from the current config
 * values, and then creates the Overlay object. Neither prefix returns a bool, so the patched game
 * methods still run after them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Creates the canvas and loads files since the whole deal with loading images as sprites is kindof fucked
/// </summary>
internal class EDJM_CreateOverlay : MonoBehaviour
{
    public static IEnumerator LoadFiles()
    {
        // The short wait means the loading starts in a later frame, not in the frame where the
        // loading screen was switched on.
        yield return new WaitForSeconds(0.1f);

        // FilesLoading is true only between these two points, and no yield separates the two
        // loader calls, so both run within one coroutine step.
        EDJM_Base.instance.FilesLoading = true;
        Log.Write.LogInfo("Loading files...");

        Images.GetImages();
        AudioFiles.GetAudioFiles();

        EDJM_Base.instance.FilesLoading = false;

        Log.Write.LogInfo("Files finished loading successfully.");
        yield break;
    }

    /// <summary>
    /// As a prefix, this runs before MenuManager.SetLoadingScreen and sees the same isLoading
    /// argument the game method receives.
    /// </summary>
    [HarmonyPatch(typeof(MenuManager), "SetLoadingScreen")]
    [HarmonyPrefix]
    static void LoadImagesAndAudio(bool isLoading, MenuManager __instance)
    {
        // Only a call that turns loading on starts a load. A call with false passes through
        // untouched, and each switch-on starts a new LoadFiles run.
        if (isLoading)
        {
            __instance.menuButtons.SetActive(false);
            __instance.loadingScreen.SetActive(true);
            __instance.serverListUIContainer.SetActive(false);
            __instance.MenuAudio.volume = 0.2f;
            // The coroutine runs on the MenuManager, so Unity keeps it going only while that
            // object stays active and alive.
            __instance.StartCoroutine(LoadFiles());
            isLoading = false;
        }
    }

    /// <summary>
    /// Creates the image overlay on game awake and sets any needed fields
    /// </summary>
    [HarmonyPatch(typeof(StartOfRound), "Awake")]
    [HarmonyPrefix]
    static void CreateImageOverlayAndLoadConfigs(StartOfRound __instance)
    {
        // Both flags go back to false every time StartOfRound wakes, so anything in EDJM_Update
        // that reads them starts from false again in each new session.
        EDJM_Update.NetworkObjectFound = false;
        EDJM_Update.begunSearch = false;

        GameObject overlayObject;

        // Only the host or server instantiates and spawns the network object. Netcode's spawn
        // replication brings the object to the clients.
        if (NetworkManager.Singleton.IsHost || NetworkManager.Singleton.IsServer)
        {
            var networkObject = UnityEngine.Object.Instantiate(EDJM_GameNetworkManager.networkPrefab, Vector3.zero, Quaternion.identity);

            // destroyWithScene: false keeps the spawned object alive when the scene it was spawned
            // in unloads.
            networkObject.GetComponent<Unity.Netcode.NetworkObject>().Spawn(destroyWithScene: false);
        }

        // Clearing first makes each wake replace the flags rather than append to them. Without it,
        // index lookups would keep reading the entries added by the first session.
        EDJM_Base.CollidableEnemies.Clear();
        EDJM_Base.TriggerEnemies.Clear();

        //Collidable Enemies
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideBlob.Value);
        // The position in this list is the lookup key, because EDJM_AIPatch reads
        // CollidableEnemies[(int)enemy]. Blob is index 0, BushWolf index 1, and so on through
        // RadMech at 26, so this order has to match the numeric values of EDJM_Enemies.
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideBushWolf.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideButler.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideButlerBees.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideManeater.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideClaySurgeon.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideTulipSnake.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideCoilhead.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideHoarderBug.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideGhostGirl.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideBracken.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideNutcracker.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideJester.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideEyelessDog.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideRoamingLocust.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideForestGiant.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideBaboonHawk.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideThumper.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideManticoil.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideCentipedeSam.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideSandworm.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideSporeLizard.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideCircuitBees.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideBunkerSpider.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideMasked.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideLassoMan.Value);
        EDJM_Base.CollidableEnemies.Add(ConfigEntries.OnCollideRadMech.Value);

        //Trigger Enemies
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnBlob.Value);
        // TriggerEnemies follows the same 27-entry enemy order, filled from the CallEventsOn
        // settings, so one enum value indexes both lists.
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnBushWolf.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnButler.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnButlerBees.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnManeater.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnClaySurgeon.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnTulipSnake.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnCoilhead.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnHoarderBug.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnGhostGirl.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnBracken.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnNutcracker.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnJester.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnEyelessDog.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnRoamingLocust.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnForestGiant.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnBaboonHawk.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnThumper.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnManticoil.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnCentipedeSam.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnSandworm.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnSporeLizard.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnCircuitBees.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnBunkerSpider.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnMasked.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnLassoMan.Value);
        EDJM_Base.TriggerEnemies.Add(ConfigEntries.CallEventsOnRadMech.Value);

        // AddComponent<Overlay> runs before Overlay.Create, so the component already exists in the
        // scene when Create is called.
        overlayObject = new GameObject("Overlay");
        overlayObject.AddComponent<Overlay>();
        Overlay.Create("Systems/UI/Canvas");
    } 
}
