/*
 * Finds the spawned network object by name from a prefix on StartOfRound.Update and stores its
 * component in EDJM_Base.networkObject. It retries every frame for 30 real-time seconds from the
 * first Update after each StartOfRound Awake, then logs one warning and stops trying.
 */
using System;
using HarmonyLib;
using Unity.Netcode;
using UnityEngine;

internal class EDJM_Update : MonoBehaviour
{
    private static float searchStartTime;
    public static bool NetworkObjectFound = false;
    internal static bool begunSearch = false;
    private static bool giveUpWarningDue = true;

    [HarmonyPatch(typeof(StartOfRound), "Update")]
    [HarmonyPrefix]
    private static void UpdatePatch(StartOfRound __instance)
    {
        // The first call passes through !begunSearch and starts the window, and a failed lookup
        // leaves NetworkObjectFound false so the next frame retries.
        if (!NetworkObjectFound && (Time.realtimeSinceStartup <= searchStartTime + 30 || !begunSearch))
        {
            if (!begunSearch)
            {
                searchStartTime = Time.realtimeSinceStartup;
                begunSearch = true;
            }

            try
            {
                Log.Write.LogWarning($"Trying to get NetworkObject");
                // The leading slash limits the search to root objects, and (Clone) is the suffix
                // Unity gives instantiated copies.
                EDJM_Base.networkObject = GameObject.Find("/EDJMNetworkObject(Clone)").GetComponent<EDJMNetworkObject>();
                NetworkObjectFound = true;
                Log.Write.LogInfo($"Successfully found NetworkObject");
            }
            catch (Exception)
            {
                // Not spawned yet: NetworkObjectFound stays false and the next frame tries again.
            }
        }
        else if (Time.realtimeSinceStartup > searchStartTime + 30 && giveUpWarningDue && !NetworkObjectFound)
        {
            // Cleared so the give-up warning is logged only once.
            giveUpWarningDue = false;
            Log.Write.LogWarning($"Could not find NetworkObject, assuming it does not exist. ({Time.realtimeSinceStartup}, {searchStartTime + 30})");
        }
    }
}
