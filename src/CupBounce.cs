/*
 * When a ball hits this object while its potCollide and newBall flags are both set, the shot ends
 * and the ball becomes a damped, bouncing physics body. BounceFromCup stops the ball's particles
 * and destroys them after half a second. It clears newBall, takes one from LimitAmount, resets the
 * combo and calls EndOfMove, then turns the ball into an ordinary falling body.
 */
using UnityEngine;

public class CupBounce : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D col)
    {
        Ball ball = col.gameObject.GetComponent<Ball>();
        if (ball == null)
        {
            return;
        }

        if (!ball.potCollide)
        {
            return;
        }
        // newBall is cleared in BounceFromCup, so each ball triggers the cup at most once.
        if (!ball.newBall)
        {
            return;
        }

        BounceFromCup(ball);
    }

    private void BounceFromCup(Ball ball)
    {
        if (ball.particles != null)
        {
            ball.particles.Stop();
            Destroy(ball.particles, 0.5f);
        }

        ball.newBall = false;
        GamePlay.Instance.LimitAmount--;
        GamePlay.Instance.ComboCount = 0;
        GamePlay.Instance.EndOfMove();

        Vector2 newVelocity = ball.rigibody.velocity;
        // Example: a velocity of (5, 10) becomes (2, 2), so the ball drops out of the cup slowly.
        newVelocity.y = newVelocity.y / 5;
        newVelocity.x = newVelocity.x / 2.5f;
        ball.rigibody.velocity = newVelocity;
        ball.rigibody.isKinematic = false;
        ball.rigibody.gravityScale = 1f;
        ball.rigibody.interpolation = RigidbodyInterpolation2D.Interpolate;
        ball.circleCollider.enabled = true;
        PhysicsMaterial2D mat = new PhysicsMaterial2D();
        mat.bounciness = 0.7f;
        mat.friction = 0.2f;
        ball.circleCollider.sharedMaterial = mat;
        ball.circleCollider.isTrigger = false;
    }
}
