/*
 * Decides, after the game kills a player, whether the local player's death should trigger the
 * scare overlay. A Harmony postfix on PlayerControllerB.KillPlayer ignores every other player,
 * then walks an ordered else-if chain from the catch-all option through enemy, trap and plain
 * cause-of-death checks. The first branch that matches decides, and a firing branch calls
 * DisplayImage, which picks a random image and sound.
 */
using System;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using Random = UnityEngine.Random;

internal class EDJM_Player : MonoBehaviour
{
    /// <summary>
    /// Patches to detect player's death
    /// </summary>
    [HarmonyPatch(typeof(PlayerControllerB), "KillPlayer")]
    [HarmonyPostfix]
    public static void PlayerDeathPatch(PlayerControllerB __instance, Vector3 bodyVelocity, bool spawnBody, CauseOfDeath causeOfDeath, int deathAnimation, Vector3 positionOffset)
    {
        if (__instance != GameNetworkManager.Instance.localPlayerController) return;
        
        Log.Write.LogInfo($"Player {__instance.playerUsername} was killed by {EDJM_Base.LastEnemyToDamageThisClient}. Enemy set recently? {EDJM_Base.EnemySetRecently}");

        if (ConfigEntries.CallEventsOnDefault.Value is true)
        {
            DisplayImage();
        }
        else if (EDJM_Base.EnemySetRecently)
        {
            // Once an enemy was set recently, only that enemy's TriggerEnemies entry decides; the
            // trap and cause branches below are not reached even when it is false.
            if (EDJM_Base.TriggerEnemies[(int)EDJM_Base.LastEnemyToDamageThisClient]) DisplayImage();
        }
        else if (EDJM_AIPatch.NutcrackerJustShot && causeOfDeath == CauseOfDeath.Gunshots && EDJM_Base.TriggerEnemies[(int)EDJM_Enemies.Nutcracker])
        {
            DisplayImage();
        }
        else if (EDJM_AIPatch.LandmineJustWentOff && causeOfDeath == CauseOfDeath.Blast && ConfigEntries.CallEventsOnLandmine.Value is true)
        {
            DisplayImage();
        }
        else if (EDJM_AIPatch.TurretJustShotClient && causeOfDeath == CauseOfDeath.Gunshots && ConfigEntries.CallEventsOnTurret.Value is true)
        {
            DisplayImage();
        }
        else if (EDJM_AIPatch.SpikeTrapKilledPlayer && causeOfDeath == CauseOfDeath.Crushing && ConfigEntries.CallEventsOnSpikeTrap.Value is true)
        {
            DisplayImage();
            // Only this flag is cleared here, so a later crushing death needs the spike trap to
            // set it again.
            EDJM_AIPatch.SpikeTrapKilledPlayer = false;
        }
        else if (causeOfDeath == CauseOfDeath.Gunshots && ConfigEntries.CallEventsOnShot.Value is true)
        {
            DisplayImage();
        }
        else if (causeOfDeath == CauseOfDeath.Gravity && ConfigEntries.CallEventsOnFall.Value is true)
        {
            DisplayImage();
        }
        else if (causeOfDeath == CauseOfDeath.Drowning && ConfigEntries.CallEventsOnDrown.Value is true)
        {
            DisplayImage();
        }
    }

    private static void DisplayImage()
    {
        // Both indices fall in [0, count) of their lists, and the 0.5 second pause holds the image
        // before it fades. A death skips the cooldown unless DoDelayOnDeath is true.
        Overlay.Display(
            Random.Range(0, Images.GetSize()),
            Random.Range(0, AudioFiles.GetSize()),
            0.5f,
            !ConfigEntries.DoDelayOnDeath.Value);
    }
}
