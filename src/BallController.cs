/*
 * Spawns balls, tracks each live ball, and sets the speed new balls are launched with. A timed
 * goal speed, set by changeBallSpeed, pulls the current speed toward a temporary value and then
 * falls back to the slowly rising base speed. removeBall ends the game as a loss once no ball
 * remains and the map is not won. Other scripts reach it through the static current, set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BallController : MonoBehaviour
{
    public static BallController current;
    public float baseBallSpeed = 5.0f;
    public float maxBallSpeed = 20.0f;
    public float timeToChange = 5.0f;
    public float speedIncreasePerSecond = 0.5f;
    public float maxBaseBallSpeed = 10.0f;

    private float timeSinceChange = 0.0f;

    private float ballSpeed;
    private float goalBallSpeed;

    public GameObject ball;

    public Dictionary<GameObject, GameObject> balls;


    void Awake()
    {
        goalBallSpeed = baseBallSpeed;
        ballSpeed = baseBallSpeed;
        current = this;
        balls = new Dictionary<GameObject, GameObject>();
    }

    /// <summary>
    /// Start runs after every Awake, so UIManager.current and Player.current already exist; the
    /// first ball starts 2 units above the pad and heads toward a point near x 0, y 0.
    /// </summary>
    private void Start()
    {
        UIManager.current.addPanel("GameOver", GameObject.Find("GameOverPanel"));
        spawnBall(new Vector3(Player.current.transform.position.x, Player.current.transform.position.y + 2.0f, 0.0f), new Vector3(Random.Range(-0.5f, 0.5f), 0.0f, 0.0f));
    }

    public void spawnBall(Vector3 position, Vector3 aim)
    {
        GameObject newBall = Instantiate(ball, position, Quaternion.identity);
        Rigidbody2D rigBall = newBall.GetComponent<Rigidbody2D>();
        // Only the direction is kept from position and aim; the launch speed comes from ballSpeed
        // at spawn time.
        Vector3 direction = (aim - position).normalized;

        rigBall.velocity = direction * ballSpeed;
        balls[newBall] = newBall;
    }

    private void FixedUpdate()
    {
        if(timeSinceChange <= 0)
        {
            goalBallSpeed = baseBallSpeed;
        }
        // With the defaults the base grows 0.5 per second and reaches the cap of 10 after 10
        // seconds.
        baseBallSpeed += speedIncreasePerSecond * Time.deltaTime;
        baseBallSpeed = Mathf.Min(baseBallSpeed, maxBaseBallSpeed);
        // Each step moves a deltaTime fraction of the gap, e.g. 2% with a 0.02 step, so speed
        // changes ease in rather than jump.
        ballSpeed = Mathf.Lerp(ballSpeed, goalBallSpeed, Time.deltaTime);
        timeSinceChange -= Time.deltaTime;
    }

    public void spawnBall(Vector3 aim)
    {
        Vector3 worldRight = Camera.main.ScreenToWorldPoint(new Vector3(Camera.main.pixelWidth, 0, 0));
        Vector3 worldLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        
        float xPosition = Random.Range(worldRight.x, worldLeft.x);
        Vector3 pos = new Vector3(xPosition, -1.0f, 0.0f);

        spawnBall(pos, aim);
    }

    public void spawnBall(Vector3 position, bool pos)
    {
        spawnBall(position, new Vector3(0.0f, 0.0f, 0.0f));
    }

    public void changeBallSpeed(float nspeed)
    {
        goalBallSpeed = nspeed;
        timeSinceChange = timeToChange;
    }

    public float getBallSpeed()
    {
        return ballSpeed;
    }

    public float getBaseBallSpeed()
    {
        return baseBallSpeed;
    }

    public void removeBall(GameObject go)
    {
        balls.Remove(go);
        Destroy(go);
        if (balls.Count <= 0 && !MapController.current.hasWon)
        {
            UIManager.current.showPanel("GameOver");
            Player.current.playedGame();
        }
    }
}
