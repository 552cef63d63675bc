/*
 * Checks what loading the plugin leaves behind: the boot log lines, exactly twelve patched
 * methods, a cfg file with 67 settings, and the icon and network prefab from the bundles. Two
 * tests run the example program in a copied folder, one without the assets folder and one with a
 * hand-written cfg, and inspect what it prints. Another calls GameNetworkManager.Start a second
 * time by reflection to show the prefab is registered only once.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using HarmonyLib;
using LethalConfig;
using Unity.Netcode;
using UnityEngine;
using Xunit;

public class LoadTests : GameTest
{
    public LoadTests(GameFixture fixture) : base(fixture)
    {
    }

    [Fact]
    public void Awake_logs_patches_binds_every_entry_and_loads_both_bundles()
    {
        Assert.Contains("EyelessDogJumpscareMod v2 loaded!", Fixture.BootLog);
        Assert.Contains("Config Entries loaded!", Fixture.BootLog);
        // Names are compared as sorted Type.Method strings, so a patch that is missing or extra
        // fails the test.
        string[] patched = Harmony.GetAllPatchedMethods().Select(m => $"{m.DeclaringType.Name}.{m.Name}").OrderBy(n => n).ToArray();
        Assert.Equal(new[]
        {
            "EnemyAI.OnCollideWithPlayer", "EnemyAI.Start", "GameNetworkManager.Start", "Landmine.Detonate",
            "MenuManager.SetLoadingScreen", "NutcrackerEnemyAI.FireGun", "PlayerControllerB.KillPlayer", "RadMechAI.SetExplosion",
            "SpikeRoofTrap.OnTriggerStay", "StartOfRound.Awake", "StartOfRound.Update", "Turret.Update"
        }, patched);
        string[] cfg = File.ReadAllLines(Path.Combine(GameFixture.Folder, "BepInEx", "config", "EDJM2.cfg"));
        // The fixture deletes the BepInEx folder before loading, so this cfg is freshly written
        // with defaults. Every line that is not a comment and holds " = " is one setting.
        Assert.Equal(67, cfg.Count(line => !line.StartsWith("#") && line.Contains(" = ")));
        Assert.Contains("Trigger on Eyeless Dog = true", cfg);
        Assert.Equal(64, LethalConfigManager.ModIcon.texture.width);
        Assert.Equal("EDJMNetworkObject", EDJM_Base.NetworkPrefab.name);
    }

    [Fact]
    public void A_missing_bundle_is_warned_of_and_loading_goes_on()
    {
        // With the assets folder gone from the copy, neither bundle loads; both warnings must
        // appear, yet config and file loading still finish.
        string printed = GameFixture.RunExample(folder => Directory.Delete(Path.Combine(folder, "assets"), true));
        Assert.Contains("Icon not found!", printed);
        Assert.Contains("Network Object not found!", printed);
        Assert.Contains("Config Entries loaded!", printed);
        Assert.Contains("Files finished loading successfully.", printed);
    }

    [Fact]
    public void The_network_prefab_is_registered_once()
    {
        GameObject prefab = EDJM_GameNetworkManager.networkPrefab;
        Assert.Same(EDJM_Base.NetworkPrefab, prefab);
        Assert.NotNull(prefab.GetComponent<EDJMNetworkObject>());
        uint hash = prefab.GetComponent<NetworkObject>().PrefabIdHash;
        Assert.NotEqual(0u, hash);
        Assert.Single(Regex.Matches(Fixture.BootLog, "NetworkObject prefab registered"));

        // Start is private, so it is invoked by reflection. A second call must keep the same hash
        // and log no new registration.
        typeof(GameNetworkManager).GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(GameNetworkManager.Instance, null);
        Assert.Equal(hash, prefab.GetComponent<NetworkObject>().PrefabIdHash);
        Assert.DoesNotContain("prefab registered", GameFixture.TakeLog());
    }

    [Fact]
    public void Settings_in_the_cfg_file_change_the_next_start()
    {
        string printed = GameFixture.RunExample(folder =>
        {
            Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
            // Only these two keys are written; BepInEx gives every other bound entry its default
            // value.
            File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "EDJM2.cfg"),
                "[General]\nRandomise duration = false\n\n[Enemies - Thumper]\nTrigger on Thumper = false\n");
        }, "collide:Crawler", "wait:1", "kill:Mauling");
        // A fade of 1 s: pitch 0.9 + (1 + 0.5) / 10; and the death shows nothing, so the picture
        // of the touch is half faded.
        Assert.Matches(@"picture \d+x\d+ at alpha 0\.[3-7]\d, sound \w+ at pitch 1\.05", printed);
    }
}
