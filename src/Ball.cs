using UnityEngine;

public class Ball : MonoBehaviour
{
    private void FixedUpdate()
    {
        // Keeps the ball's own direction at the shared speed, so speed effects reach every live ball.
        Rigidbody2D rigBall = GetComponent<Rigidbody2D>();
        rigBall.velocity = rigBall.velocity.normalized * BallController.current.getBallSpeed();

        if (transform.position.y < Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0)).y)
        {
            BallController.current.removeBall(gameObject);
        }
    }
}
