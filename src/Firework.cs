/*
 * Drives a rocket that spawns pooled tail pieces every 0.075 seconds while flying. LateUpdate
 * turns it to face along the change from the position recorded in Update. Complete hits the balls,
 * cards and blocks around dropPosition through DestroyAround and spawns an explosion. It then
 * decrements the shared Ball_Firework.fireworks count; when the last rocket finishes, GamePlay
 * checks for game end and the looping rocket sound stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EZ_Pooling;

public class Firework : MonoBehaviour {

	public GameObject mesh;
	public Vector3 dropPosition;
	public GameObject explosionPrefab;
	public GameObject tailPrefab;
	private Quaternion _lookRotation;
	private Vector3 _direction;
	public bool isCompleted = false;
	public int layerMaskBAB;
	private int radius = 1;
	private Vector3 lastPosition = Vector3.zero;
	private AudioSource audioSource;
	public Collider2D[] hits;


	void Start() {
		// Bit mask of the Ball, Card and Block layers, used by the overlap query in DestroyAround.
		layerMaskBAB = 1 << LayerMask.NameToLayer(Strings.Ball) |
			1 << LayerMask.NameToLayer(Strings.Card) |
			1 << LayerMask.NameToLayer(Strings.Block);
		
		// Fixed buffer, so one blast reports at most nine colliders and any beyond that are
		// ignored.
		hits = new Collider2D[9];
		SoundBase.PlayLoop(SoundBase.Instance.rocketSweetener, 0.03f);
		StartCoroutine( Tail());
	}
	

	private void Update() {
		lastPosition = this.transform.position;
	}

	IEnumerator Tail()
	{
		while(true)
		{
			yield return new WaitForSeconds(0.075f);
			GameObject explosion = EZ_PoolManager.Spawn(tailPrefab.transform, gameObject.transform.position, Quaternion.identity)
				.gameObject;
			explosion.transform.parent = Creator.Instance.Other.transform;
			// The flag is checked after the spawn, so one more tail piece appears after Complete
			// before the loop ends.
			if (isCompleted)
			{
				yield break;
			}
		}
	}

	void LateUpdate() {
		if (lastPosition != this.transform.position) {
			_direction = (lastPosition - this.transform.position).normalized;
			_lookRotation = Quaternion.LookRotation(_direction);
			this.transform.rotation = _lookRotation;
		}
	}

	public void Complete() {
		isCompleted = true;
		DestroyAround();
		GameObject explosion = Instantiate(explosionPrefab, gameObject.transform.position, Quaternion.identity);
		explosion.transform.parent = Creator.Instance.Balls.transform;
		// Static counter shared by all fireworks; only the one that brings it to zero or below
		// triggers the end-game check and stops the loop sound.
		Ball_Firework.fireworks--;
		if(Ball_Firework.fireworks <= 0)
		{
			GamePlay.Instance.CheckEndGameFromFirework();
			SoundBase.StopLoop(SoundBase.Instance.rocketSweetener);
		}
		SoundBase.PlayOneShot(SoundBase.Instance.ballFirework, 4f);
		Destroy(transform.GetChild(0).gameObject);
		Destroy(gameObject, 2);
	}

	public void DestroyAround() {
		HashSet<MeshObject> meshObjects = new HashSet<MeshObject>();
		// Searches around dropPosition rather than the current transform position, with radius 0.9
		// because radius is 1.
		Physics2D.OverlapCircleNonAlloc(dropPosition, 0.9f*radius, hits, layerMaskBAB);
		foreach (Collider2D col in hits) {
			if (col == null)
				continue;
			if (col.gameObject == null)
				continue;
			MeshObject m = col.gameObject.GetComponent<MeshObject>();
			// In Rounded mode, target objects are skipped so the blast never touches them.
			if (LevelData.mode == ModeGame.Rounded && m.isTarget)
			{
				continue;
			}

			// The set drops duplicates when several colliders belong to one object, and it leaves
			// out boosters and objects without a mesh.
			if (!meshObjects.Contains(m) && m.mesh != null && !(m is Booster)) {
				meshObjects.Add(m);
			}
		}


		if (meshObjects.Count >= 0) {
			var hitCount = DestroyBallsInArray(meshObjects);
			// Only more than six colour balls shows the huge-hit popup, so seven qualify and six
			// do not.
			if (hitCount > 6)
			{
				GamePlay.Instance.StartCoroutine(GamePlay.Instance.PopupHugeHit(transform.position));
			}
		}
	}

	/// <summary>
	/// Applies one hit per object. Chained objects only lose their chain, blocks take DoubleHit,
	/// cards are untouched and the rest explode at once. Returns how many of the exploded ones are
	/// colour balls.
	/// </summary>
	public int DestroyBallsInArray(HashSet<MeshObject> b)
	{
		int hitCount = 0;
		foreach (var m in b)
		{
			if(m.mesh == null)
			{
				continue;
			}
			if (m.hasChain)
			{
				m.RemoveChain();
				continue;
			}
			if (m is Block)
			{
				(m as Block).DoubleHit();
				continue;
			}
			if (m is Card)
			{
				continue;
			}
			m.SetActionDelay(0f);
			if (m.isColorBall)
			{
				hitCount++;
				m.showScore = true;
				// Each colour ball scores 10 plus five times Indicator.Instance.level, so a level
				// of 3 gives 25.
				m.score = 10 + Indicator.Instance.level * 5;
			}
			m.ExplodeDelayed(true);
		}
		return hitCount;
	}
}
