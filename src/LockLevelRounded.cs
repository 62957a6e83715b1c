using System.Collections;
using UnityEngine;

/// <summary>
/// Rotates the rounded level around the static anchor piece when a ball strikes it.
/// </summary>
public class LockLevelRounded : MonoBehaviour
{
	public static MeshObject anchor;
	public static LockLevelRounded Instance;
	private Vector3 dir;
	private Vector3 ballPos;
	private float angle;
	private bool addForce;
	private Vector2 anchorPosition = Vector2.zero;

	private void Start()
	{
		Instance = this;
		// The anchor position is cached once, so the pivot stays fixed while the level turns.
		if(anchor != null)
		{
			anchorPosition = anchor.transform.position;
		}
	}

	public void Rotate(Ball ball)
	{
		float rotate = 0;
		Vector2 startVector = ball.rigibody.velocity;
		Vector2 ballPosition = ball.rigibody.position;

		Vector2 diff = anchorPosition - ballPosition;

		// The sign comes from the z of the cross product, so the level turns according to which
		// side of the anchor the ball passes.
		rotate = SignedAngle(diff, startVector) * -1;

		StartCoroutine(RotateObject(rotate, 1.5f));

		SoundBase.PlayOneShot(SoundBase.Instance.rotationSqueak, 0.25f);
	}

	public float SignedAngle(Vector2 a, Vector2 b)
	{
		float angle = Vector2.Angle(a, b);
		return angle * Mathf.Sign(Vector3.Cross(a, b).z);
	}
	public IEnumerator RotateObject(float rotateAmount, float rotateTime)
	{
		if(anchor == null)
		{
			yield break;
		}

		WaitForEndOfFrame waitYield = new WaitForEndOfFrame();

		// variable for measuring time
		float step = 0;

		// rotateRotation - in seconds
		float rate = 1 / rotateTime;
		float smoothStep = 0;
		float lastStep = 0;

		while(step < 1)
		{
			if(anchor == null)
			{
				break;
			}
			// Frame-rate independent; rotateTime sets the total time to 1.
			step += Time.deltaTime * rate;

			// 3d Trigonometry! to allow smooth in/out 
			smoothStep = Mathf.Lerp(0, 1, Mathf.Sin(Mathf.Clamp(step, 0f, 1f) * Mathf.PI * 0.5f));
			// Only the increment since the last frame is applied, so the sine ease adds up to
			// exactly rotateAmount once step reaches 1; step is clamped there for the last frame.
			transform.RotateAround(anchorPosition, Vector3.forward, rotateAmount * (smoothStep - lastStep));
			lastStep = smoothStep;
			yield return waitYield;
		}
	}

	/// <summary>
	/// True when no non-block piece is attached beside the anchor; false when there is no anchor.
	/// </summary>
	public bool CheckCenterBallTarget()
	{
		if(anchor == null)
		{
			return false;
		}

		MeshPoint point = anchor.mesh;
		foreach(var mesh in point.nearbyMeshes)
		{
			if(mesh.meshObject != null
				&& mesh.meshObject.mesh != null
				&& !(mesh.meshObject is Block))
			{
				return false;
			}
		}

		return true;
	}
}
