/*
 * Lets the player tap a waiting ball box to swap its ball with the one loaded in the catapult.
 * PointerDown arms a swap, and PointerExit or a fast drag disarms it. ChangeBallForBox starts the
 * ChangeBall coroutine only while the game is playing and neither this component nor the catapult
 * has input locked. The swap rewrites the slot fields on the Catapult singleton, so both classes
 * must agree on which ball sits in which box.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using DG.Tweening;

public class BallChanger : MonoBehaviour {

    public static bool shouldChange = false;
	/// <summary>
	/// Static, so every BallChanger shares one lock; LockInput sets it and a delayed invoke clears
	/// it 0.4 seconds later.
	/// </summary>
	public static bool inputLocked;
	
	private void UnlockInput() {
        inputLocked = false;
    }
    private void LockInput() {
        inputLocked = true;
		Invoke(Strings.UnlockInput, 0.4f);
    }
	
	private void Start(){	
		UnlockInput();
		EventTrigger trigger = GetComponent<EventTrigger>();
		
		EventTrigger.Entry dragEntry = new EventTrigger.Entry();
   		dragEntry.eventID = EventTriggerType.Drag;
		// The drag listener is added at runtime, so the object needs an EventTrigger component for
		// this to work.
		dragEntry.callback.AddListener((data) => { OnDrag((PointerEventData)data); });
		
		trigger.triggers.Add(dragEntry);
	}
	
	public void PointerDown() {
		shouldChange = true;
	}
	
	public void PointerExit() {
		shouldChange = false;
	}
	
	public void OnDrag(PointerEventData data) {
		if (shouldChange) {
			// Delta is the pointer movement since the last drag event; a jump of more than 20
			// cancels the pending swap, so only a tap or a slow drag counts.
			if(data.delta.magnitude > 20f)
				shouldChange = false;
		}
	}
	
	public void ChangeBallForBox(GameObject box) {
		if(shouldChange && GamePlay.Instance.GameStatus == GameStatus.Playing && !inputLocked && !Catapult.Instance.inputLocked) {
			// The lock is taken before the LimitAmount check, so a refused swap still blocks input
			// for 0.4 seconds.
			LockInput();
			if(GamePlay.Instance.LimitAmount > 1) {
				StartCoroutine(ChangeBall(box));
			}
		}
		shouldChange = false;
	}
	
	public IEnumerator ChangeBall(GameObject box) {
		Ball BallCatapult = Catapult.Instance.Ball;
		Ball BallOther = null;
		GameObject boxOther = null;
		// Only boxSecond is tested; any other box is handled as the booster box.
		if(box == Catapult.Instance.boxSecond) {
			BallOther = Catapult.Instance.BallSecond;
			boxOther = Catapult.Instance.boxSecond;
		}
		else {
			 BallOther = Catapult.Instance.BallBooster;
			 boxOther = Catapult.Instance.boxBooster;
		}
		if(BallCatapult == null || BallOther == null) {
			yield break;
		}
		BallCatapult.GetComponent<Animation>().Play(Strings.explode);
		SoundBase.PlayOneShot(SoundBase.Instance.catapultSwitch);
		
		if(BallOther is Booster) {
			BallOther.transform.parent = Catapult.Instance.catapultPlatform.transform;
		}
		else {
			BallOther.transform.parent = Catapult.Instance.boxCatapult.transform;
		}
		BallOther.transform.localScale = Vector3.one;
		// Local scale is reset first so that 1.5 divided by the world scale gives a ball 1.5 units
		// across in world space.
		float scaleX = 1.5f / (BallOther.transform.lossyScale.x);
		float scaleY = 1.5f / (BallOther.transform.lossyScale.y);
		BallOther.transform.localScale = new Vector3(scaleX, scaleY, 1);
		
		Catapult.Instance.BounceBallToBox(BallOther, Catapult.Instance.boxCatapult.gameObject);
		Catapult.Instance.Ball = BallOther;
		
		BallCatapult.transform.parent = boxOther.transform;
		BallCatapult.transform.localScale = Vector3.one;
		scaleX = 1.5f / (BallCatapult.transform.lossyScale.x);
		scaleY = 1.5f / (BallCatapult.transform.lossyScale.y);
		BallCatapult.transform.localScale = new Vector3(scaleX, scaleY, 1);
		
		if(box == Catapult.Instance.boxSecond) {
			Catapult.Instance.BallSecond = BallCatapult;
		}
		else {
			Catapult.Instance.BallBooster = BallCatapult;
		}
		
		Catapult.Instance.LockInput(0.5f);
		
		// After 0.25 seconds the box animation restarts, and the old catapult ball snaps into the
		// box and plays its appear animation.
		yield return new WaitForSeconds(0.25f);
		if(box == Catapult.Instance.boxSecond) {
			Catapult.Instance.boxSecondAnim.AnimationName = null;
    		Catapult.Instance.boxSecondAnim.AnimationName = Strings.animation;
		}
		else {
			Catapult.Instance.boxBoosterAnim.AnimationName = null;
    		Catapult.Instance.boxBoosterAnim.AnimationName = Strings.animation;
		}
		
		
		BallCatapult.transform.position = boxOther.transform.position; 
		BallCatapult.GetComponent<Animation>().Play(Strings.ball_appier);
	}		
}
