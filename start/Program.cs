// The start program plays the part of the Unity scenes: it builds their objects as the scene and the inspector would
// (sprites are blank placeholders) and runs the frames.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    // The colours of the level images (white is the spawn point), in block id order: ground, deadly, goal, conveyor
    // left, conveyor right, spring, fan, star spike, swinging spike, weight.
    static readonly int[] legend = { 0x000000, 0xFF0000, 0x00FF00, 0x0000FF, 0x00FFFF, 0xFFFF00, 0xFF00FF, 0xFF8000, 0x8000FF, 0x808080 };
    static ColorToPrefab[] colorMappings;
    static GameObject emptyBlock, roomListItem;
    static ParticleSystem deathParticles;
    static PlayerAnimation[] playerAnimations;

    public static void Main()
    {
        Boot();
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.WriteLine(Run(line));
            }
            catch (NullReferenceException)
            {
                Console.WriteLine("not on this screen: " + line);
            }
        }
    }

    public static void Boot()
    {
        Engine.Reset();
        Screen.resolutions = new[] { new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
        Screen.currentResolution = Screen.resolutions[1];

        GameObject[] blocks =
        {
            Block<Block>("ground", false, block => { }),
            Block<Block>("deadly", false, block => block.deathOnCollide = true),
            Block<Block>("goal", true, block => block.victoryOnCollide = true),
            Block<Block>("conveyor left", false, block => block.transportDirection = -1),
            Block<Block>("conveyor right", false, block => block.transportDirection = 1),
            Block<BlockSpring>("spring", true, spring => spring.strength = 10),
            Block<BlockFan>("fan", false, fan =>
            {
                fan.blowStrength = 0.1f;
                var column = fan.gameObject.AddComponent<BoxCollider2D>();
                column.isTrigger = true;
                column.size = new Vector2(1.28f, 7.68f);
                column.offset = new Vector2(0, 4.48f);
            }),
            Block<BlockStarSpike>("star spike", false, star =>
            {
                star.rotationSpeed = 150;
                star.deathOnCollide = true;
            }),
            Block<BlockSwiningSpike>("swinging spike", false, swinging =>
            {
                swinging.speed = 100;
                swinging.deathOnCollide = true;
                new GameObject("spike").transform.parent = swinging.transform;
            }),
            new GameObject("hanging weight")
        };
        var weight = Block<BlockWeight>("weight", false, block => block.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static);
        weight.transform.parent = blocks[9].transform;
        for (int i = 1; i <= 3; i++)
        {
            var link = new GameObject("chain");
            link.AddComponent<SpriteRenderer>();
            var chain = link.AddComponent<BlockWeightChain>();
            chain.weight = weight.GetComponent<BlockWeight>();
            chain.chainPosition = i;
            link.transform.position = new Vector3(0, (1 - i) * 1.28f, 0);
            link.transform.parent = blocks[9].transform;
        }
        colorMappings = legend.Select((rgb, i) => new ColorToPrefab { color = Colour(rgb), prefab = blocks[i] }).ToArray();

        emptyBlock = new GameObject("empty block");
        emptyBlock.AddComponent<SpriteRenderer>();
        roomListItem = new GameObject("room");
        roomListItem.AddComponent<RoomListItem>().roomNameText = roomListItem.AddComponent<Text>();
        deathParticles = new GameObject("death particles").AddComponent<ParticleSystem>();
        deathParticles.gameObject.AddComponent<ParticleSystemAutoDestroy>();
        playerAnimations = new[] { "red", "blue", "green", "yellow" }.Select(colour =>
        {
            var animation = new GameObject(colour).AddComponent<PlayerAnimation>();
            animation.spriteStanding = new Sprite { name = colour + " standing" };
            animation.spriteJumping = new Sprite { name = colour + " jumping" };
            animation.spriteDucking = new Sprite { name = colour + " ducking" };
            animation.controllerWalking = new RuntimeAnimatorController { name = colour + " walking" };
            return animation;
        }).ToArray();

        Engine.scenes["menu"] = Menu;
        Engine.scenes["game"] = Game;
        Engine.scenes["multiplayer_lobby"] = Lobby;
        Engine.scenes["options"] = Options;
        Engine.scenes["level_generator"] = () =>
        {
            var generator = new GameObject("Level Generator").AddComponent<LevelGenerator>();
            generator.map = (Texture2D)Resources.Load("levels/level_001", typeof(Texture2D));
            generator.colorMappings = colorMappings;
        };
        Engine.scenes["level_creator"] = () => new GameObject("Level Creator").AddComponent<LevelCreator>().emptyBlock = emptyBlock;
        SceneManager.LoadScene("menu");
        Engine.Frame();
    }

    static GameObject Block<T>(string name, bool trigger, Action<T> set) where T : Block, new()
    {
        var block = new GameObject(name);
        var box = block.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1.28f, 1.28f);
        box.isTrigger = trigger;
        set(block.AddComponent<T>());
        return block;
    }

    static Color Colour(int rgb)
    {
        return new Color((rgb >> 16) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }

    static void Menu()
    {
        new GameObject("GameSettings").AddComponent<GameBehaviour>();
        new GameObject("Menu").AddComponent<ButtonControls>();
    }

    static void Game()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        var world = new GameObject("World");
        var loader = world.AddComponent<LevelLoader>();
        loader.spawnPoint = new ColorToPrefab { color = Colour(0xFFFFFF) };
        loader.colorMappings = colorMappings;
        world.AddComponent<World>();

        var body = new GameObject("Player");
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Animator>();
        body.AddComponent<Rigidbody2D>();
        var box = body.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1, 1.2f);
        var setup = body.AddComponent<PlayerSetup>();
        var networking = body.AddComponent<PlayerNetworking>();
        var identity = body.AddComponent<NetworkIdentity>();
        var player = body.AddComponent<Player>();
        player.deathParticleSystem = deathParticles;
        player.speed = 4;
        player.jumpStrength = 6;
        player.jumpTime = 0.15f;
        player.respawnDelay = 1;
        player.playerAnimations = playerAnimations;

        // Online, this machine's player is the local, networked one.
        var manager = NetworkManager.singleton;
        player.forceOfflinePlay = !(manager && manager.matchInfo != null);
        if (!player.forceOfflinePlay)
        {
            setup.isLocalPlayer = true;
            networking.isServer = manager.matchInfo.nodeId == 0;
            identity.netId = new NetworkInstanceId((uint)manager.matchInfo.nodeId);
        }
    }

    static void Lobby()
    {
        new GameObject("NetworkManager").AddComponent<NetworkManager>().onlineScene = "game";
        new GameObject("HostGame").AddComponent<HostGame>();
        var join = new GameObject("JoinGame").AddComponent<JoinGame>();
        Inspect(join, "status", new GameObject("Status").AddComponent<Text>());
        Inspect(join, "roomListObjectPrefab", roomListItem);
        Inspect(join, "roomListParent", new GameObject("Room List").transform);
    }

    // Sets a private [SerializeField] as the inspector does.
    static void Inspect(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static void Options()
    {
        var options = new GameObject("Options").AddComponent<OptionsControls>();
        options.fullscreenToggle = options.gameObject.AddComponent<Toggle>();
        options.resolutionDropdown = new GameObject("Resolution").AddComponent<Dropdown>();
        options.musicSource = new GameObject("Music").AddComponent<AudioSource>();
        options.volumeSource = new GameObject("Sound").AddComponent<AudioSource>();
        new GameObject("Texture Quality").AddComponent<Dropdown>();
    }

    static T Find<T>(string name) where T : Component
    {
        return GameObject.Find(name)?.GetComponent<T>();
    }

    static Dropdown Pick(string name, string value)
    {
        var dropdown = Find<Dropdown>(name);
        dropdown.value = int.Parse(value);
        return dropdown;
    }

    // Runs a typed line: a button or field of the scene on screen, then a frame, or keys held for some frames.
    public static string Run(string line)
    {
        string[] words = line.Trim().Split(' ');
        string value = string.Join(" ", words.Skip(1));
        var menu = Find<ButtonControls>("Menu");
        var options = Find<OptionsControls>("Options");
        int frames = 1;
        switch (words[0].ToLowerInvariant())
        {
            case "play": menu.OnPlayLocalClick(); break;
            case "multiplayer": menu.OnMultiplayerClick(); break;
            case "options": menu.OnOptionsClick(); break;
            case "quit": menu.OnQuitClick(); break;
            case "fullscreen": options.OnFullscreenToggle(options.fullscreenToggle.isOn = value == "on"); break;
            case "resolution": options.OnResolutionChanged(Pick("Resolution", value)); break;
            case "quality": options.OnTextureQualityChanged(Pick("Texture Quality", value)); break;
            case "music": options.OnMusicChanged(float.Parse(value)); break;
            case "volume": options.OnVolumeChanged(float.Parse(value)); break;
            case "apply": options.ApplyChanges(); break;
            case "name": Find<HostGame>("HostGame").SetRoomName(value); break;
            case "create": Find<HostGame>("HostGame").OnCreateRoomClick(); break;
            case "refresh": Find<JoinGame>("JoinGame").RefreshRoomList(); break;
            case "join": Rooms()[int.Parse(value) - 1].JoinRoom(); break;
            case "load": SceneManager.LoadScene(value); break;
            case "drag": Engine.Send(Find<LevelCreator>("Level Creator"), "OnMouseDrag"); break;
            default:
                int.TryParse(words.Last(), out frames);
                foreach (string word in words)
                {
                    if (Enum.TryParse(word, true, out KeyCode key) && !char.IsDigit(word[0]))
                    {
                        Engine.keys.Add(key);
                    }
                }
                break;
        }
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame();
        }
        Engine.keys.Clear();
        return State();
    }

    static RoomListItem[] Rooms()
    {
        return Engine.objects.Where(g => g).Select(g => g.GetComponent<RoomListItem>()).Where(room => room != null).ToArray();
    }

    static string State()
    {
        string state = "scenes: " + string.Join(", ", SceneManager.loaded);
        var status = GameObject.Find("Status");
        if (status)
        {
            state += " | " + status.GetComponent<Text>().text + string.Concat(Rooms().Select((room, i) => " | " + (i + 1) + ": " + room.roomNameText.text));
        }
        var player = GameObject.Find("Player");
        if (player)
        {
            var sprite = player.GetComponent<SpriteRenderer>();
            string look = sprite.sprite ? sprite.sprite.name : player.GetComponent<Animator>().runtimeAnimatorController?.name;
            state += " | level " + Find<World>("World").GetCurrentLevelID() + " | player at " + player.transform.position + ", " + look + (sprite.enabled ? ", alive" : ", dead");
        }
        return state;
    }
}
