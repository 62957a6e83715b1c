/*
 * Removes balls and blocks that touch this border, whether they arrive by collision or trigger, on
 * enter or while staying.
 */
using UnityEngine;

public class RoundLevelBorder : MonoBehaviour
{
	void Start()
	{
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		OnTriggerEnter2D(coll.collider);
	}

	private void OnCollisionStay2D(Collision2D coll)
	{
		OnTriggerEnter2D(coll.collider);
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		CheckDestroy(other);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		CheckDestroy(other);
	}

	void CheckDestroy(Collider2D other)
	{
		Ball ball = other.gameObject.GetComponent<Ball>();
		Block block = other.gameObject.GetComponent<Block>();
		// A ball is removed only when it is not new, is attached to a mesh point, has potCollide
		// set and the game is not won; a block is removed unless it is on the FallingBall layer.
		if(ball != null
			&& !ball.newBall
			&& ball.mesh != null
			&& ball.potCollide
			&& GamePlay.Instance.GameStatus != GameStatus.Win)
		{
			ball.RemoveFromMeshPoint();
			ball.Explode();
		}
		else if(block != null
				&& block.mesh != null
				&& block.gameObject.layer != LayerMask.NameToLayer(Strings.FallingBall))
		{
			block.RemoveFromMeshPoint();
			block.Explode();
		}
	}
}
