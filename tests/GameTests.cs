/*
 * Tests drive the game through text commands sent to Program.Run, then check scene objects, screen
 * and quality settings, and the state line that Run returns. Each test instance first points
 * Application.persistentDataPath at a new temporary directory and then boots the program, so
 * settings and room files start empty. Play enters the game scene, picks a level, waits one frame
 * and places the player. Several tests call Program.Boot again partway through to check what
 * survives a restart through files in that directory.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Each test plays through the start program's own scenes.
public class GameTests
{
    /// <summary>
    /// The assignment inside Path.Combine redirects persistentDataPath as a side effect. Field
    /// initializers run before the constructor body, so the Boot call below already sees the new
    /// directory.
    /// </summary>
    string settings = Path.Combine(Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName, "gamesettings.json");

    public GameTests()
    {
        Program.Boot();
    }

    // Runs typed lines; returns the last line of state.
    static string Run(params string[] lines) => lines.Select(Program.Run).ToList().Last();

    /// <summary>
    /// The lookup is by exact object name, so renaming a scene object breaks every test that uses
    /// it.
    /// </summary>
    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// The Where filter uses Unity's bool conversion to skip destroyed entries. First throws if no
    /// live object carries a T.
    /// </summary>
    static T First<T>() where T : Component => Engine.objects.Where(g => g).Select(g => g.GetComponent<T>()).First(c => c != null);

    /// <summary>
    /// Only direct children are counted, so nested tiles would not add to the totals.
    /// </summary>
    static int Children(string name) => Engine.objects.Count(g => g && g.transform.parent == GameObject.Find(name).transform);

    static Player Play(int level, float x, float y)
    {
        // The Menu check lets a test call Play again without reloading the game scene.
        if (GameObject.Find("Menu")) Run("play");
        Find<World>("World").SetLevel(level);
        // The frame runs before the player is fetched and moved, so the coordinates set afterwards
        // are where the next Run starts.
        Run("wait 1");
        var player = Find<Player>("Player");
        player.transform.position = new Vector3(x, y, 0);
        return player;
    }

    [Fact]
    public void SettingsLoadAtStartAndLiveOn()
    {
        // With no settings file, the index is -1 and the screen stays at 1920 wide.
        Assert.Equal((-1, 1920), (Find<GameBehaviour>("GameSettings").gameSettings.resolutionIndex, Screen.currentResolution.width));
        File.WriteAllText(settings, "{\"resolutionIndex\":0,\"fullscreen\":true,\"textureQuality\":2}");
        Program.Boot();
        // The file's index 0 comes back after a reboot as width 1280, with fullscreen on and
        // texture limit 2.
        Assert.Equal((1280, true, 2), (Screen.currentResolution.width, Screen.fullScreen, QualitySettings.masterTextureLimit));
        Run("play");
        Assert.NotNull(GameObject.Find("GameSettings"));
    }

    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        // Options is loaded on top of the menu, and escape drops back to the menu alone.
        Assert.Equal("scenes: menu, options", Run("options"));
        Assert.Equal("scenes: menu", Run("escape 1"));
        Run("quit");
        Assert.True(Engine.quit);
        Assert.StartsWith("scenes: multiplayer_lobby", Run("multiplayer"));
        // Quit sets Engine.quit, so the test reboots before checking play.
        Program.Boot();
        Assert.StartsWith("scenes: game", Run("play"));
    }

    [Fact]
    public void OptionsShowApplyAndSaveTheSettings()
    {
        Screen.fullScreen = false;
        Run("options");
        Assert.Equal((2, 1, false), (Find<Dropdown>("Resolution").options.Count, Find<Dropdown>("Resolution").value, Find<Toggle>("Options").isOn));
        // Apply pushes the values to the screen, the quality settings and both audio sources. The
        // reboot then shows that index 0 was saved.
        Run("fullscreen on", "resolution 0", "quality 1", "music 0.5", "volume 0.25", "apply");
        Assert.Equal((1280, true, 1, 0.5f, 0.25f), (Screen.currentResolution.width, Screen.fullScreen, QualitySettings.masterTextureLimit, Find<AudioSource>("Music").volume, Find<AudioSource>("Sound").volume));
        Program.Boot();
        Run("options");
        Assert.Equal(0, Find<Dropdown>("Resolution").value);
    }

    [Fact]
    public void LevelLoaderReadsTheLevelImages()
    {
        Run("play");
        var levels = Find<LevelLoader>("World").GetLevels();
        Assert.Equal(2, levels.Count);
        // Skipping 9 rows of 17 leaves exactly the last row, so the grid holds 170 entries. Index
        // 8*17+1 is row 8, column 1.
        Assert.Equal(new[] { 0, 0, 0, 0, 4, 4, 0, 0, -1, -1, 0, 0, 1, 0, 0, 0, 0 }, levels[0].GetBlocks().Skip(9 * 17));
        Assert.Equal((-1, new Vector2(1.28f, -10.24f)), (levels[0].GetBlocks()[8 * 17 + 1], levels[0].GetPlayerSpawn()));
    }

    [Fact]
    public void WorldBuildsLevelsAndMovesBetweenThem()
    {
        var player = Play(1, 5, -5);
        var world = Find<World>("World");
        Assert.Equal((16, "(10.24, -5.76, -10.00)"), (Children("World"), Camera.main.transform.position.ToString()));
        world.NextLevel();
        // The second level builds 27 children where the first built 16, and the player is moved to
        // its spawn. The following NextLevel wraps back to level 1.
        Assert.Equal((2, 27, "(1.28, -10.24, 0.00)"), (world.GetCurrentLevelID(), Children("World"), player.transform.position.ToString()));
        world.NextLevel();
        Assert.Equal(1, world.GetCurrentLevelID());
    }

    [Fact]
    public void PlayerWalksDucksAndJumps()
    {
        var player = Play(1, 1.28f, -10.24f);
        var body = player.GetComponent<Rigidbody2D>();
        Assert.EndsWith("(1.28, -10.28, 0.00), red standing, alive", Run("wait 30"));
        // Ten frames of d move the player from x 1.28 to 2.08.
        Assert.EndsWith("(2.08, -10.28, 0.00), red walking, alive", Run("d 10"));
        Assert.False(player.GetComponent<SpriteRenderer>().flipX);
        Run("leftarrow 1");
        Assert.True(player.GetComponent<SpriteRenderer>().flipX);
        body.velocity = new Vector2(3, 0);
        // Ducking zeroes the horizontal velocity of 3 set just before.
        Assert.EndsWith("red ducking, alive", Run("s 1"));
        Assert.Equal(0, body.velocity.x);
        Run("space 5");
        Assert.True(body.velocity.y > 5.7f);
        Assert.EndsWith("red jumping, alive", Run("space 15"));
        Assert.True(body.velocity.y < 4);
    }

    [Fact]
    public void PlayerDiesOnTrapsAndRespawns()
    {
        Play(1, 15.36f, -10.28f);
        // One frame on the trap kills the player and puts them back at spawn. The particles last
        // until life returns within 55 frames.
        Assert.EndsWith("(1.28, -10.24, 0.00), red standing, dead", Run("wait 1"));
        Assert.NotNull(GameObject.Find("death particles"));
        Assert.EndsWith("alive", Run("wait 55"));
        Assert.Null(GameObject.Find("death particles"));
        Play(1, 10.88f, -13);
        Assert.EndsWith("dead", Run("wait 1"));
    }

    [Fact]
    public void GoalTakesThePlayerToTheNextLevel()
    {
        Play(1, 18, -10.28f);
        // Five frames walking right from x 18 reach the goal.
        Assert.Contains("level 2", Run("d 5"));
    }

    [Fact]
    public void ConveyorSpringAndFanMoveThePlayer()
    {
        var player = Play(1, 5.12f, -10.28f);
        Run("wait 30");
        // Standing still for 30 frames, the conveyor carries the player more than 0.68 to the
        // right.
        Assert.True(player.transform.position.x > 5.8f);
        Play(2, 10.24f, -10.28f);
        Run("wait 15");
        Assert.True(player.transform.position.y > -9);
        Play(2, 15.36f, -9.9f);
        Run("wait 40");
        Assert.True(player.transform.position.y > -10.2f);
    }

    [Fact]
    public void SpikesTurn()
    {
        Play(2, 1, -10);
        Assert.Equal(3, First<BlockStarSpike>().transform.eulerAngles.z);
        Assert.Equal(2, First<BlockSwiningSpike>().transform.GetChild(0).eulerAngles.z);
    }

    [Fact]
    public void WeightDropsKillsRestsAndRisesBack()
    {
        Play(2, 12.8f, -10.28f);
        var weight = First<BlockWeight>();
        Assert.EndsWith("dead", Run("wait 40"));
        Run("wait 50");
        // By frame 90 the weight rests at -10.24 with its chain shown. After 400 more frames it is
        // back at -5.12 and the chain is hidden.
        Assert.Equal(-10.24f, weight.transform.position.y, 2);
        Assert.True(First<BlockWeightChain>().GetComponent<SpriteRenderer>().enabled);
        Run("wait 400");
        Assert.Equal("(12.80, -5.12, 0.00)", weight.transform.position.ToString());
        Assert.False(First<BlockWeightChain>().GetComponent<SpriteRenderer>().enabled);
    }

    [Fact]
    public void LevelGeneratorAndCreatorLayTheirTiles()
    {
        Run("load level_generator");
        Assert.Equal(16, Children("Level Generator"));
        Assert.Contains(Engine.objects, g => g.name == "goal" && g.transform.position.Equals(new Vector3(15, 1, 0)));
        Run("load level_creator");
        Assert.Equal(32 * 18, Children("Level Creator"));
        // The creator grid is 32 by 18 tiles, 576 in all, spaced 0.64 apart. The far corner is
        // (31, 17) times 0.64.
        Assert.Contains(Engine.objects, g => g.transform.position.Equals(new Vector3(31, 17, 0) * 0.64f));
        var log = new StringWriter();
        // Standard error is redirected so the drag output can be read.
        System.Console.SetError(log);
        Run("drag");
        Assert.Contains(":)", log.ToString());
    }

    [Fact]
    public void HostedRoomIsListedAndJoined()
    {
        Assert.EndsWith("No rooms available...", Run("multiplayer", "wait 1"));
        Assert.Contains("red", Run("name Room", "create", "wait 1"));
        Assert.True(Find<PlayerSetup>("Player").isLocalPlayer);
        Find<PlayerNetworking>("Player").SendNewLevelMessage(2);
        Assert.Equal(2, Find<World>("World").GetCurrentLevelID());

        Program.Boot();
        // After a reboot the hosted room is still listed at 1 of 4 players, read back from
        // rooms.json.
        Assert.EndsWith("|  | 1: Room (1/4)", Run("multiplayer", "wait 1"));
        Assert.Contains("blue", Run("join 1", "wait 1"));
        Assert.Contains("\"currentSize\":2", File.ReadAllText(Application.persistentDataPath + "/rooms.json"));

        // An unparsable rooms file makes the lobby show its error text.
        File.WriteAllText(Application.persistentDataPath + "/rooms.json", "?");
        Program.Boot();
        Assert.EndsWith("Couldn't get room list.", Run("multiplayer", "wait 1"));
    }
}
