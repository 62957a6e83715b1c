/*
 * Scrolls the grid container Creator.Instance.Meshes vertically so that the object with the
 * largest row-major grid index lines up with this object's height, never going below meshMaxPosY.
 * AddMeshObject and RemoveMeshObject keep lastMeshObject pointing at that object, and both
 * schedule MoveMesh through Invoke 0.2 seconds later. CheckForMoving then tweens the container.
 * The static Instance is set in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Mover : MonoBehaviour
{
	public static Mover Instance;
	public MeshObject lastMeshObject;
	public Transform boosterBorder;
	/// <summary>
	/// Static flag set while RemoveMeshObjectCoroutine waits for end of frame, so several removals
	/// in one frame start only one rescan.
	/// </summary>
	public static bool checkingWait;

	private static string s_moveMesh = "MoveMesh";
	public float meshMaxPosY = 5f;
	
	void Start()
	{
		Instance = this;
	}

	public void AddMeshObject(MeshObject meshObject)
	{
		if (lastMeshObject == null)
		{
			lastMeshObject = meshObject;
		}

		// A stale reference whose mesh was cleared is replaced before indices are compared.
		if(lastMeshObject.mesh == null)
		{
			lastMeshObject = meshObject;
		}
		
		// Row-major index: row 3, column 4 with 11 columns gives 37. A larger index than the
		// current last one replaces it and schedules a move.
		var thisIndex = (meshObject.mesh.row * Creator.Instance.columns) + meshObject.mesh.column;
		var lastIndex = (lastMeshObject.mesh.row * Creator.Instance.columns) + lastMeshObject.mesh.column;

		if(thisIndex > lastIndex)
		{
			lastMeshObject = meshObject;
			Invoke(s_moveMesh, .2f);
		}
	}

	public void RemoveMeshObject()
	{
		if (!checkingWait)
		{
			if (lastMeshObject.mesh == null)
			{
				StartCoroutine(RemoveMeshObjectCoroutine());
			}
		}
	}

	public IEnumerator RemoveMeshObjectCoroutine()
	{
		checkingWait = true;
		yield return new WaitForEndOfFrame();
		checkingWait = false;
		var maxIndex = 0;
		// Rescans every MeshObject under Balls that still has a mesh and keeps the one with the
		// largest index.
		foreach (MeshObject meshObject in Creator.Instance.Balls.GetComponentsInChildren<MeshObject>())
		{
			if (meshObject.mesh == null)
				continue;
			var thisIndex = (meshObject.mesh.row * Creator.Instance.columns) + meshObject.mesh.column;
			if (thisIndex > maxIndex)
			{
				maxIndex = thisIndex;
				lastMeshObject = meshObject;
			}
		}
		Invoke(s_moveMesh, .2f);
	}

	public bool IsOnTop()
	{
		// Returns false when grid cell (0,0) sits more than 0.5 above meshMaxPosY.
		if(Creator.Instance.GetSquare(0, 0).transform.position.y > Instance.meshMaxPosY + 0.5f)
		{
			return false;
		}
		return true;
	}

    public void MoveMesh()//definicia pre invoke
    {
        CheckForMoving();
    }

	public void CheckForMoving(bool started = false)
	{
		if(LevelData.mode == ModeGame.Rounded || (GamePlay.Instance.GameStatus != GameStatus.Playing && !started))
		{
			return;
		}
		if (lastMeshObject.mesh == null)
		{
			return;
		}
		
		if (!started)
		{
			// A pending MoveMesh call will run this check again, so the earlier call is dropped.
			if (IsInvoking(s_moveMesh))
			{
				return;
			}
		}
		var lastObjectPositionY = lastMeshObject.mesh.transform.position.y;
		// Shifts the container by the gap between this object and the last mesh: container at 6,
		// mover at 2 and last mesh at 0 give 8.
		var finishPosition = Creator.Instance.Meshes.transform.position.y + (transform.position.y - lastObjectPositionY);
		
		// A target below meshMaxPosY is raised to it, and boosterBorder is then placed at local y
		// 8.2 instead of 8.4.
		if (finishPosition < meshMaxPosY)
		{
			finishPosition = meshMaxPosY;//zakladna
			var newPos = boosterBorder.localPosition;
			newPos.y = 8.2f;
			boosterBorder.localPosition = newPos;
		}
		else
		{
			var newPos = boosterBorder.localPosition;
			newPos.y = 8.4f;
			boosterBorder.localPosition = newPos;
		}

		var speed = 3f;
		// Moves at 3 units per second, capped at 5 seconds, so a 6-unit move takes 2 seconds.
		var duration = Mathf.Abs(Creator.Instance.Meshes.transform.position.y - finishPosition) / speed;
		
		if (duration > 5f)
			duration = 5f;

		Creator.Instance.Meshes.transform.DOLocalMoveY(finishPosition, duration, false).SetEase(Ease.InOutSine).OnComplete(DoneMoving);
	}

	public void DoneMoving()
	{
		// Finishing a move while the status is Nothing advances it to PreTutorial; other statuses
		// are left as they are.
		if (GamePlay.Instance.GameStatus == GameStatus.Nothing)
		{
			GamePlay.Instance.GameStatus = GameStatus.PreTutorial;
		}
	}
	
}
