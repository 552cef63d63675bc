/*
 * Drives the game's hazards in the host and checks the static flags the plugin's patches raise.
 * The hazards covered are a nutcracker firing, a landmine detonating, a turret shooting the local
 * player, a spike trap killing them, and an old bird blast recording the last enemy to damage
 * them. Each test spawns or builds its hazard itself. The nutcracker, landmine and turret flags
 * must fall back to false within 0.12 s of frames, while the spike trap flag is cleared by hand.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HazardTests : GameTest
{
    public HazardTests(GameFixture fixture) : base(fixture)
    {
    }

    private Turret FiringTurret(Vector3 position)
    {
        // The turret is created in the scene, so its Update runs on every frame until a test
        // destroys it.
        var turret = new GameObject("Turret").AddComponent<Turret>();
        turret.transform.position = position;
        turret.turretMode = TurretMode.Firing;
        return turret;
    }

    [Fact]
    public void Each_hazard_raises_its_flag()
    {
        var nutcracker = Game.Spawn<NutcrackerEnemyAI>("Nutcracker");
        // The gun is added by hand because a spawned nutcracker holds none; the third test shows
        // what happens without it.
        nutcracker.gun = nutcracker.gameObject.AddComponent<ShotgunItem>();
        nutcracker.FireGun(Vector3.zero, Vector3.forward);
        Assert.Contains("ShootGun", nutcracker.creatureAnimator.triggers);
        Assert.Equal(1, nutcracker.gun.shotsFired);
        Assert.True(EDJM_AIPatch.NutcrackerJustShot);

        new GameObject("Landmine").AddComponent<Landmine>().Detonate();
        Assert.True(EDJM_AIPatch.LandmineJustWentOff);

        Game.Play("turret");
        Assert.True(EDJM_AIPatch.TurretJustShotClient);

        Game.Play("spike");
        Assert.True(Game.player.isPlayerDead);
        Assert.True(EDJM_AIPatch.SpikeTrapKilledPlayer);
        // This flag is cleared here rather than waited on; it is left out of the timed check at
        // the end.
        EDJM_AIPatch.SpikeTrapKilledPlayer = false;

        Game.Play("oldbird:6.9");
        Assert.Equal(EDJM_Enemies.RadMech, EDJM_Base.LastEnemyToDamageThisClient);
        Assert.True(EDJM_Base.EnemySetRecently);

        PlayerLoop.Run(0.12f);
        Assert.False(EDJM_AIPatch.NutcrackerJustShot || EDJM_AIPatch.LandmineJustWentOff || EDJM_AIPatch.TurretJustShotClient);
    }

    [Fact]
    public void An_old_bird_blast_7_units_away_records_nothing()
    {
        // The value is set to another enemy first, so finding it unchanged afterwards proves the
        // blast recorded nothing.
        EDJM_Base.LastEnemyToDamageThisClient = EDJM_Enemies.Hydrogere;
        Game.Spawn<RadMechAI>("RadMech").SetExplosion(Game.player.transform.position + new Vector3(7, 0, 0), Vector3.forward);
        Assert.Equal(EDJM_Enemies.Hydrogere, EDJM_Base.LastEnemyToDamageThisClient);
        Assert.False(EDJM_Base.EnemySetRecently);
    }

    [Fact]
    public void A_nutcracker_without_a_gun_logs_an_error_and_raises_nothing()
    {
        Game.Spawn<NutcrackerEnemyAI>("Nutcracker").FireGun(Vector3.zero, Vector3.forward);
        Assert.False(EDJM_AIPatch.NutcrackerJustShot);
        Assert.Contains("No gun held on local client", GameFixture.TakeLog());
    }

    [Fact]
    public void A_turret_counts_only_when_it_fires_with_the_local_player_in_sight()
    {
        Turret turret = FiringTurret(new Vector3(5, 0, 0));
        // For one second the turret fires from 5 units away, then watches in detection mode from
        // the player's own position. Neither phase may raise the flag or kill the player.
        PlayerLoop.Run(1f);
        turret.transform.position = Game.player.transform.position;
        turret.turretMode = TurretMode.Detection;
        PlayerLoop.Run(1f);
        Object.Destroy(turret.gameObject);
        Assert.False(EDJM_AIPatch.TurretJustShotClient);
        Assert.False(Game.player.isPlayerDead);

        // A turret firing at the player has not shot after 0.2 s but has by 0.26 s, so the first
        // shot lands between the two.
        turret = FiringTurret(Game.player.transform.position);
        PlayerLoop.Run(0.2f);
        Assert.False(EDJM_AIPatch.TurretJustShotClient);
        PlayerLoop.Run(0.06f);
        Object.Destroy(turret.gameObject);
        Assert.True(EDJM_AIPatch.TurretJustShotClient);
    }

    [Fact]
    public void A_spike_trap_kills_only_when_active_slamming_and_down_for_0_75_seconds()
    {
        // Each entry breaks exactly one of the four conditions. The trap is marked slamming and
        // last moved up 1 s ago, which passes the 0.75 s rule, while 0.5 s fails it.
        var unsets = new Action<SpikeRoofTrap>[]
        {
            trap => trap.trapActive = false,
            trap => trap.slammingDown = false,
            trap => trap.timeSinceMovingUp = Time.realtimeSinceStartup - 0.5f,
            trap => Game.player.isPlayerDead = true
        };
        foreach (Action<SpikeRoofTrap> unset in unsets)
        {
            var trap = new GameObject("SpikeRoofTrap").AddComponent<SpikeRoofTrap>();
            trap.slammingDown = true;
            trap.timeSinceMovingUp = Time.realtimeSinceStartup - 1f;
            unset(trap);
            // The stub's PlayerLoop.Call finds OnTriggerStay by name with one parameter and passes
            // the collider to it.
            trap.gameObject.SendMessage("OnTriggerStay", Game.PlayerCollider);
            Assert.False(EDJM_AIPatch.SpikeTrapKilledPlayer);
        }
        // The last case leaves the player dead, so the player is revived for later tests.
        Game.player.isPlayerDead = false;
    }
}
