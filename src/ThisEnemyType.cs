/*
 * Tags an enemy with one EDJM_Enemies value when it wakes. It reads the enemyName of the EnemyAI
 * on the same GameObject, maps it through a fixed switch and then logs the pair. Nothing in the
 * component changes after Awake.
 */
using System;
using BepInEx.Configuration;
using HarmonyLib;
using UnityEngine;

internal class ThisEnemyType : MonoBehaviour
{
    /// <summary>
    /// Holds the enum's zero value when the name matches no case.
    /// </summary>
    public EDJM_Enemies enemy;

    private void Awake()
    {
        // Needs an EnemyAI on this GameObject, because without one GetComponent returns null and
        // the access throws.
        var enemyName = this.gameObject.GetComponent<EnemyAI>().enemyType.enemyName;
    
        // Matches are exact, case-sensitive string comparisons, and game names often differ from
        // the enum names, such as Flowerman giving Bracken and Spring giving Coilhead.
        switch(enemyName)
        {
            case "Blob":
                enemy = EDJM_Enemies.Hydrogere;
                break;
    
            case "Baboon hawk":
                enemy = EDJM_Enemies.BaboonHawk;
                break;
    
            case "Bush Wolf":
                enemy = EDJM_Enemies.BushWolf;
                break;
    
            case "Butler":
                enemy = EDJM_Enemies.Butler;
                break;
    
            case "ButlerBees":
                enemy = EDJM_Enemies.ButlerBees;
                break;
    
            case "Maneater":
                enemy = EDJM_Enemies.Maneater;
                break;
    
            case "Centipede":
                enemy = EDJM_Enemies.CentipedeSam;
                break;
    
            case "Clay Surgeon":
                enemy = EDJM_Enemies.ClaySurgeon;
                break;
    
            // Crawler maps to Thumper and MouthDog maps to EyelessHound, so a search by enum name
            // will not find these game names.
            case "Crawler":
                enemy = EDJM_Enemies.Thumper;
                break;
    
            case "Docile Locust Bees":
                enemy = EDJM_Enemies.RoamingLocust;
                break;
    
            case "Manticoil":
                enemy = EDJM_Enemies.Manticoil;
                break;
    
            case "Girl":
                enemy = EDJM_Enemies.GhostGirl;
                break;
    
            case "Flowerman":
                enemy = EDJM_Enemies.Bracken;
                break;
    
            case "Tulip Snake":
                enemy = EDJM_Enemies.TulipSnake;
                break;
    
            case "ForestGiant":
                enemy = EDJM_Enemies.ForestGiant;
                break;
    
            case "Hoarding Bug":
                enemy = EDJM_Enemies.HoarderBug;
                break;
    
            case "Jester":
                enemy = EDJM_Enemies.Jester;
                break;
    
            case "Lasso":
                enemy = EDJM_Enemies.LassoMan;
                break;
    
            case "Masked":
                enemy = EDJM_Enemies.Masked;
                break;
    
            case "MouthDog":
                enemy = EDJM_Enemies.EyelessHound;
                break;
    
            case "Nutcracker":
                enemy = EDJM_Enemies.Nutcracker;
                break;
    
            case "Puffer":
                enemy = EDJM_Enemies.SporeLizard;
                break;
    
            case "RadMech":
                enemy = EDJM_Enemies.RadMech;
                break;
    
            case "Red Locust Bees":
                enemy = EDJM_Enemies.CircuitBees;
                break;
    
            case "Bunker Spider":
                enemy = EDJM_Enemies.BunkerSpider;
                break;
    
            case "Earth Leviathan":
                enemy = EDJM_Enemies.Sandworm;
                break;
    
            case "Spring":
                enemy = EDJM_Enemies.Coilhead;
                break;
        }

        // Logs both values, which shows when a name fell through to the default.
        Log.Write.LogInfo($"Enemy name is '{enemyName}', Type is {enemy}");
    }
}
