/*
 * Holds the add-on's BepInEx config entries as static fields, plus an enum of death categories.
 * The fields start null and must be bound before anything reads their Value. The shown code reads
 * the display, timing, global and cause-of-death entries, and the per-enemy entries come in
 * CallEventsOn and OnCollide pairs.
 */
using BepInEx.Configuration;

/// <summary>
/// Members take the values 0 through 7 in the order listed, with Default as 0.
/// </summary>
public enum EDJM_CauseOfDeath
{
    Default,
    Shot,
    FallDamage,
    Drowning,
    OtherPlayer,
    Spike,
    Turret,
    Landmine
}

public static class ConfigEntries
{
    /// <summary>
    /// When true, Overlay draws the fade time between MinRandomFadeout and MaxRandomFadeout;
    /// otherwise the fade is 1 second.
    /// </summary>
    public static ConfigEntry<bool> DoRandom;
    /// <summary>
    /// When true, Overlay.Display sends the request through the network object so that every player
    /// sees it.
    /// </summary>
    public static ConfigEntry<bool> Global;
    public static ConfigEntry<float> MinRandomFadeout;
    public static ConfigEntry<float> MaxRandomFadeout;
    /// <summary>
    /// Seconds added to the pause and fade time to form the cooldown.
    /// </summary>
    public static ConfigEntry<float> Delay;
    /// <summary>
    /// When false, a death image skips the cooldown; when true, deaths keep it. The collision path
    /// passes it as force, so when true a collision image skips the cooldown instead.
    /// </summary>
    public static ConfigEntry<bool> DoDelayOnDeath;
    public static ConfigEntry<bool> CallEventsOnBlob;
    public static ConfigEntry<bool> OnCollideBlob;
    public static ConfigEntry<bool> CallEventsOnBushWolf;
    public static ConfigEntry<bool> OnCollideBushWolf;
    public static ConfigEntry<bool> CallEventsOnButler;
    public static ConfigEntry<bool> OnCollideButler;
    public static ConfigEntry<bool> CallEventsOnButlerBees;
    public static ConfigEntry<bool> OnCollideButlerBees;
    public static ConfigEntry<bool> CallEventsOnManeater;
    public static ConfigEntry<bool> OnCollideManeater;
    public static ConfigEntry<bool> CallEventsOnClaySurgeon;
    public static ConfigEntry<bool> OnCollideClaySurgeon;
    public static ConfigEntry<bool> CallEventsOnTulipSnake;
    public static ConfigEntry<bool> OnCollideTulipSnake;
    public static ConfigEntry<bool> CallEventsOnCoilhead;
    public static ConfigEntry<bool> OnCollideCoilhead;
    public static ConfigEntry<bool> CallEventsOnHoarderBug;
    public static ConfigEntry<bool> OnCollideHoarderBug;
    public static ConfigEntry<bool> CallEventsOnGhostGirl;
    public static ConfigEntry<bool> OnCollideGhostGirl;
    public static ConfigEntry<bool> CallEventsOnBracken;
    public static ConfigEntry<bool> OnCollideBracken;
    public static ConfigEntry<bool> CallEventsOnNutcracker;
    public static ConfigEntry<bool> OnCollideNutcracker;
    public static ConfigEntry<bool> CallEventsOnJester;
    public static ConfigEntry<bool> OnCollideJester;
    public static ConfigEntry<bool> CallEventsOnEyelessDog;
    public static ConfigEntry<bool> OnCollideEyelessDog;
    public static ConfigEntry<bool> CallEventsOnRoamingLocust;
    public static ConfigEntry<bool> OnCollideRoamingLocust;
    public static ConfigEntry<bool> CallEventsOnForestGiant;
    public static ConfigEntry<bool> OnCollideForestGiant;
    public static ConfigEntry<bool> CallEventsOnBaboonHawk;
    public static ConfigEntry<bool> OnCollideBaboonHawk;
    public static ConfigEntry<bool> CallEventsOnThumper;
    public static ConfigEntry<bool> OnCollideThumper;
    public static ConfigEntry<bool> CallEventsOnManticoil;
    public static ConfigEntry<bool> OnCollideManticoil;
    public static ConfigEntry<bool> CallEventsOnCentipedeSam;
    public static ConfigEntry<bool> OnCollideCentipedeSam;
    public static ConfigEntry<bool> CallEventsOnSandworm;
    public static ConfigEntry<bool> OnCollideSandworm;
    public static ConfigEntry<bool> CallEventsOnSporeLizard;
    public static ConfigEntry<bool> OnCollideSporeLizard;
    public static ConfigEntry<bool> CallEventsOnCircuitBees;
    public static ConfigEntry<bool> OnCollideCircuitBees;
    public static ConfigEntry<bool> CallEventsOnBunkerSpider;
    public static ConfigEntry<bool> OnCollideBunkerSpider;
    public static ConfigEntry<bool> CallEventsOnMasked;
    public static ConfigEntry<bool> OnCollideMasked;
    public static ConfigEntry<bool> CallEventsOnLassoMan;
    public static ConfigEntry<bool> OnCollideLassoMan;
    public static ConfigEntry<bool> CallEventsOnRadMech;
    public static ConfigEntry<bool> OnCollideRadMech;
    /// <summary>
    /// When true, every local death shows the image and the other cause checks are skipped.
    /// </summary>
    public static ConfigEntry<bool> CallEventsOnDefault;
    /// <summary>
    /// Checked after the Nutcracker and turret branches, so any gunshot death those branches don't
    /// claim triggers on this one.
    /// </summary>
    public static ConfigEntry<bool> CallEventsOnShot;
    public static ConfigEntry<bool> CallEventsOnFall;
    public static ConfigEntry<bool> CallEventsOnDrown;
    public static ConfigEntry<bool> CallEventsOnOtherPlayer;
    /// <summary>
    /// Also needs the spike trap flag set and a crushing death before it fires.
    /// </summary>
    public static ConfigEntry<bool> CallEventsOnSpikeTrap;
    /// <summary>
    /// Also needs the turret flag and a gunshot death; other gunshot deaths fall through to
    /// CallEventsOnShot.
    /// </summary>
    public static ConfigEntry<bool> CallEventsOnTurret;
    /// <summary>
    /// Also needs the landmine flag and a blast death.
    /// </summary>
    public static ConfigEntry<bool> CallEventsOnLandmine;
}
