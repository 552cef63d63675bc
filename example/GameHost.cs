/*
 * The game's part, over the stand-ins in stubs/: it builds the objects the game has, loads the
 * plugin as BepInEx does (a GameObject with EDJM_Base added), shows the menu's loading screen so
 * the user's pictures and sounds load, starts a round, and then plays game events. Screen tells
 * what the overlay shows.
 */
using System;
using System.Globalization;
using GameNetcodeStuff;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class GameHost
{
    public readonly PlayerControllerB player;
    public readonly MenuManager menu;

    public GameHost()
    {
        new GameObject("NetworkManager").AddComponent<NetworkManager>().StartHost();
        player = new GameObject("Player").AddComponent<PlayerControllerB>();
        player.gameObject.AddComponent<Collider>();
        player.playerUsername = "Player";
        new GameObject("GameNetworkManager").AddComponent<GameNetworkManager>().localPlayerController = player;

        menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        menu.menuButtons = new GameObject("MenuButtons");
        menu.loadingScreen = new GameObject("LoadingScreen");
        menu.loadingScreen.SetActive(false);
        menu.serverListUIContainer = new GameObject("ServerListUIContainer");
        menu.MenuAudio = menu.gameObject.AddComponent<AudioSource>();

        var systems = new GameObject("Systems");
        var ui = new GameObject("UI");
        ui.transform.parent = systems.transform;
        var canvas = new GameObject("Canvas");
        canvas.transform.parent = ui.transform;
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);

        // BepInEx adds the plugin to a GameObject; its Awake runs at once.
        new GameObject("BepInEx_Manager").AddComponent<EDJM_Base>();
        PlayerLoop.Frame();
        menu.SetLoadingScreen(true);
        PlayerLoop.Run(0.2f);
        new GameObject("StartOfRound").AddComponent<StartOfRound>();
        PlayerLoop.Frame();
    }

    public Collider PlayerCollider => player.GetComponent<Collider>();

    /// <summary>Plays one event such as "collide:Crawler", "kill:Mauling" or "wait:1".</summary>
    public void Play(string gameEvent)
    {
        string[] parts = gameEvent.Split(':');
        string argument = parts.Length > 1 ? parts[1] : "";
        player.isPlayerDead = false;
        switch (parts[0])
        {
            case "collide":
                Spawn<EnemyAI>(argument).OnCollideWithPlayer(PlayerCollider);
                break;
            case "kill":
                Kill((CauseOfDeath)Enum.Parse(typeof(CauseOfDeath), argument));
                break;
            case "nutcracker":
                var nutcracker = Spawn<NutcrackerEnemyAI>("Nutcracker");
                nutcracker.gun = nutcracker.gameObject.AddComponent<ShotgunItem>();
                nutcracker.FireGun(nutcracker.transform.position, player.transform.position - nutcracker.transform.position);
                Kill(CauseOfDeath.Gunshots);
                break;
            case "landmine":
                new GameObject("Landmine").AddComponent<Landmine>().Detonate();
                Kill(CauseOfDeath.Blast);
                break;
            case "turret":
                // The turret stands by the player and shoots when its interval is up.
                var turret = new GameObject("Turret").AddComponent<Turret>();
                turret.transform.position = player.transform.position;
                turret.turretMode = TurretMode.Firing;
                for (int frame = 0; frame < 100 && !player.isPlayerDead; frame++) PlayerLoop.Frame();
                turret.turretMode = TurretMode.Detection;
                break;
            case "spike":
                var trap = new GameObject("SpikeRoofTrap").AddComponent<SpikeRoofTrap>();
                trap.slammingDown = true;
                trap.timeSinceMovingUp = Time.realtimeSinceStartup - 1f;
                trap.gameObject.SendMessage("OnTriggerStay", PlayerCollider);
                break;
            case "oldbird":
                // The blast goes off beside the player, across the Old Bird's forward direction.
                float distance = float.Parse(argument, CultureInfo.InvariantCulture);
                Spawn<RadMechAI>("RadMech").SetExplosion(player.transform.position + new Vector3(distance, 0, 0), Vector3.forward);
                Kill(CauseOfDeath.Blast);
                break;
            case "wait":
                PlayerLoop.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            default:
                throw new ArgumentException($"Unknown event '{gameEvent}'");
        }
    }

    private void Kill(CauseOfDeath cause) => player.KillPlayer(Vector3.zero, true, cause);

    /// <summary>An enemy appears: one frame runs, so its Start does.</summary>
    public T Spawn<T>(string enemyName) where T : EnemyAI
    {
        var enemy = new GameObject(enemyName).AddComponent<T>();
        enemy.enemyType = new EnemyType { enemyName = enemyName };
        enemy.creatureAnimator = enemy.gameObject.AddComponent<Animator>();
        PlayerLoop.Frame();
        return enemy;
    }

    /// <summary>The overlay's picture by its pixel size, its alpha, and the last sound with its pitch.</summary>
    public string Screen()
    {
        GameObject overlay = GameObject.Find("Systems/UI/Canvas/Overlay");
        if (!overlay) return "screen: no overlay";
        var image = overlay.GetComponent<Image>();
        var audio = overlay.GetComponent<AudioSource>();
        string picture = image.sprite ? $"{image.sprite.texture.width}x{image.sprite.texture.height}" : "none";
        string sound = audio.lastPlayedClip ? FormattableString.Invariant($"{audio.lastPlayedClip.name} at pitch {audio.lastPlayedPitch:0.00}") : "none";
        return FormattableString.Invariant($"screen: picture {picture} at alpha {image.color.a:0.00}, sound {sound}");
    }
}
