/*
 * Serves as the BepInEx plugin entry point and holds the state that the patch classes share. On
 * Awake the plugin stores itself in a static field, applies the Harmony patches declared in five
 * classes, binds every setting to the config file, loads the icon and the network prefab from
 * asset bundles next to the DLL, and finally invokes the assembly's RuntimeInitializeOnLoadMethod
 * methods by hand. The static enemy lists, the last-enemy field and EnemySetRecently are written
 * and read by the patch classes. SetEnemyState is the coroutine those patches start to hold
 * EnemySetRecently up for a short window.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using BepInEx.Configuration;
using System.Linq;
using UnityEngine;
using GameNetcodeStuff;
using LethalConfig;
using LethalConfig.ConfigItems;
using LethalConfig.ConfigItems.Options;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Unity.Netcode;

#region Plugin Info

/// <summary>
/// Plugin metadata for the BepInPlugin attribute and the Harmony instance. Attribute arguments must
/// be compile-time constants, which is why the identity fields are const.
/// </summary>
internal struct ModInfo
{
    public const string Name = "EyelessDogJumpscareMod v2";
    public const string GUID = "EDJM2";
    public const string Author = "drariren";
    public const string Version = "2.0.0";

    /// <summary>
    /// Built from two consts, so the compiler folds it into one constant string. Awake passes it to
    /// Log.Init.
    /// </summary>
    public const string InitMessage = Name + " loaded!";
    
    /// <summary>
    /// The directory of the loaded plugin DLL, computed once when ModInfo is first used. Both asset
    /// bundle paths are built relative to it, so the assets folder has to sit beside the DLL.
    /// </summary>
    public static string AssemblyLocation = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
}
#endregion

/// <summary>
/// BepInEx identifies the plugin by this GUID. The hard dependency makes BepInEx skip this plugin
/// when LethalConfig is absent, which ConfigSetup relies on when it calls
/// LethalConfigManager.SetModIcon.
/// </summary>
[BepInPlugin(ModInfo.GUID, ModInfo.Name, ModInfo.Version)] //ModInfo.GUID, ModInfo.Name, and ModInfo.Version are from the ModInfo struct
[BepInDependency("ainavt.lc.lethalconfig", BepInDependency.DependencyFlags.HardDependency)] //Marks LethalConfig as a dependency

public class EDJM_Base : BaseUnityPlugin //Class EDJM_Base inherits from BaseUnityPlugin
{
    #region Vars

    /// <summary>
    /// EDJM_AIPatch writes this field when an enemy collides with the local player, or when a
    /// RadMechAI explosion centre lies within 7 units of them. SetEnemyState never touches it, so
    /// it keeps its last value until another patch overwrites it.
    /// </summary>
    public static EDJM_Enemies LastEnemyToDamageThisClient;
    public static EDJMNetworkObject networkObject;
    /// <summary>
    /// Assigned first thing in Awake. Other classes use it to start SetEnemyState and to toggle
    /// FilesLoading, so it is null until this plugin has woken.
    /// </summary>
    public static EDJM_Base instance;
    /// <summary>
    /// Raised and lowered by EDJM_CreateOverlay.LoadFiles around its two loader calls.
    /// </summary>
    public bool FilesLoading = false;
    /// <summary>
    /// Stays null when the networkobject bundle or the prefab inside it cannot be found.
    /// </summary>
    public static GameObject NetworkPrefab;

    /// <summary>
    /// A time-window flag owned by SetEnemyState. It is true from the first call that finds it
    /// false until that call's wait ends.
    /// </summary>
    public static bool EnemySetRecently = false;

    /// <summary>
    /// Patches are registered under the plugin GUID, the same identity BepInEx uses.
    /// </summary>
    public readonly Harmony harmony = new Harmony(ModInfo.GUID);

    /// <summary>
    /// Both lists are indexed by the int value of an EDJM_Enemies entry, with 27 slots each. They
    /// stay empty until the first StartOfRound.Awake fills them.
    /// </summary>
    public static List<bool> CollidableEnemies = new List<bool>();
    public static List<bool> TriggerEnemies = new List<bool>();

    /// <summary>
    /// Filled by LoadIcon. It remains null if the icon bundle or its sprite is missing.
    /// </summary>
    private Sprite icon;
    #endregion
    #region Methods
    /// <summary>
    /// The mod's initialisation method, called when the mod is loaded.
    /// </summary>
    private void Awake()
    {
        //Assign this instance to the instance variable
        instance = this;

        //Init the logger for logging (yes)
        Log.Init(ModInfo.InitMessage);

        //Patch all the classes that leverage the Harmony patching
        harmony.PatchAll(typeof(EDJM_CreateOverlay));
        // PatchAll(Type) applies only the patch methods declared on the class it is given. Every
        // class that carries Harmony attributes has to be listed here; a patch class left off this
        // list is never applied.
        harmony.PatchAll(typeof(EDJM_AIPatch));
        harmony.PatchAll(typeof(EDJM_Update));
        harmony.PatchAll(typeof(EDJM_Player)); 
        harmony.PatchAll(typeof(EDJM_GameNetworkManager));
        //Call ConfigSetup()
        ConfigSetup();
        // This runs after ConfigSetup, which has already loaded the icon bundle. Both bundle loads
        // are synchronous, so NetworkPrefab is settled before NetcodePatcher runs.
        LoadNetworkObject();

        //All NetCode patching must be done after any other patching.
        NetcodePatcher();
    }

    /// <summary>
    /// Attempts to load the icon from the assets folder.
    /// </summary>
    private void LoadIcon()
    {
        // LoadFromFile returns null when the file cannot be loaded. The Unity object bool check
        // below catches that case.
        AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(ModInfo.AssemblyLocation, "assets/icon"));

        if (!assetBundle)
        {
            Log.Write.LogWarning("Icon not found! Not a big deal, this just means LethalConfig won't have an icon.");
            // Returning early leaves icon null, and ConfigSetup still passes that null to
            // SetModIcon.
            return;
        }
        else
        {
            // The name given here is the asset's path inside the bundle. A bundle that exists but
            // lacks this asset makes LoadAsset return null, so icon stays null.
            icon = assetBundle.LoadAsset<Sprite>("assets/icon.png");
        }
    }

    /// <summary>
    /// Attempts to load the network object prefab from the assets folder.
    /// </summary>
    private void LoadNetworkObject()
    {
        AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(ModInfo.AssemblyLocation, "assets/networkobject"));

        // Without the bundle, NetworkPrefab stays null and nothing network-related can be spawned
        // from it.
        if (!assetBundle) { Log.Write.LogWarning("Network Object not found! No network functions will work."); }
        else
        {
            // LoadAsset returns null if the bundle holds no asset under this path, which leaves
            // NetworkPrefab null just as a missing bundle would.
            NetworkPrefab = assetBundle.LoadAsset<GameObject>("assets/EDJMNetworkObject.prefab");
            // Unload(false) frees the bundle itself but keeps the assets already loaded from it,
            // so NetworkPrefab stays valid after this line. Passing true would also destroy the
            // prefab.
            assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// Config entries. I could talk about these all day but honestly you should be able to tell what they do.
    /// </summary>
    private void ConfigSetup()
    {
        #region Config Binding

        //General
        ConfigEntries.DoRandom = Config.Bind<bool>("General",
                                                   "Randomise duration",
                                                   true,
                                                   "Determines if the duration of the fadeout and audio pitch should be randomised. This config entry was NOT automatically generated btw. xoxo.");
        // Config.Bind looks up the section and key in the plugin's .cfg file. It returns the
        // stored value if one is there and the given default otherwise, so renaming a section or
        // key starts that setting again from its default.
        ConfigEntries.Global = Config.Bind<bool>("General",
                                                   "Is global?",
                                                   true,
                                                   "Should the flashes be triggered for all or just for you? (Disclaimer: This and all the other fields are determined by the host's config.)");
        ConfigEntries.MinRandomFadeout = Config.Bind<float>("General",
                                                   "Minimum Fadeout",
                                                   0.3f,
                                                   "The floor of the random calculation");
        ConfigEntries.MaxRandomFadeout = Config.Bind<float>("General",
                                                   "Maximum Fadeout",
                                                   1.5f,
                                                   "The ceiling of the random calculation");
        // This default of 1.5 is equal to the window the patches pass to SetEnemyState, but the
        // two are separate values and changing one does not change the other.
        ConfigEntries.Delay = Config.Bind<float>("General",
                                                   "Delay between flash",
                                                   1.5f,
                                                   "The time in seconds until the next flash can appear. If images are flashing on collision rather than on death, the image will flash every frame unless a delay is set.");
        ConfigEntries.DoDelayOnDeath = Config.Bind<bool>("General",
                                                   "Delay on death?",
                                                   false,
                                                   "Is the delay value still used between player deaths, rather than collisions?");
        //Player interactions
        ConfigEntries.CallEventsOnDefault = Config.Bind<bool>("Player Interactions",
                                                   "Trigger on any death",
                                                   false,
                                                   "Triggers image on every death. Reccomended to keep this off.");
        // The Player Interactions entries are plain toggles. Unlike the enemy entries,
        // StartOfRound.Awake does not copy them into a list.
        ConfigEntries.CallEventsOnShot = Config.Bind<bool>("Player Interactions",
                                                   "Player shot",
                                                   false,
                                                   "Triggers every time a player is killed via a bullet.");
        ConfigEntries.CallEventsOnFall = Config.Bind<bool>("Player Interactions",
                                                   "Player fell",
                                                   false,
                                                   "Triggers every time a player falls to their death.");
        ConfigEntries.CallEventsOnDrown = Config.Bind<bool>("Player Interactions",
                                                   "Player drowned",
                                                   false,
                                                   "Triggers every time a player drowns. (Nothing ever happens in the lake)");
        ConfigEntries.CallEventsOnSpikeTrap = Config.Bind<bool>("Player Interactions",
                                                   "Spike trap",
                                                   false,
                                                   "Triggers every time a player is killed by a spike trap.");
        ConfigEntries.CallEventsOnTurret = Config.Bind<bool>("Player Interactions",
                                                   "Turret",
                                                   false,
                                                   "Triggers every time a player is killed by a turret.");
        ConfigEntries.CallEventsOnLandmine = Config.Bind<bool>("Player Interactions",
                                                   "Landmine",
                                                   false,
                                                   "Triggers every time a player is killed by a landmine.");


        //Enemies
        ConfigEntries.CallEventsOnEyelessDog = Config.Bind<bool>("Enemies - Eyeless Dog",
                                                      "Trigger on Eyeless Dog",
                                                      true); //true = Default
        // Each enemy has a pair of entries. When StartOfRound wakes, the CallEventsOn value goes
        // into TriggerEnemies and the OnCollide value into CollidableEnemies. Only the order of
        // the Add calls there sets the list index; the order of binding here does not.
        ConfigEntries.OnCollideEyelessDog    = Config.Bind<bool>("Enemies - Eyeless Dog",
                                                      "On collide",
                                                      false);
        ConfigEntries.CallEventsOnBaboonHawk = Config.Bind<bool>("Enemies - Baboon Hawk",
                                                       "Trigger on Baboon Hawk",
                                                       false);
        ConfigEntries.OnCollideBaboonHawk    = Config.Bind<bool>("Enemies - Baboon Hawk",
                                                       "On collide",
                                                       false);

        ConfigEntries.CallEventsOnBracken = Config.Bind<bool>("Enemies - Bracken",
                                                    "Trigger on Bracken",
                                                    false);
        ConfigEntries.OnCollideBracken    = Config.Bind<bool>("Enemies - Bracken",
                                                    "On collide",
                                                    false);

        ConfigEntries.CallEventsOnBlob = Config.Bind<bool>("Enemies - Hydrogere",
                                                     "Trigger on Hydrogere",
                                                     false);
        ConfigEntries.OnCollideBlob    = Config.Bind<bool>("Enemies - Hydrogere",
                                                     "On collide",
                                                     false);

        ConfigEntries.CallEventsOnCoilhead = Config.Bind<bool>("Enemies - Coilhead",
                                                         "Trigger on Coilhead",
                                                         true);
        ConfigEntries.OnCollideCoilhead    = Config.Bind<bool>("Enemies - Coilhead",
                                                         "On collide",
                                                         false);

        ConfigEntries.CallEventsOnHoarderBug = Config.Bind<bool>("Enemies - Hoarding Bug",
                                                           "Trigger on Hoarding Bug",
                                                           false);
        ConfigEntries.OnCollideHoarderBug    = Config.Bind<bool>("Enemies - Hoarding Bug",
                                                           "On collide",
                                                           false);

        ConfigEntries.CallEventsOnThumper = Config.Bind<bool>("Enemies - Thumper",
                                                    "Trigger on Thumper",
                                                    true);
        // Thumper is one of four enemies whose On collide defaults to true; the others are Forest
        // Giant, Butler bees and Snare Flea. For these, EnemyDamagedPlayer calls Overlay.Display
        // on each collision with the local player.
        ConfigEntries.OnCollideThumper    = Config.Bind<bool>("Enemies - Thumper",
                                                    "On collide",
                                                    true);

        ConfigEntries.CallEventsOnSporeLizard = Config.Bind<bool>("Enemies - Spore Lizard",
                                                            "Trigger on Spore Lizard",
                                                            false);
        ConfigEntries.OnCollideSporeLizard    = Config.Bind<bool>("Enemies - Spore Lizard",
                                                            "On collide",
                                                            false);

        ConfigEntries.CallEventsOnJester = Config.Bind<bool>("Enemies - Jester",
                                                       "Trigger on Jester",
                                                       true);
        ConfigEntries.OnCollideJester    = Config.Bind<bool>("Enemies - Jester",
                                                       "On collide",
                                                       false);

        ConfigEntries.CallEventsOnNutcracker = Config.Bind<bool>("Enemies - Nutcracker",
                                                           "Trigger on Nutcracker",
                                                           true);
        ConfigEntries.OnCollideNutcracker    = Config.Bind<bool>("Enemies - Nutcracker",
                                                           "On collide",
                                                           false);

        ConfigEntries.CallEventsOnForestGiant = Config.Bind<bool>("Enemies - Forest Giant",
                                                            "Trigger on Forest Giant",
                                                            true);
        ConfigEntries.OnCollideForestGiant    = Config.Bind<bool>("Enemies - Forest Giant",
                                                            "On collide",
                                                            true);

        ConfigEntries.CallEventsOnGhostGirl = Config.Bind<bool>("Enemies - Ghost Girl",
                                                          "Trigger on Ghost Girl",
                                                          true);
        ConfigEntries.OnCollideGhostGirl    = Config.Bind<bool>("Enemies - Ghost Girl",
                                                          "On collide",
                                                          false);

        ConfigEntries.CallEventsOnCircuitBees = Config.Bind<bool>("Enemies - CircuitBees",
                                                            "Trigger on Circuit Bees",
                                                            false);
        ConfigEntries.OnCollideCircuitBees    = Config.Bind<bool>("Enemies - CircuitBees",
                                                            "On collide",
                                                            false);

        ConfigEntries.CallEventsOnManeater = Config.Bind<bool>("Enemies - Maneater",
                                                         "Trigger on Maneater",
                                                         true);
        ConfigEntries.OnCollideManeater    = Config.Bind<bool>("Enemies - Maneater",
                                                         "On collide",
                                                         false);
        ConfigEntries.CallEventsOnButler   = Config.Bind<bool>("Enemies - Butler",
                                                         "Trigger on Butler",
                                                         false);
        ConfigEntries.OnCollideButler      = Config.Bind<bool>("Enemies - Butler",
                                                         "On collide",
                                                         false);
        // Butler and its bees share one section, so their keys must differ. A key has to be unique
        // only within its section, which is why "On collide" can repeat in every other section.
        ConfigEntries.CallEventsOnButlerBees = Config.Bind<bool>("Enemies - Butler",
                                                           "Trigger on Butlers Bees",
                                                           true);
        ConfigEntries.OnCollideButlerBees    = Config.Bind<bool>("Enemies - Butler",
                                                           "On collide w/ bees",
                                                           true);

        ConfigEntries.CallEventsOnTulipSnake = Config.Bind<bool>("Enemies - Tulip Snake",
                                                           "Trigger on Tulip Snake",
                                                           false);
        ConfigEntries.OnCollideTulipSnake    = Config.Bind<bool>("Enemies - Tulip Snake",
                                                           "On collide",
                                                           false);

        ConfigEntries.CallEventsOnClaySurgeon = Config.Bind<bool>("Enemies - Barber",
                                                            "Trigger on Barber",
                                                            false);
        ConfigEntries.OnCollideClaySurgeon    = Config.Bind<bool>("Enemies - Barber",
                                                            "On collide",
                                                            false);

        ConfigEntries.CallEventsOnRoamingLocust = Config.Bind<bool>("Enemies - Roaming Locust",
                                                              "Trigger on Roaming Locusts",
                                                              false);
        ConfigEntries.OnCollideRoamingLocust    = Config.Bind<bool>("Enemies - Roaming Locust",
                                                              "On collide",
                                                              false);

        ConfigEntries.CallEventsOnCentipedeSam = Config.Bind<bool>("Enemies - Snare Flea",
                                                             "Trigger on Snare Flea",
                                                             true);
        ConfigEntries.OnCollideCentipedeSam    = Config.Bind<bool>("Enemies - Snare Flea",
                                                             "On collide",
                                                             true);

        ConfigEntries.CallEventsOnManticoil = Config.Bind<bool>("Enemies - Manticoil",
                                                          "Trigger on Manticoil",
                                                          false);
        ConfigEntries.OnCollideManticoil    = Config.Bind<bool>("Enemies - Manticoil",
                                                          "On collide",
                                                          false);

        ConfigEntries.CallEventsOnBunkerSpider = Config.Bind<bool>("Enemies - Bunker Spider",
                                                             "Trigger on Bunker Spider",
                                                             false);
        ConfigEntries.OnCollideBunkerSpider    = Config.Bind<bool>("Enemies - Bunker Spider",
                                                             "On collide",
                                                             false);

        ConfigEntries.CallEventsOnMasked = Config.Bind<bool>("Enemies - Masked",
                                                       "Trigger on Masked",
                                                       false);
        ConfigEntries.OnCollideMasked    = Config.Bind<bool>("Enemies - Masked",
                                                       "On collide",
                                                       false);

        ConfigEntries.CallEventsOnSandworm = Config.Bind<bool>("Enemies - Sandworm",
                                                         "Trigger on Sandworm",
                                                         true);
        ConfigEntries.OnCollideSandworm    = Config.Bind<bool>("Enemies - Sandworm",
                                                         "On collide",
                                                         false);
        // Old Bird damage also reaches LastEnemyToDamageThisClient through the explosion prefix in
        // EDJM_AIPatch, which sets the field by distance instead of by collision.
        ConfigEntries.CallEventsOnRadMech  = Config.Bind<bool>("Enemies - Old Bird",
                                                         "Trigger on Old Bird",
                                                         true);
        ConfigEntries.OnCollideRadMech     = Config.Bind<bool>("Enemies - Old Bird",
                                                         "On collide",
                                                         false);

        //Enemies - Additional
        ConfigEntries.CallEventsOnBushWolf = Config.Bind<bool>("Enemies - Additional - Bush Wolf",
                                                         "Trigger on Bush Wolf",
                                                         false);
        // The additional enemies still hold fixed places in both lists: BushWolf is index 1 and
        // LassoMan index 25, just before RadMech.
        ConfigEntries.OnCollideBushWolf    = Config.Bind<bool>("Enemies - Additional - Bush Wolf",
                                                          "On collide",
                                                          false);

        ConfigEntries.CallEventsOnLassoMan = Config.Bind<bool>("Enemies - Additional - Lasso Man",
                                                         "Trigger on Lasso Man",
                                                         false);
        ConfigEntries.OnCollideLassoMan    = Config.Bind<bool>("Enemies - Additional - Lasso Man",
                                                          "On collide",
                                                          false);

        Log.Write.LogInfo("Config Entries loaded!");
        #endregion
        
        // The icon is loaded at the end of config setup and handed straight to LethalConfig.
        // SetModIcon receives null when LoadIcon found nothing.
        LoadIcon();
        LethalConfigManager.SetModIcon(icon);
    }
    /// <summary>
    /// If this client was killed by an enemy, set their 'Last Enemy to damage this client' to that enemy for a short time.
    /// At the end of that time, it'll be set back to 'None' again.
    /// </summary>
    /// <param name="time">Length of wait</param>
    /// <returns>Stupid Coroutine</returns>
    public IEnumerator SetEnemyState(float time)
    {
        // Only a call that finds the flag down opens a window. For example, a call at 0 s with
        // time 1.5 keeps the flag true until about 1.5 s. A second call at 0.5 s takes the else
        // branch, waits one frame and ends, so the window is not extended.
        if (!EnemySetRecently)
        {
            EnemySetRecently = true;
            yield return new WaitForSeconds(time);
            // The flag drops only when the same coroutine that raised it finishes its wait.
            EnemySetRecently = false;
        }
        else yield return null;
        yield break;
    }
    
    /// <summary>
    /// Part of the netcode funny that I just found on a modding tutorial lol. Basically needed to get everything synced properly.
    /// </summary>
    private void NetcodePatcher()
    {
        // GetTypes returns every type in this plugin's assembly, including nested and
        // compiler-generated ones. The scan therefore covers methods that Netcode's tooling adds
        // as well as hand-written ones.
        var types = Assembly.GetExecutingAssembly().GetTypes();
        foreach (var type in types)
        {
            // The flags cover only non-public methods, both instance and static. A public method
            // carrying the attribute is never found by this loop.
            var methods = type.GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            foreach (var method in methods)
            {
                // Inherited attributes are ignored (false), so only methods that carry
                // RuntimeInitializeOnLoadMethodAttribute themselves are selected.
                var attributes = method.GetCustomAttributes(typeof(RuntimeInitializeOnLoadMethodAttribute), false);
                if (attributes.Length > 0)
                {
                    // The methods are invoked with a null target and no arguments, so each one
                    // runs as a static, parameterless initialiser at this point in Awake.
                    method.Invoke(null, null);
                }
            }
        }
    }
    #endregion
}
