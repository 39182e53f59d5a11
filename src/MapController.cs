using System.Collections.Generic;
using UnityEngine;

public class MapController : MonoBehaviour
{
    public static MapController current;
    public int xSize = 10;
    public int ySize = 10;
    public int baseYSize = 10;
    public float tileWidth = 2.0f;
    public float tileHeigth = 1.0f;


    public List<GameObject> tiles;
    public Dictionary<string, GameObject> tileName;

    private int numTiles;

    private float tilew;
    private float tileh;
    private float score = 0;

    public bool hasWon = false;


    private void Awake()
    {
        current = this;
    }

    // Start is called before the first frame update
    void Start()
    {

        // ugly way,but register the panel so that the UIManager can manage the State of the UIElements
        // currently only one Panel is supported,generally more would be possible
        // this doesnt include changing it since the panels are created at the start and should never get destroyed
        UIManager.current.addPanel("Win",GameObject.Find("WinPanel"));

        tileName = new Dictionary<string, GameObject>();

        tiles = new List<GameObject>();
        registerTiles();

        //this values calculated the width and hight from each tile depending on the size of the screen and the wanted size
        tilew = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0)).x * 2 / (tileWidth * xSize * 2) * 2;
        tileh = Camera.main.ScreenToWorldPoint(new Vector3(0, Camera.main.pixelHeight, 0)).y / (tileHeigth * ySize * 2) * 2;

        //sets the walls to the exact size of the map
        GameObject.Find("LeftWall").transform.position = new Vector3(xSize * -tilew, 0, 0);
        GameObject.Find("RightWall").transform.position = new Vector3(xSize * tilew, 0, 0);

        GameObject[,] newTiles = new GameObject[ySize, xSize];
        // Shrinks the horizontal spacing a little so neighbouring tiles leave a small gap.
        tilew = tilew - 1.0f / (xSize * 2);
        
        // simply puts one row of tiles in position and then mirrors these onto the other side of the screen
        //pretty much just puts the tiles of the selected tilesets in position
        for (int y = 0; y < ySize; y++)
        {
            for (int x = 0; x < xSize; x++)
            {
                // tiles holds each prefab weight times, so this pick is weighted, e.g.
                // One_Armour_Tile comes up 14 times in 42.
                int rnd = Random.Range(0, tiles.Count);
                GameObject newTile = Instantiate(tiles[rnd], new Vector3(tilew * 0.5f + x * tilew, y * ((float)baseYSize / ySize), 0), Quaternion.identity);
                numTiles++;
                // The delegate is copied explicitly because Instantiate does not carry over a
                // plain field that holds a lambda.
                newTile.GetComponent<Tile>().onCollision = tiles[rnd].GetComponent<Tile>().onCollision;
                newTile.transform.localScale = new Vector3(tilew / 2.0f, tileh, 1.0f);
                newTile.name = "Tile_" + x + "_"+y;
                newTiles[y, x] = newTile;
                newTile.SetActive(true);
                newTile.transform.SetParent(this.transform);
            }
        }


        // The second pass clones the first row by row at negative x, so the left half mirrors the
        // right and the total is twice xSize times ySize.
        for (int y = 0; y < ySize; y++)
        {
            for (int x = 0; x < xSize; x++)
            {
                if (newTiles[y, x] != null)
                {
                    GameObject newTile = Instantiate(newTiles[y, x], new Vector3(-x * tilew - tilew*0.5f, y * ((float)baseYSize / ySize), 0), Quaternion.identity);
                    numTiles++;
                    newTile.transform.localScale = new Vector3(tilew / 2.0f, tileh, 1.0f);
                    newTile.GetComponent<Tile>().onCollision = newTiles[y, x].GetComponent<Tile>().onCollision;
                    newTile.name = "Tile_" + -x + "_" + y;
                    newTile.SetActive(true);
                    newTile.transform.SetParent(this.transform);
                }
            }
        }

    }

    // spawns a tile at a specific position
    // used to add new tiles at runtime e.g by having one tile split into two new onces on collision
    public void spawnTile(GameObject tile, Vector3 position)
    {
        GameObject newTile = Instantiate(tile, position, Quaternion.identity);
        // Spawned tiles count toward numTiles, so an armoured tile splitting into a weaker one
        // keeps the level from being won early.
        numTiles++;
        newTile.transform.localScale = new Vector3(tilew / 2.0f, tileh, 1.0f);
        newTile.GetComponent<Tile>().onCollision = tile.GetComponent<Tile>().onCollision;
        newTile.name = "Tile_" + position.x + "_" + position.y;
        newTile.SetActive(true);
        newTile.transform.SetParent(this.transform);
    }

    // called when any tile gets destroyed
    public void removeTile(bool noPoints = false)
    {
        numTiles--;

        // Clamped so extra removals cannot push the count negative and skip the zero check.
        numTiles = Mathf.Max(0, numTiles);

        if (!noPoints)
        {
            score += 100;
            UIManager.current.changeScoreText(score);
        }
        
        // Reaching zero shows the win panel; hasWon is set so a later ball loss does not show game
        // over.
        if (numTiles == 0)
        {
            UIManager.current.showPanel("Win");
            hasWon = true;
            Player.current.playedGame(true);
        }
    }


    //maps the custom tile script to a delegate which get executed on collision
    public void registerTiles()
    {
        registerTile("Ball_Spawning_Tile", ((Tile tile) =>
        {
            // Aims the new ball at a random x across the visible width at the paddle's height.
            BallController.current.spawnBall(tile.gameObject.transform.position, new Vector3(Random.Range(-Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0)).x, Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0)).x), Player.current.transform.position.y, 0.0f));
        }), 6);
        registerTile("One_Armour_Tile",null, 14);
        registerTile("Two_Armour_Tile", ((Tile tile) =>
        {
            // Breaking an armoured tile spawns the next weaker one in its place, so Three needs
            // three hits in total.
            spawnTile(tileName["One_Armour_Tile"], tile.transform.position);
        }), 10);
        registerTile("Three_Armour_Tile", ((Tile tile) =>
        {
            spawnTile(tileName["Two_Armour_Tile"], tile.transform.position);
        }), 6);
        registerTile("Increase_Pad_Tile", ((Tile tile) =>
        {
            Player.current.changePadLenght(2.0f);
        }), 2);
        registerTile("Decrease_Pad_Tile", ((Tile tile) =>
        {
            Player.current.changePadLenght(0.8f);
        }), 2);
        registerTile("Increase_Ball_Speed", ((Tile tile) =>
        {
           
            // Both speed tiles scale the current base speed, and the effect lasts timeToChange
            // seconds before returning to base.
            BallController.current.changeBallSpeed(BallController.current.getBaseBallSpeed() * 2.0f);
        }), 1);
        registerTile("Decrease_Ball_Speed", ((Tile tile) =>
        {

            BallController.current.changeBallSpeed(BallController.current.getBaseBallSpeed() * 0.4f);
        }),1);

    }

    //simple method which creates an instance from a tile prefab in resources
    public void registerTile(string name, System.Action<Tile> onCollision,int weight = 1)
    {

        // The prefab is loaded from a Resources folder by this exact name; each template is kept
        // but deactivated so it never appears in play.
        GameObject template = Instantiate(Resources.Load(name, typeof(GameObject)) as GameObject);
        template.GetComponent<Tile>().onCollision = onCollision;

        for(int i = 0; i < weight; i++)
        {
            tiles.Add(template);
        }
        // Add throws if the same name is registered twice.
        tileName.Add(name,template);        
        template.SetActive(false);

    }


}
