/*
 * The enemies the add-on can react to. A member's value is its index into
 * EDJM_Base.CollidableEnemies and EDJM_Base.TriggerEnemies, so the order here must stay the order
 * in which EDJM_CreateOverlay fills those lists.
 */

/// <summary>
/// Hydrogere is the config's Blob and EyelessHound its Eyeless Dog.
/// </summary>
public enum EDJM_Enemies
{
    Hydrogere,
    BushWolf,
    Butler,
    ButlerBees,
    Maneater,
    ClaySurgeon,
    TulipSnake,
    Coilhead,
    HoarderBug,
    GhostGirl,
    Bracken,
    Nutcracker,
    Jester,
    EyelessHound,
    RoamingLocust,
    ForestGiant,
    BaboonHawk,
    Thumper,
    Manticoil,
    CentipedeSam,
    Sandworm,
    SporeLizard,
    CircuitBees,
    BunkerSpider,
    Masked,
    LassoMan,
    RadMech
}
