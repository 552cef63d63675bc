/*
 * Stand-in for the game's own classes that the plugin patches or reads, which the game process
 * provides. They are plain: the fields the patches touch, and methods that do the little the plugin
 * needs. Patched methods are kept from being inlined, or a patch would be skipped.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using GameNetcodeStuff;
using UnityEngine;

public enum CauseOfDeath
{
    Unknown,
    Gravity,
    Blast,
    Mauling,
    Gunshots,
    Crushing,
    Drowning
}

public class EnemyType
{
    public string enemyName;
}

public class EnemyAI : MonoBehaviour
{
    public EnemyType enemyType;
    public Animator creatureAnimator;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Start()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void OnCollideWithPlayer(Collider other)
    {
    }

    public void LogEnemyError(string error) => Debug.LogError($"{enemyType?.enemyName}: {error}");
}

public class RadMechAI : EnemyAI
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetExplosion(Vector3 explosionPosition, Vector3 forwardRotation)
    {
    }
}

public class NutcrackerEnemyAI : EnemyAI
{
    public ShotgunItem gun;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void FireGun(Vector3 gunPosition, Vector3 gunForward)
    {
        creatureAnimator.SetTrigger("ShootGun");
        gun.ShootGun(gunPosition, gunForward);
    }
}

public class ShotgunItem : MonoBehaviour
{
    public int shotsFired;

    public void ShootGun(Vector3 shotgunPosition, Vector3 shotgunForward) => shotsFired++;
}

public class Landmine : MonoBehaviour
{
    /// <summary>
    /// The game's Detonate sets off an explosion that can kill nearby players; this body is empty,
    /// so a death must be caused separately.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Detonate()
    {
    }
}

public enum TurretMode
{
    Detection,
    Firing
}

public class Turret : MonoBehaviour
{
    public TurretMode turretMode;
    private float turretInterval;

    /// <summary>While firing, the turret shoots every 0.21 s at the player in its line of sight.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
        if (turretMode != TurretMode.Firing) return;
        if (turretInterval < 0.21f)
        {
            turretInterval += Time.deltaTime;
            return;
        }
        turretInterval = 0f;
        PlayerControllerB target = CheckForPlayersInLineOfSight();
        if (target != null) target.KillPlayer(Vector3.zero, true, CauseOfDeath.Gunshots);
    }

    /// <summary>The nearest living player within the radius; nothing here blocks a line of sight.</summary>
    public PlayerControllerB CheckForPlayersInLineOfSight(float radius = 2f, bool angleRangeCheck = false)
    {
        // angleRangeCheck is ignored, and every player in the scene is searched rather than those
        // in the turret's field of view.
        return FindObjectsOfType<PlayerControllerB>()
            .Where(p => !p.isPlayerDead && Vector3.Distance(p.transform.position, transform.position) <= radius)
            .OrderBy(p => Vector3.Distance(p.transform.position, transform.position))
            .FirstOrDefault();
    }
}

public class SpikeRoofTrap : MonoBehaviour
{
    public bool trapActive = true;
    public bool slammingDown;
    public float timeSinceMovingUp;

    /// <summary>
    /// In the game a slamming trap kills a player standing in its trigger; here the body is empty
    /// and kills no one.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnTriggerStay(Collider other)
    {
    }
}

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager Instance { get; private set; }
    public PlayerControllerB localPlayerController;

    private void Awake() => Instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Start()
    {
    }
}

public class StartOfRound : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Update()
    {
    }
}

public class MenuManager : MonoBehaviour
{
    public GameObject menuButtons;
    public GameObject loadingScreen;
    public GameObject serverListUIContainer;
    public AudioSource MenuAudio;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetLoadingScreen(bool isLoading)
    {
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour
    {
        public string playerUsername;
        public bool isPlayerDead;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void KillPlayer(Vector3 bodyVelocity, bool spawnBody = true, CauseOfDeath causeOfDeath = CauseOfDeath.Unknown, int deathAnimation = 0, Vector3 positionOffset = default)
        {
            // In the game KillPlayer returns early for a player who is already dead or not owned
            // locally and spawns a body; this stub ignores every argument and only sets the flag.
            isPlayerDead = true;
        }
    }
}
