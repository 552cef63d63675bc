/*
 * Registers the add-on's network prefab with Netcode once, from a Harmony postfix on the game's
 * GameNetworkManager.Start. The static field remembers the prefab, so every later Start call
 * returns at once.
 */
using System;
using GameNetcodeStuff;
using HarmonyLib;
using BepInEx;
using BepInEx.Configuration;
using LethalConfig;
using LethalConfig.ConfigItems;
using LethalConfig.ConfigItems.Options;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

internal class EDJM_GameNetworkManager : MonoBehaviour
{
    /// <summary>
    /// Stays set for the life of the process, and being non-null is what marks registration as
    /// done.
    /// </summary>
    public static GameObject networkPrefab;
    [HarmonyPatch(typeof(GameNetworkManager), "Start")]
    [HarmonyPostfix]
    public static void StartPatch()
    {
        if (networkPrefab != null) return; //Return if object is created
        networkPrefab = EDJM_Base.NetworkPrefab; //Create object if not already created
        networkPrefab.AddComponent<EDJMNetworkObject>(); //Add EDJMNetworkObject to NetworkObject
        Log.Write.LogInfo("NetworkObject prefab registered.");
        NetworkManager.Singleton.AddNetworkPrefab(networkPrefab); //Add NetworkObject to NetworkManager list
    }
}
