/*
 * Checks when a scare flashes. A touch from the local player records the enemy for a window that
 * has ended by 1.6 seconds, and it flashes only for enemies flagged as on collide. Deaths flash
 * according to their cause's setting, but while an enemy is recorded, that enemy decides instead.
 * Hazards need their flag, their cause and their setting together. Tests turn settings on through
 * Set, so each test starts from settings that are off.
 */
using GameNetcodeStuff;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ScareTests : GameTest
{
    public ScareTests(GameFixture fixture) : base(fixture)
    {
    }

    /// <summary>
    /// Builds a second, non-local player with a collider. Callers destroy it so it does not linger
    /// into later tests.
    /// </summary>
    private static PlayerControllerB OtherPlayer()
    {
        var other = new GameObject("Other").AddComponent<PlayerControllerB>();
        other.gameObject.AddComponent<Collider>();
        return other;
    }

    [Fact]
    public void A_touch_records_the_enemy_and_flashes_when_on_collide_is_on()
    {
        Game.Play("collide:Crawler");
        Assert.True(Flashed());
        // Crawler records as Thumper, one of the enemies flagged as collidable.
        Assert.Equal(EDJM_Enemies.Thumper, EDJM_Base.LastEnemyToDamageThisClient);
        Assert.True(EDJM_Base.EnemySetRecently);
        PlayerLoop.Run(1.6f);
        Assert.False(EDJM_Base.EnemySetRecently);
    }

    [Fact]
    public void Only_the_local_players_touch_counts_and_only_on_collide_enemies_flash()
    {
        // Jester is a trigger enemy but not a collidable one, so the touch records it without a
        // flash.
        Game.Play("collide:Jester");
        Assert.False(Flashed());
        Assert.Equal(EDJM_Enemies.Jester, EDJM_Base.LastEnemyToDamageThisClient);
        // Lets Jester's recent flag lapse, so the next asserts show that the touches below do not
        // set it again.
        PlayerLoop.Run(1.6f);

        PlayerControllerB other = OtherPlayer();
        // Neither another player's touch nor a wall collider changes the record.
        Game.Spawn<EnemyAI>("Crawler").OnCollideWithPlayer(other.GetComponent<Collider>());
        Game.Spawn<EnemyAI>("Crawler").OnCollideWithPlayer(new GameObject("Wall").AddComponent<Collider>());
        Object.Destroy(other.gameObject);
        Assert.False(Flashed());
        Assert.False(EDJM_Base.EnemySetRecently);
        Assert.Equal(EDJM_Enemies.Jester, EDJM_Base.LastEnemyToDamageThisClient);
    }

    [Fact]
    public void A_death_after_a_touch_flashes_past_the_cooldown_unless_delay_on_death_is_on()
    {
        Game.Play("collide:Crawler");
        Game.Play("wait:1");
        Assert.True(Flashed());
        // A death within the window still flashes, even a second after the touch's flash.
        Game.Play("kill:Mauling");
        Assert.True(Flashed());

        // Waits out the earlier cooldown before turning on delay on death, which then suppresses
        // the death's flash.
        PlayerLoop.Run(4f);
        Set(ConfigEntries.DoDelayOnDeath, true);
        Game.Play("collide:Crawler");
        Game.Play("wait:1");
        Assert.True(Flashed());
        GameFixture.TakeLog();
        Game.Play("kill:Mauling");
        Assert.False(Flashed());
        Assert.Contains("cooldown isn't over", GameFixture.TakeLog());
    }

    [Fact]
    public void Only_the_local_players_death_counts()
    {
        // Mauling counts only with CallEventsOnDefault on. The other player's death still does not
        // flash.
        Set(ConfigEntries.CallEventsOnDefault, true);
        PlayerControllerB other = OtherPlayer();
        other.KillPlayer(Vector3.zero, true, CauseOfDeath.Mauling);
        Object.Destroy(other.gameObject);
        Assert.False(Flashed());
        Game.Play("kill:Mauling");
        Assert.True(Flashed());
    }

    [Fact]
    public void A_recorded_enemy_decides_alone_within_its_window()
    {
        Set(ConfigEntries.CallEventsOnShot, true);
        // While Hoarding Bug is recorded, it overrides the shot setting. Once the window passes,
        // the setting decides.
        Game.Play("collide:Hoarding Bug");
        Game.Play("kill:Gunshots");
        Assert.False(Flashed());
        Game.Play("wait:1.6");
        Game.Play("kill:Gunshots");
        Assert.True(Flashed());
    }

    [Fact]
    public void A_hazard_counts_only_with_its_flag_its_cause_and_its_setting()
    {
        Game.Play("landmine");
        Assert.False(Flashed());
        Set(ConfigEntries.CallEventsOnLandmine, true);
        Set(ConfigEntries.CallEventsOnTurret, true);
        Set(ConfigEntries.CallEventsOnSpikeTrap, true);
        foreach (string hazard in new[] { "nutcracker", "landmine", "turret", "spike" })
        {
            Game.Play(hazard);
            Assert.True(Flashed(), hazard);
        }

        // With every hazard setting on, none of these flashes, because a cause without its
        // hazard's flag, or a detonation without a death, is not enough.
        PlayerLoop.Run(0.2f);
        Game.Play("kill:Crushing");
        new GameObject("Landmine").AddComponent<Landmine>().Detonate();
        Game.Play("kill:Gunshots");
        PlayerLoop.Run(0.2f);
        Game.Play("kill:Blast");
        Assert.False(Flashed());
    }

    [Fact]
    public void Gunshot_fall_and_drowning_deaths_follow_their_settings()
    {
        string[] causes = { "Gunshots", "Gravity", "Drowning" };
        foreach (string cause in causes) Game.Play("kill:" + cause);
        Assert.False(Flashed());
        Set(ConfigEntries.CallEventsOnShot, true);
        Set(ConfigEntries.CallEventsOnFall, true);
        Set(ConfigEntries.CallEventsOnDrown, true);
        foreach (string cause in causes)
        {
            Game.Play("kill:" + cause);
            Assert.True(Flashed(), cause);
        }
        // This test leaves CallEventsOnDefault off, so Mauling does not flash.
        Game.Play("kill:Mauling");
        Assert.False(Flashed());
    }
}
