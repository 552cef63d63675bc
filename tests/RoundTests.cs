/*
 * Covers round startup. A StartOfRound component spawns the network object, which becomes the
 * static instance and reaches EDJM_Base one frame later, while the enemy flag lists and the hidden
 * overlay are set up. Further tests cover the timed search for the network object and how enemies
 * are tagged on start. Tests share static state through EDJMNetworkObject.instance and
 * EDJM_Update's flags, so the search test puts both back in its finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using static EDJM_Enemies;

public class RoundTests : GameTest
{
    public RoundTests(GameFixture fixture) : base(fixture)
    {
    }

    /// <summary>
    /// Treats list positions as enum values and keeps those whose flag is true. For example, flags
    /// [false, true, true] yield (EDJM_Enemies)1 and 2. Results come in ascending numeric order, so
    /// expected arrays must list enums in that order.
    /// </summary>
    private static EDJM_Enemies[] Flagged(List<bool> flags) => Enumerable.Range(0, flags.Count).Where(i => flags[i]).Select(i => (EDJM_Enemies)i).ToArray();

    [Fact]
    public void A_round_spawns_the_network_object_reads_the_flags_and_makes_the_overlay()
    {
        Assert.Contains("Successfully found NetworkObject", Fixture.BootLog);
        EDJMNetworkObject earlier = EDJMNetworkObject.instance;
        PlayerLoop.Run(31f);

        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        GameObject spawned = GameObject.Find("/EDJMNetworkObject(Clone)");
        Assert.True(spawned.GetComponent<NetworkObject>().IsSpawned);
        Assert.Same(spawned.GetComponent<EDJMNetworkObject>(), EDJMNetworkObject.instance);
        // EDJM_Base only matches the new instance after one more frame.
        PlayerLoop.Frame();
        Assert.Same(EDJMNetworkObject.instance, EDJM_Base.networkObject);
        // Uses == rather than Assert.Null because Unity's overloaded == reports a destroyed object
        // as null.
        Assert.True(earlier == null);
        Assert.Equal(new[] { ButlerBees, ForestGiant, Thumper, CentipedeSam }, Flagged(EDJM_Base.CollidableEnemies));
        Assert.Equal(new[] { ButlerBees, Maneater, Coilhead, GhostGirl, Nutcracker, Jester, EyelessHound, ForestGiant, Thumper, CentipedeSam, Sandworm, RadMech },
            Flagged(EDJM_Base.TriggerEnemies));
        Assert.Equal("Canvas", Overlay.instance.transform.parent.gameObject.name);
        // The overlay picture starts fully transparent.
        Assert.Equal(0f, Picture.color.a);
        Assert.NotNull(Sound);
    }

    [Fact]
    public void The_search_for_the_network_object_retries_quietly_and_gives_up_with_one_warning_after_30_seconds()
    {
        GameObject spawned = EDJMNetworkObject.instance.gameObject;
        // Renaming the clone makes a lookup by its clone name fail, so the search cannot succeed.
        spawned.name = "Hidden";
        // Resets the search state and re-arms the non-public warning flag through reflection, so
        // the search starts over from zero.
        EDJM_Update.begunSearch = false;
        typeof(EDJM_Update).GetField("giveUpWarningDue", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        EDJM_Update.NetworkObjectFound = false;
        try
        {
            // By 28 seconds there is no warning, and by 29.5 seconds a search attempt has been
            // logged. By 34.5 seconds exactly one give-up warning has appeared, with no attempts
            // after it.
            PlayerLoop.Run(28f);
            string waiting = GameFixture.TakeLog();
            Assert.DoesNotContain("Could not find NetworkObject", waiting);
            Assert.DoesNotContain("Exception", waiting);
            PlayerLoop.Run(1.5f);
            string searching = GameFixture.TakeLog();
            Assert.Contains("Trying to get NetworkObject", searching);
            Assert.DoesNotContain("Could not find NetworkObject", searching);

            PlayerLoop.Run(5f);
            string log = GameFixture.TakeLog();
            Assert.Single(Regex.Matches(log, "Could not find NetworkObject"));
            Assert.DoesNotContain("Trying to get", log.Substring(log.IndexOf("Could not find")));
        }
        finally
        {
            spawned.name = "EDJMNetworkObject(Clone)";
            EDJM_Update.NetworkObjectFound = true;
        }
    }

    [Fact]
    public void Each_enemy_is_tagged_with_its_type_when_it_starts()
    {
        Assert.Equal(EyelessHound, Game.Spawn<EnemyAI>("MouthDog").GetComponent<ThisEnemyType>().enemy);
        Assert.Contains("Enemy name is 'MouthDog', Type is EyelessHound", GameFixture.TakeLog());
        // A name with no known mapping falls back to Hydrogere.
        Assert.Equal(Hydrogere, Game.Spawn<EnemyAI>("Unknown").GetComponent<ThisEnemyType>().enemy);
    }
}
