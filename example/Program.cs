// The host's part, not the game: it builds the scene and prefabs the way the Unity engine would
// load them, runs the frames, plays the device's tilt and the physics' collisions, and prints
// what the real scripts do. `dotnet run --project example -- win` or `-- lose`.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    // A fresh scene with what the game's scene and prefabs hold.
    public static void Build()
    {
        SceneManager.LoadScene("Main");
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographicSize = 10;
        camera.pixelWidth = 1080;
        camera.pixelHeight = 1920;
        foreach (string name in new[] { "LeftWall", "RightWall", "WinPanel", "GameOverPanel" })
        {
            new GameObject(name);
        }
        foreach (string name in new[] { "Ball_Spawning_Tile", "One_Armour_Tile", "Two_Armour_Tile", "Three_Armour_Tile", "Increase_Pad_Tile", "Decrease_Pad_Tile", "Increase_Ball_Speed", "Decrease_Ball_Speed" })
        {
            Prefab(name).AddComponent<Tile>();
        }
        GameObject ball = Prefab("Ball");
        ball.AddComponent<Rigidbody2D>();
        ball.AddComponent<Ball>();

        new GameObject("UI").AddComponent<UIManager>().scoreText = new GameObject("Score").AddComponent<Text>();
        GameObject player = new GameObject("Player");
        player.transform.position = new Vector3(0, -8, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Player>();
        new GameObject("BallController").AddComponent<BallController>().ball = ball;
        new GameObject("MapController").AddComponent<MapController>();
        new GameObject("LevelManager").AddComponent<LevelManager>();
    }

    static GameObject Prefab(string name)
    {
        GameObject prefab = new GameObject(name);
        Resources.Add(name, prefab);
        return prefab;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    // What the physics does when a ball hits the tile.
    public static void Hit(GameObject tile) => tile.SendMessage("OnCollisionEnter2D", new Collision2D());

    // Breaks up to count tiles, one a frame, until the game is won.
    public static void Break(int count)
    {
        for (int i = 0; i < count && !MapController.current.hasWon; i++)
        {
            GameObject tile = Object.FindObjectsOfType<Tile>()[0].gameObject;
            Hit(tile);
            Frames(1);
            Console.WriteLine($"{tile.name} broken: score {UIManager.current.scoreText.text}, balls {BallController.current.balls.Count}, paddle {Player.current.transform.localScale.x:0.00}, ball speed {BallController.current.getBallSpeed():0.00}");
        }
    }

    // Turns every ball downwards, as a miss would, and runs frames until none is left (or 100 s pass).
    public static void Miss()
    {
        foreach (Ball ball in Object.FindObjectsOfType<Ball>())
        {
            ball.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -1);
        }
        for (int left = BallController.current.balls.Count, frame = 0; left > 0 && frame < 5000; frame++, Frames(1))
        {
            while (left > BallController.current.balls.Count)
            {
                Console.WriteLine($"Ball lost, {--left} left");
            }
        }
    }

    public static void Main(string[] args)
    {
        bool lose = args.FirstOrDefault() == "lose";
        // The device is held at a slant at the start: that counts as level.
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Build();
        Frames(1);
        Console.WriteLine($"Map: {Object.FindObjectsOfType<Tile>().Length} tiles, walls at x {GameObject.Find("LeftWall").transform.position.x} and {GameObject.Find("RightWall").transform.position.x}");
        Input.acceleration = new Vector3(0.31f, 0, 0);
        Frames(10);
        Input.acceleration = new Vector3(0.3f, 0, 0);
        Console.WriteLine($"Paddle x after tilting right: {Player.current.transform.position.x:0.00}");

        Break(lose ? 3 : int.MaxValue);
        if (lose)
        {
            Miss();
        }
        Console.WriteLine("Panel shown: " + (GameObject.Find("WinPanel") != null ? "Win" : GameObject.Find("GameOverPanel") != null ? "GameOver" : "none"));
        Console.WriteLine($"GamesPlayed {PlayerPrefs.GetInt("GamesPlayed", 0)}, GamesWon {PlayerPrefs.GetInt("GamesWon", 0)}");
        Object.FindObjectsOfType<LevelManager>()[0].loadLevel("Menu");
        Console.WriteLine("Active scene after loadLevel(\"Menu\"): " + SceneManager.activeScene);
    }
}
