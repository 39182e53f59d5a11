/*
 * Moves the pad sideways from device tilt, measured against the tilt read at Start, and eases its
 * width toward a goal that returns to the starting width after timeToKeepLenght seconds.
 * playedGame records each finished game in PlayerPrefs once per instance.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public static Player current;
    public Rigidbody2D rigid2d;
    public float speed = 400.0f;
    private float timeSinceChangedPad = 0.0f;

    private float startAcceleration;
    private float veloctiy;

    private bool firstCall = true;
    public float timeToKeepLenght = 10.0f;

    private float baseLenght = 1;
    private float goalLenght = 1;

    private void Awake()
    {
        current = this;
        rigid2d = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
        goalLenght = transform.localScale.x;
        baseLenght = transform.localScale.x;
        startAcceleration = Input.acceleration.x;
    }


    void Update()
    {
        veloctiy = (Input.acceleration.x - startAcceleration)*speed;
    }

    private void FixedUpdate()
    {
        rigid2d.velocity = new Vector2( veloctiy, 0);
        transform.rotation = Quaternion.identity;
        
        
       
       
        if (timeSinceChangedPad <= 0.0f) {
            if (transform.localScale.x != baseLenght)
            {
                goalLenght = baseLenght;
            }

        }
        // Each step closes 4·deltaTime of the width gap, about 8% at a 0.02 step.
        transform.localScale = new Vector3(Mathf.Lerp(transform.localScale.x, goalLenght, 4*(Time.deltaTime)), transform.localScale.y,1);

        timeSinceChangedPad -= Time.deltaTime;
    }

    /// <summary>
    /// The argument is an absolute x scale, not a multiplier, and each call restarts the timer.
    /// </summary>
    public void changePadLenght(float lenght)
    {
        timeSinceChangedPad = timeToKeepLenght;
        goalLenght = lenght;
    }

    public void playedGame(bool won=false)
    {
        // Both the win and loss paths call this, and only the first call is counted.
        if (!firstCall)
        {
            return;
        }
        firstCall = false;
        PlayerPrefs.SetInt("GamesPlayed", 1 + PlayerPrefs.GetInt("GamesPlayed", 0));
        if (won)
        {
            PlayerPrefs.SetInt("GamesWon", 1 + PlayerPrefs.GetInt("GamesWon", 0));
        }
    }

    
}
