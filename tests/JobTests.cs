/*
 * Tests the game scripts on the stub engine, scene by scene. xUnit makes a new JobTests for each
 * test, so the constructor rebuilds the scene through Host.Build. It holds the device tilt at the
 * 0.3 taken as level and runs one frame, so that Awake and Start have laid out the map and the
 * first ball before any test acts. Tests run one at a time because the engine and the game's
 * singletons are static. PlayerPrefs persist in a file across tests and runs, so the game counters
 * are compared before and after rather than to fixed values.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine is static: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// The name that GameObject.Find is expected to give the tile that Spawn places at x 0, y -3.
    /// </summary>
    const string Spot = "Tile_0_-3";

    public JobTests()
    {
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Host.Build();
        Host.Frames(1);
    }

    /// <summary>
    /// Puts one tile of the given prefab on a spot outside the mirrored grid and fetches it by
    /// name.
    /// </summary>
    static GameObject Spawn(string kind)
    {
        MapController.current.spawnTile(MapController.current.tileName[kind], new Vector3(0, -3, 0));
        return GameObject.Find(Spot);
    }

    /// <summary>
    /// The effect of each kind sits on its prefab; an instantiated tile copies that field, so
    /// comparing delegates tells which kind a tile has become.
    /// </summary>
    static Action<Tile> Effect(string kind) => MapController.current.tileName[kind].GetComponent<Tile>().onCollision;

    /// <summary>
    /// Read anew on each call because SetInt rewrites the prefs file.
    /// </summary>
    static int Games(string key) => PlayerPrefs.GetInt(key, 0);

    [Fact]
    public void MapMirrorsWeightedTilesInsideTheWalls()
    {
        Assert.Equal(42, MapController.current.tiles.Count);
        Assert.Equal(8, MapController.current.tileName.Count);
        Tile[] tiles = Object.FindObjectsOfType<Tile>();
        // Two tiles per grid cell, one on each side of the mirror.
        Assert.Equal(2 * MapController.current.xSize * MapController.current.ySize, tiles.Length);
        float wall = GameObject.Find("RightWall").transform.position.x;
        Assert.Equal(-wall, GameObject.Find("LeftWall").transform.position.x);
        foreach (Tile tile in tiles)
        {
            Vector3 at = tile.transform.position;
            Assert.InRange(at.x, -wall, wall);
            // Each tile needs a twin at the mirrored x and the same y that carries the same
            // effect.
            Assert.Contains(tiles, other => other.transform.position.x == -at.x && other.transform.position.y == at.y && other.onCollision == tile.onCollision);
        }
        Assert.Null(GameObject.Find("WinPanel"));
    }

    [Fact]
    public void HitTileGoesAndScores()
    {
        Tile[] tiles = Object.FindObjectsOfType<Tile>();
        // Each broken tile adds 100, shown as a whole number: 100, then 200.
        Host.Hit(tiles[0].gameObject);
        Assert.Equal("100", UIManager.current.scoreText.text);
        Assert.DoesNotContain(tiles[0], Object.FindObjectsOfType<Tile>());
        Host.Hit(tiles[1].gameObject);
        Assert.Equal("200", UIManager.current.scoreText.text);
    }

    [Fact]
    public void ArmourStepsDownInPlace()
    {
        // The effect runs before the hit tile is counted off, so each weaker tile it spawns keeps
        // the map from being won until the last hit.
        GameObject armour = Spawn("Three_Armour_Tile");
        // Left as the last tile, it must take three hits to win.
        for (Tile other; (other = Object.FindObjectsOfType<Tile>().FirstOrDefault(t => t.gameObject != armour)) != null; )
        {
            Host.Hit(other.gameObject);
        }
        Host.Hit(armour);
        Assert.Equal(Effect("Two_Armour_Tile"), GameObject.Find(Spot).GetComponent<Tile>().onCollision);
        Host.Hit(GameObject.Find(Spot));
        Assert.Null(GameObject.Find(Spot).GetComponent<Tile>().onCollision);
        Assert.False(MapController.current.hasWon);
        Host.Hit(GameObject.Find(Spot));
        Assert.Null(GameObject.Find(Spot));
        Assert.True(MapController.current.hasWon);
    }

    [Fact]
    public void BallSpawningTileAimsANewBallDown()
    {
        // The new ball starts at the broken tile's spot.
        Host.Hit(Spawn("Ball_Spawning_Tile"));
        GameObject ball = BallController.current.balls.Keys.Last();
        Assert.Equal(2, BallController.current.balls.Count);
        Assert.Equal(new Vector3(0, -3, 0), ball.transform.position);
        Assert.True(ball.GetComponent<Rigidbody2D>().velocity.y < 0);
    }

    [Fact]
    public void PadTileResizesThePaddleForAWhile()
    {
        Host.Hit(Spawn("Increase_Pad_Tile"));
        // 100 frames of 0.02 s give 2 s for the paddle to grow to twice its width.
        Host.Frames(100);
        Assert.Equal(2.0f, Player.current.transform.localScale.x, 0.01f);
        // Waiting timeToKeepLenght in frames, at 0.02 s each, must bring it back to its base
        // width.
        Host.Frames((int)(Player.current.timeToKeepLenght / Time.deltaTime));
        Assert.Equal(1.0f, Player.current.transform.localScale.x, 0.01f);
    }

    [Fact]
    public void SpeedTileChangesLiveBallsForAWhile()
    {
        Host.Hit(Spawn("Increase_Ball_Speed"));
        Host.Frames(100);
        float speed = BallController.current.getBallSpeed();
        Assert.True(speed > 1.5f * BallController.current.getBaseBallSpeed());
        // Ball.FixedUpdate rescales every live ball to the shared speed, so the one ball moves at
        // it.
        Assert.Equal(speed, BallController.current.balls.Keys.Single().GetComponent<Rigidbody2D>().velocity.magnitude, 0.001f);
        // 200 frames (4 s) past timeToChange, the speed is back near base; the wide tolerance
        // leaves room for the base speed's own rise.
        Host.Frames((int)(BallController.current.timeToChange / Time.deltaTime) + 200);
        Assert.Equal(BallController.current.getBaseBallSpeed(), BallController.current.getBallSpeed(), 0.6f);
    }

    [Fact]
    public void BallBelowTheScreenGoesAndBaseSpeedRisesToItsCap()
    {
        GameObject first = BallController.current.balls.Keys.Single();
        // The first ball starts 2 units above the paddle.
        Assert.Equal(Player.current.transform.position.y + 2, first.transform.position.y);
        BallController.current.spawnBall(new Vector3(0, 0, 0), new Vector3(1, 1, 0));
        // The camera at the origin with orthographicSize 10 and 1920 pixels puts the screen's
        // bottom edge at y (0 - 960) * 20 / 1920 = -10, so y -11 is below it.
        first.transform.position = new Vector3(0, -11, 0);
        Host.Frames(1);
        Assert.DoesNotContain(first, BallController.current.balls.Keys);
        Assert.Single(BallController.current.balls);
        // One ball is still live, so losing this one must not end the game.
        Assert.Null(GameObject.Find("GameOverPanel"));
        // 600 frames are 12 s, which must be long enough for the base speed to reach its cap.
        Host.Frames(600);
        Assert.Equal(BallController.current.maxBaseBallSpeed, BallController.current.getBaseBallSpeed());
    }

    [Fact]
    public void LastBallLostShowsGameOverAndRecordsOneLoss()
    {
        int played = Games("GamesPlayed"), won = Games("GamesWon");
        // Miss runs frames until every ball has dropped below the screen.
        Host.Miss();
        Assert.NotNull(GameObject.Find("GameOverPanel"));
        // The counters are read before the game is played, so the test only checks the change.
        Player.current.playedGame(true);
        Assert.Equal(played + 1, Games("GamesPlayed"));
        Assert.Equal(won, Games("GamesWon"));
    }

    [Fact]
    public void LastTileBrokenWinsAndNoGameOverFollows()
    {
        int won = Games("GamesWon");
        Host.Break(int.MaxValue);
        Assert.Empty(Object.FindObjectsOfType<Tile>());
        Assert.True(MapController.current.hasWon);
        // After the win, losing the balls must neither show Game Over nor hide the win panel.
        Host.Miss();
        Assert.NotNull(GameObject.Find("WinPanel"));
        Assert.Null(GameObject.Find("GameOverPanel"));
        Assert.Equal(won + 1, Games("GamesWon"));
    }

    [Fact]
    public void TiltFromTheHeldAngleMovesThePaddle()
    {
        Transform paddle = Player.current.transform;
        // The game must undo a rotation of the paddle, and with the tilt still at its held value
        // the paddle stays at x 0.
        paddle.rotation = new Quaternion { z = 1 };
        Host.Frames(5);
        Assert.Equal(0, paddle.position.x);
        Assert.Equal(Quaternion.identity, paddle.rotation);
        // A tilt of 0.01 past the held angle must move the paddle to the right.
        Input.acceleration = new Vector3(0.31f, 0, 0);
        Host.Frames(5);
        Assert.True(paddle.position.x > 0);
    }

    [Fact]
    public void OnePanelAtATimeAndAWholeScore()
    {
        UIManager.current.showPanel("Win");
        // Showing one panel must hide the other.
        UIManager.current.showPanel("GameOver");
        Assert.Null(GameObject.Find("WinPanel"));
        Assert.NotNull(GameObject.Find("GameOverPanel"));
        // A fractional score is cut to its whole part.
        UIManager.current.changeScoreText(100.5f);
        Assert.Equal("100", UIManager.current.scoreText.text);
    }

    [Fact]
    public void LoadLevelEndsTheScene()
    {
        Object.FindObjectsOfType<LevelManager>()[0].loadLevel("Menu");
        Assert.Equal("Menu", SceneManager.activeScene);
        // LoadScene clears the scene's objects, so the paddle is no longer found.
        Assert.Null(GameObject.Find("Player"));
    }
}
