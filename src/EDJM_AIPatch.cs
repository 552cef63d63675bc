using System;
using System.Collections;
using System.Collections.Generic;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

/// <summary>
/// Harmony patches on enemy AI and hazards. Short-lived static flags record "this just happened"
/// for other code to read within the same brief moment.
/// </summary>
internal class EDJM_AIPatch : MonoBehaviour
{
    /// <summary>
    /// Each of these flags is set true for about 0.1 s by the coroutines below. Readers must check
    /// them within that window.
    /// </summary>
    public static bool NutcrackerJustShot = false;
    public static bool LandmineJustWentOff = false;
    public static bool TurretJustShotClient = false;
    public static bool SpikeTrapKilledPlayer = false;


    #region Hacky Delays
    /// <summary>
    /// Coroutine that marks the nutcracker gun as just fired, waits for a period of time, then resets it.
    /// </summary>
    /// <param name="time">Time to wait to reset</param>
    static IEnumerator WaitForSecondsThenResetGunState(float time)
    {
        // Overlapping calls each set the flag, and the earliest coroutine to finish clears it, so
        // the window is about 0.1 s after the first call, not the last.
        NutcrackerJustShot = true;
        yield return new WaitForSeconds(time);
        NutcrackerJustShot = false;
        yield break;
    }

    /// <summary>
    /// Coroutine that marks the landmine as just gone off, waits for a period of time, then resets it.
    /// </summary>
    /// <param name="time">Time to wait to reset</param>
    static IEnumerator WaitForSecondsThenResetLandmineState(float time)
    {
        LandmineJustWentOff = true;
        yield return new WaitForSeconds(time);
        LandmineJustWentOff = false;
        yield break;
    }

    /// <summary>
    /// Coroutine that marks this client as just shot by a turret, waits for a period of time, then resets it.
    /// </summary>
    /// <param name="time">Time to wait to reset</param>
    static IEnumerator WaitForSecondsThenResetTurretState(float time)
    {
        TurretJustShotClient = true;
        yield return new WaitForSeconds(time);
        TurretJustShotClient = false;
        yield break;
    }
    #endregion

    #region Harmony Patches

    /// <summary>
    /// On enemy start, this method adds a component that stores the type of the enemy.
    /// </summary>
    [HarmonyPatch(typeof(EnemyAI), "Start")]
    [HarmonyPostfix]
    static void LogEnemyType(EnemyAI __instance)
    {
        // Tags every enemy on Start. EnemyDamagedPlayer depends on this component existing when it
        // calls GetComponent.
        __instance.gameObject.AddComponent<ThisEnemyType>();
    }

    /// <summary>
    /// If a player is hit by an enemy (ref. EnemyAI), code dealing with the colliding enemy is found here.
    /// </summary>
    /// <param name="__instance">Pointer to EnemyAI of colliding enemy</param>
    /// <param name="other">Collider of other object</param>
    [HarmonyPatch(typeof(EnemyAI), "OnCollideWithPlayer")]
    [HarmonyPrefix]
    static void EnemyDamagedPlayer(EnemyAI __instance, Collider other)
    {
        //if the collider is a player
        if (other.gameObject.GetComponent<PlayerControllerB>() != null)
        {
            //find names
            String enemyName = __instance.enemyType.enemyName;
            // Non-player colliders were already filtered out above, so this lookup is not null
            // here.
            PlayerControllerB player = other.gameObject.GetComponent<PlayerControllerB>();

            //Log the collision
            Log.Write.LogInfo($"Enemy '{enemyName}' hit player '{player.playerUsername}'");

            //Check if player hit was this client
            if (player == GameNetworkManager.Instance.localPlayerController)
            {
                //Set 'LastEnemyToDamageThisClient' to this enemy with a coroutine and a wait period.
                //Then it will call the 'Overlay' method to flash the image and play audio.
                EDJM_Base.LastEnemyToDamageThisClient = __instance.gameObject.GetComponent<ThisEnemyType>().enemy;
                // The record for this hit is held for 1.5 s through the shared SetEnemyState
                // window.
                __instance.StartCoroutine(EDJM_Base.instance.SetEnemyState(1.5f));
                Log.Write.LogInfo($"Hit player is this client");

                //Check if this enemy should call the flash on collide.
                if (EDJM_Base.CollidableEnemies[(int)__instance.gameObject.GetComponent<ThisEnemyType>().enemy])
                Overlay.Display(UnityEngine.Random.Range(0, Images.GetSize()), UnityEngine.Random.Range(0, AudioFiles.GetSize()), 0.5f, ConfigEntries.DoDelayOnDeath.Value);
            }
        }
    }

    /// <summary>
    /// Makes the Old Bird explosion a method as it's literally the only enemy that does this (when it does, which is fairly often)
    /// </summary>
    /// <param name="__instance">Pointer to RadMechAI of this radmech</param>
    /// <param name="explosionPosition">Position of the explosion</param>
    /// <param name="forwardRotation">Forward rotation of the explosion</param>
    [HarmonyPatch(typeof(RadMechAI), "SetExplosion")]
    [HarmonyPrefix]
    static void Explosion(RadMechAI __instance, Vector3 explosionPosition, Vector3 forwardRotation)
    {
       // Tests distance from a point 0.1 units behind the explosion along its forward direction. A
       // player 6.9 units away counts, and one 7 units away does not.
       if (Vector3.Distance(GameNetworkManager.Instance.localPlayerController.transform.position, explosionPosition - (forwardRotation * 0.1f)) < 7f) //Set the LastEnemyToDamageThisClient field if it exploded close
       {                                                                                                                                            //enough to kill this client
            EDJM_Base.LastEnemyToDamageThisClient = EDJM_Enemies.RadMech;
            // Uses the same 1.5 s window as a direct enemy hit.
            __instance.StartCoroutine(EDJM_Base.instance.SetEnemyState(1.5f));
        }
    }

    /// <summary>
    /// Patches the nutcracker gun shoot function (overridden due to the position of the gun changing on client for some reason??)
    /// </summary>
    /// <param name="gunPosition">Position of gun</param>
    /// <param name="gunForward">Forward rotation of gun</param>
    /// <param name="__instance">Pointer to NutcrackerAI of the nutcracker</param>
    /// <returns>False, so the original method is skipped</returns>
    [HarmonyPatch(typeof(NutcrackerEnemyAI), "FireGun")]
    [HarmonyPrefix]
    static bool FireGunOverride(Vector3 gunPosition, Vector3 gunForward, NutcrackerEnemyAI __instance)
    {
        // The trigger is reset before being set so the shoot animation replays even if a previous
        // trigger is still pending.
        __instance.creatureAnimator.ResetTrigger("ShootGun");
        __instance.creatureAnimator.SetTrigger("ShootGun");
        if (__instance.gun == null)
        {
            __instance.LogEnemyError("No gun held on local client, unable to shoot");
        }
        else
        {
            // The flag is raised before ShootGun so it is already true when the shot's damage is
            // applied.
            __instance.StartCoroutine(WaitForSecondsThenResetGunState(0.1f));
            __instance.gun.ShootGun(gunPosition, gunForward);
        }

        // Returning false makes Harmony skip the game's FireGun, so this body fully replaces it.
        return false;
    }

    /// <summary>
    /// Patch to detect if a landmine has gone off.
    /// </summary>
    /// <param name="__instance">Pointer to this landmine</param>
    [HarmonyPatch(typeof(Landmine), "Detonate")]
    [HarmonyPrefix]
    static void LandminePatch(Landmine __instance)
    {
        // Prefix, so the flag is up before the original Detonate applies damage.
        __instance.StartCoroutine(WaitForSecondsThenResetLandmineState(0.1f));

    }

    /// <summary>
    /// Patch to detect if this client was shot by a turret.
    /// </summary>
    /// <param name="__instance">Pointer to this turret</param>
    [HarmonyPatch(typeof(Turret), "Update")]
    [HarmonyPrefix]
    static void TurretPatch(Turret __instance)
    {
        // turretInterval is not publicly accessible, so it is read through Traverse by name.
        // Renaming it in the game would break this cast.
        float turretInterval = (float)Traverse.Create(__instance).Field("turretInterval").GetValue(); //Must use traverse to get the readonly/private field :3
        // Counts only while Firing, once the interval has reached 0.21, and when the local player
        // is the one in line of sight within 3 units.
        if (__instance.turretMode == TurretMode.Firing && turretInterval >= 0.21f && __instance.CheckForPlayersInLineOfSight(3f, false) == GameNetworkManager.Instance.localPlayerController)
            {
                __instance.StartCoroutine(WaitForSecondsThenResetTurretState(0.1f));
            }

        return;
    }

    /// <summary>
    /// Patch to detect if this client was killed by a spike trap.
    /// </summary>
    /// <param name="__instance">Pointer to this spiketrap</param>
    [HarmonyPatch(typeof(SpikeRoofTrap), "OnTriggerStay")]
    [HarmonyPrefix]
    static void SpikeTrapPatch(SpikeRoofTrap __instance, Collider other)
    {
        // Mirrors the trap's own gating. The trap must be active and slamming, and at least 0.75 s
        // must have passed since it moved up.
        if (!__instance.trapActive || !__instance.slammingDown || Time.realtimeSinceStartup - __instance.timeSinceMovingUp < 0.75f)
        {
            return;
        }
        PlayerControllerB component = other.gameObject.GetComponent<PlayerControllerB>();
        // Only the local, still-living player is handled here, so each client handles its own
        // death.
        if (component != null && component == GameNetworkManager.Instance.localPlayerController && !component.isPlayerDead)
        {
            // The flag is set before KillPlayer so death handling sees the spike trap as the
            // cause.
            SpikeTrapKilledPlayer = true;
            // Kills with a downward force of 17 and cause Crushing.
            component.KillPlayer(Vector3.down * 17f, true, CauseOfDeath.Crushing);
        }
    }
    #endregion
}
