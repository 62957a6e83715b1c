/*
 * Runs the slingshot and its three ball slots: the loaded ball in boxCatapult, the next one in
 * boxSecond, and an optional one in boxBooster that is shown only when the static booster flag is
 * set. Balls advance from booster to second to catapult through the Push methods. CreateBallForBox
 * refills empty slots, taking colors from the front of GamePlay's catapultColorsQueue, and
 * re-invokes itself every 0.1 seconds until the slots it needs are filled. While dragging, the box
 * is a static body that UpdateCatapult positions by hand; otherwise the spring joint moves it.
 * LaunchBallFromCatapult fires the loaded ball, spends counts and boosters, and schedules the
 * refill.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Catapult : MonoBehaviour {
	/// <summary>
	/// Assigned in Start, so it is null until this component's Start has run.
	/// </summary>
	public static Catapult Instance = null;
	/// <summary>
	/// Static flag read in Start to show or hide the booster box, and by CreateBallForBox to decide
	/// whether that slot is filled.
	/// </summary>
	public static bool booster = false;
	
	public Sprite catapultSprite;
	public Sprite catapultPlatformSprite;
	
	public SpriteRenderer catapultRenderer;
	public SpriteRenderer catapultPlatformRenderer;
	
	private Ball _Ball;
	/// <summary>
	/// Every assignment, null included, runs BallCatapultChanged so the particle effect follows the
	/// loaded ball.
	/// </summary>
	public Ball Ball {
		get { return _Ball; }
		set { _Ball = value; BallCatapultChanged();	}
	}
	public Ball BallSecond;
	public Ball BallBooster;
	public GameObject Moves;
	
	public GameObject boxCatapult;
	public GameObject boxSecond;
	public GameObject boxBooster;	

	public Spine.Unity.SkeletonAnimation boxSecondAnim;
	public Spine.Unity.SkeletonAnimation boxBoosterAnim;

	
	public float maxStretch = 3.0f;	
	public GameObject anchor;
	public GameObject catapultPlatform;
	public ParticleSystem catapultParticles;
	public GameObject catapultWinAction;
	
	
	private SpringJoint2D spring;
	private Rigidbody2D rigi;
	private float startTime;
	
	private Vector3 anchorTransformPosition = Vector3.zero;
	
	public int launching;
	public int launchingCounter;
	
	public bool inputLocked;
	public static bool checkingWait;
	
	public void UnlockInput() {
        inputLocked = false;
    }
    /// <summary>
    /// Cancelling the pending unlock first means the latest timed lock decides when input reopens:
    /// a 0.6 s lock followed by a 0.5 s lock unlocks 0.5 s after the second call.
    /// </summary>
    public void LockInput(float time) {
        inputLocked = true;
		CancelInvoke(Strings.UnlockInput);
		Invoke(Strings.UnlockInput, time);
    }
	/// <summary>
	/// No timer here: any pending unlock is cancelled, so input stays locked until UnlockInput or a
	/// timed LockInput is called.
	/// </summary>
	public void LockInput() {
		CancelInvoke(Strings.UnlockInput);
        inputLocked = true;
	}
	
	void Start() {
		Instance = this;
		spring = boxCatapult.GetComponent<SpringJoint2D>();
		rigi = boxCatapult.GetComponent<Rigidbody2D>();
		SetActiveSpring(false);
		
		// Input starts locked and opens only when UnlockInput or a timed LockInput runs.
		inputLocked = true;
		
		boxBooster.SetActive(booster);
		boxSecondAnim.state.ClearTracks();
		boxBoosterAnim.state.ClearTracks();
		Moves.SetActive(false);
		// The anchor's local position is cached once; UpdateCatapult and CatapultPlatformAdjust
		// measure against this copy, not the live anchor.
		anchorTransformPosition = anchor.transform.localPosition;
	}
	
	public void ChangeCatapultSprites() {
		catapultRenderer.transform.DOPunchScale(new Vector3(0.05f,0.05f,0), 0.5f,10,1);
		catapultRenderer.DOFade(0.0f, 0.25f).Flip();
		catapultPlatformRenderer.DOFade(0.0f, 0.25f).Flip();
		// The sprites are swapped after 0.25 seconds, the length of the fades.
		Invoke("ChangeCatapultSpritesDelay", 0.25f);
	}
	
	public void ChangeCatapultSpritesDelay() {
		catapultRenderer.sprite = catapultSprite;
		catapultPlatformRenderer.sprite = catapultPlatformSprite;
	}
	
	public void LaunchBallFromCatapult() {
		// Each guard returns silently: not playing, a focused popup, an empty catapult, or locked
		// input.
		if(GamePlay.Instance.GameStatus != GameStatus.Playing)
			return;
		
		if(Popup.isFocused)
			return;
		
		if(Ball == null)
			return;
		
		if(inputLocked)
			return;
		
		LockInput(0.6f);
		
		
		
		launching = 1;
		launchingCounter++;
		
		Ball.LaunchFromCatapult();
		
		bool isBooster = Ball is Booster;
		
		// Only ordinary balls use up the catapult count; boosters leave it unchanged.
		if(!isBooster) {
			GamePlay.Instance.LimitAmountCatapult--;		
		}
		
		// Checked for boosters too, so a booster fired when the count is already 0 is also marked
		// as the last ball.
		if(GamePlay.Instance.LimitAmountCatapult == 0) {
			Ball.lastBall = true;
		}

		if(isBooster) {
			if((Ball is Booster_Fire && !(Ball is Booster_Rabbit))) {
				SoundBase.PlayOneShot(SoundBase.Instance.slingShotFireBooster, 0.7f);
			}
			else {
				SoundBase.PlayOneShot(SoundBase.Instance.boosterSlingShot);
			}
		}
		else {
			SoundBase.PlayOneShot(SoundBase.Instance.slingShot);
		}
		
		// The inventory is charged only when the booster has spendBooster set; Fire, Rainbow and
		// Magic are the types charged, and Fire is tested first.
		if(isBooster && (Ball as Booster).spendBooster) {
			if(Ball is Booster_Fire) {
				GamePlay.Instance.boostersUsage[BoosterType.FireBooster] = true;
				InitScript.user.SpendBoosters(BoosterType.FireBooster);
			}
			else if(Ball is Booster_Rainbow) {
				GamePlay.Instance.boostersUsage[BoosterType.RainbowBooster] = true;
				InitScript.user.SpendBoosters(BoosterType.RainbowBooster);
			}
			else if(Ball is Booster_Magic) {
				GamePlay.Instance.boostersUsage[BoosterType.MagicBooster] = true;
				InitScript.user.SpendBoosters(BoosterType.MagicBooster);
			}
			
		}
		
		// Clearing Ball turns the particle emission off through the property setter, and the
		// refill runs 0.1 seconds later.
		Ball = null;
		
		Invoke(Strings.CreateBallForBox, 0.1f);
	}
	
		
	public void UpdateCatapult(Vector3 pointOnCircle) {

		// Acts only after SetActiveSpring(true) has made the body static; a dynamic box is left to
		// the spring.
		if(rigi.bodyType == RigidbodyType2D.Static) {
			Vector3 pointOnCircleLocal = transform.InverseTransformPoint(pointOnCircle);

		
			Vector3 normalizedPoint = Vector3.zero;
			
			float radius = 0.35325745f;
			
			// For 0.2 seconds after SetActiveSpring(true) the radius eases from about 0.047 up to
			// 0.353; at 0.1 seconds the argument is 0.5 and SmoothStep gives about 0.200.
			if((Time.time - startTime) * 5.0f < 1.0f)
				radius = Mathf.SmoothStep(0.047100995f, 1.0f * 0.35325745f, (Time.time - startTime) * 5.0f);
			
			float factorVectorX = anchorTransformPosition.x - pointOnCircleLocal.x;
			float factorVectorY = anchorTransformPosition.y - pointOnCircleLocal.y;
			
			float factorVector = Mathf.Sqrt(factorVectorX * factorVectorX + factorVectorY * factorVectorY);
			
			// The target lies on a circle of that radius around the anchor, on the side facing
			// away from the pointer, because the direction is anchor minus pointer.
			normalizedPoint.x = factorVectorX / factorVector * radius + anchorTransformPosition.x;
			normalizedPoint.y = factorVectorY / factorVector * radius + anchorTransformPosition.y;


			// Frame-rate independent smoothing: at 60 frames per second t is about 0.49, so the
			// box covers roughly half the remaining distance each frame.
			float t = 1.0f - Mathf.Exp(-40.0f * Time.deltaTime);
			boxCatapult.transform.localPosition = Vector3.Slerp(boxCatapult.transform.localPosition, normalizedPoint, t);
			
			
			
		}
	}

	public void CatapultPlatformAdjust() {
		Vector2 ballpoint = boxCatapult.transform.localPosition;
		// Angle of the box-to-anchor direction plus 90 degrees, then minus 180: with the box
		// straight below the anchor the direction is 90, giving 90 + 90 - 180 = 0, so the platform
		// stays upright.
		float angle =  Mathf.Atan2((anchorTransformPosition - (Vector3)ballpoint).y, (anchorTransformPosition - (Vector3)ballpoint).x) + (Mathf.PI / 2.0f);
		angle *= Mathf.Rad2Deg;
		angle -= 180.0f;
		
		// LerpAngle takes the short way round; at 60 frames per second the factor is about 0.67
		// per frame.
		float angle1 = Mathf.LerpAngle(catapultPlatform.transform.eulerAngles.z, angle, Time.smoothDeltaTime * 40.0f);
		catapultPlatform.transform.eulerAngles = new Vector3(0,0,angle1);
	}
	
	public void SetActiveSpring(bool isActive) {
		if(isActive) {
			startTime = Time.time;
			// Static while dragging so UpdateCatapult can place the box directly; the start time
			// drives the radius ease-in.
			rigi.bodyType = RigidbodyType2D.Static;
			spring.enabled = false;
			SoundBase.PlayOneShot(SoundBase.Instance.slingTension, 0.25f);
		}
		else {
			// A dynamic body with the spring enabled hands the box back to the spring joint.
			rigi.bodyType = RigidbodyType2D.Dynamic;
			spring.enabled = true;
		}
	}
	
	public void CheckBallsColorForReplace() {
		// The static checkingWait flag folds repeated requests into one check while a wait is
		// pending.
		if(!checkingWait) {
			StartCoroutine(CheckForReplaceDelayed());
		}
	}
	
	
	public IEnumerator CheckForReplaceDelayed() {
		checkingWait = true;
		// The check runs after two end-of-frame waits, and requests made meanwhile add no second
		// check.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		checkingWait = false;
		ColorBallScript.CheckForReplace();
	}

	public IEnumerator PushBallsAfterWin() {
		
		catapultWinAction.SetActive(true);
		
		if(GamePlay.Instance.LimitAmount > 0) {
			SoundBase.PlayOneShot(SoundBase.Instance.ballsFlying);
		}
		var delay = new WaitForSeconds(0.05f);
		
		// Each remaining LimitAmount becomes a random ball, created in the catapult box and
		// launched at 0.05-second intervals.
		while(GamePlay.Instance.LimitAmount > 0) {
			GamePlay.Instance.LimitAmount--;
			CreateBall(boxCatapult, BallType.random);
			// CreateBall on boxCatapult assigns Ball, so Ball here is the ball just created.
			var ballScript = Ball.GetComponent<Ball>();
			ballScript.LaunchBallAfterWin();
			
			yield return delay;
			var pos = Ball.transform.localPosition;
			// After each wait the ball gets a z of -10 plus 0.001 per ball still left; with 3 left
			// after the decrement it is -9.997, so no two balls share a depth.
			pos.z = -10 + GamePlay.Instance.LimitAmount * 0.001f;
			Ball.transform.localPosition = pos;
		}
		catapultWinAction.GetComponent<ParticleSystem>().Stop();
	}

	
	
	public void CreateBallForBox() {
		
		if(GamePlay.Instance.GameStatus != GameStatus.Playing) {
			return;
		}
		
		var type = BallType.random;
		
		// A count of 3 or more satisfies this block and the next one, so both run in the same
		// call.
		if(GamePlay.Instance.LimitAmountCatapult >= 3) {
			if(BallSecond == null) {
				
				// Queue entries are strings parsed with int.Parse and cast to BallType; the front
				// entry is consumed, and with a null or empty queue the type stays random.
				if(GamePlay.Instance.catapultColorsQueue != null && GamePlay.Instance.catapultColorsQueue.Length > 0) {
					type = (BallType)(int.Parse(GamePlay.Instance.catapultColorsQueue[0]));					
					GamePlay.Instance.catapultColorsQueue = GamePlay.Instance.catapultColorsQueue.Skip(1).ToArray();					
				}
				
				CreateBall(boxSecond, type);
			}
			// A newly made second ball moves straight on into the catapult if it is empty, leaving
			// the second slot for the next retry.
			PushBallSecondToNextBox();
			
			if(booster) {
				if(BallBooster == null) {
					if(GamePlay.Instance.catapultColorsQueue != null && GamePlay.Instance.catapultColorsQueue.Length > 0) {
						type = (BallType)(int.Parse(GamePlay.Instance.catapultColorsQueue[0]));					
						GamePlay.Instance.catapultColorsQueue = GamePlay.Instance.catapultColorsQueue.Skip(1).ToArray();					
					}
					CreateBall(boxBooster, type);
				}
			}
			PushBallBoosterToNextBox();
			
			// Retries every 0.1 seconds until every slot in use holds a ball.
			if(Ball == null || BallSecond == null || (BallBooster == null && booster)) {
				Invoke(Strings.CreateBallForBox, 0.1f);
			}
		}
		if(GamePlay.Instance.LimitAmountCatapult >= 2) {
			if(BallSecond == null) {
				if(GamePlay.Instance.catapultColorsQueue != null && GamePlay.Instance.catapultColorsQueue.Length > 0) {
					type = (BallType)(int.Parse(GamePlay.Instance.catapultColorsQueue[0]));					
					GamePlay.Instance.catapultColorsQueue = GamePlay.Instance.catapultColorsQueue.Skip(1).ToArray();					
				}
				CreateBall(boxSecond, type);
			}
			PushBallSecondToNextBox();

			
			if(booster) {
				if(BallBooster == null) {
					if(GamePlay.Instance.catapultColorsQueue != null && GamePlay.Instance.catapultColorsQueue.Length > 0) {
						type = (BallType)(int.Parse(GamePlay.Instance.catapultColorsQueue[0]));					
						GamePlay.Instance.catapultColorsQueue = GamePlay.Instance.catapultColorsQueue.Skip(1).ToArray();					
					}
					CreateBall(boxBooster, type);
				}
			}
			PushBallBoosterToNextBox();
			
			// With a count of 2, only the catapult and second slots are waited for.
			if(Ball == null || BallSecond == null) {
				Invoke(Strings.CreateBallForBox, 0.1f);
			}
			
		}
		if(GamePlay.Instance.LimitAmountCatapult == 1) {
			
			if(BallSecond == null) {
				if(GamePlay.Instance.catapultColorsQueue != null && GamePlay.Instance.catapultColorsQueue.Length > 0) {
					type = (BallType)(int.Parse(GamePlay.Instance.catapultColorsQueue[0]));					
					GamePlay.Instance.catapultColorsQueue = GamePlay.Instance.catapultColorsQueue.Skip(1).ToArray();					
				}
				CreateBall(boxSecond, type);
			}
			PushBallSecondToNextBox();
			PushBallBoosterToNextBox();
			
			// With a count of 1, only the catapult slot is waited for.
			if(Ball == null) {
				Invoke(Strings.CreateBallForBox, 0.1f);
			}				
		}
		// At 0 no ball is created; only a waiting second ball is moved into the catapult.
		if(GamePlay.Instance.LimitAmountCatapult == 0) {
			PushBallSecondToNextBox();
		}		
	}

	public void CreateBall(GameObject box, BallType type = BallType.random) {
		// Spawned through Creator.Instance and drawn at sorting order 99 when it has a sprite
		// renderer.
		Ball ball = Creator.Instance.CreateBall(box.transform.position, type, true).GetComponent<Ball>();
		if(ball.spriteRenderer != null) ball.spriteRenderer.sortingOrder = 99;
		// The box decides the slot; any box other than booster or second, boxCatapult included,
		// sets Ball and so fires BallCatapultChanged.
		if(box == boxBooster) {
			// Assigning null before the name makes the name a change from the current value, so
			// the box animation is applied again.
			boxBoosterAnim.AnimationName = null;
			boxBoosterAnim.AnimationName = Strings.animation;
			BallBooster = ball;
		}
		else if(box == boxSecond){
			boxSecondAnim.AnimationName = null;
			boxSecondAnim.AnimationName = Strings.animation;
			BallSecond = ball;
		}
		else
			Ball = ball;
		ball.transform.SetParent(box.transform, true);
		
		ball.transform.localPosition = Vector3.zero;
		
		ball.transform.localScale = Vector3.one;
		// Local scale is reset before lossyScale is read, so 1.5 over it gives a world size of
		// 1.5: a box of world scale 0.5 yields a local scale of 3.
		float scaleX = 1.5f / (ball.transform.lossyScale.x);
		float scaleY = 1.5f / (ball.transform.lossyScale.y);
		ball.transform.localScale = new Vector3(scaleX, scaleY, 1.0f);
		ball.newBall = true;
		
	}
	
	public void PushBallBoosterToNextBox() {
		// The booster ball moves into the second slot only when that slot is empty; it is then
		// rescaled and animated there.
		if(BallBooster != null && BallSecond == null) {
			BallSecond = BallBooster;
			BallBooster = null;
			BallSecond.transform.parent = boxSecond.transform;
			BallSecond.transform.localScale = Vector3.one;
			float scaleX = 1.5f / (BallSecond.transform.lossyScale.x);
			float scaleY = 1.5f / (BallSecond.transform.lossyScale.y);
			BallSecond.transform.localScale = new Vector3(scaleX, scaleY, 1);
			BounceBallToBox(BallSecond, boxSecond);
		}
	}

	public void PushBallSecondToNextBox() {
		// The same step one slot further on: the second ball enters the catapult only when it is
		// empty, and setting Ball updates the particles.
		if(BallSecond != null && Ball == null) {
			Ball = BallSecond;
			BallSecond = null;
			Ball.transform.parent = boxCatapult.transform;
			Ball.transform.localScale = Vector3.one;
			float scaleX = 1.5f / (Ball.transform.lossyScale.x);
			float scaleY = 1.5f / (Ball.transform.lossyScale.y);
			Ball.transform.localScale = new Vector3(scaleX, scaleY, 1);
			BounceBallToBox(Ball, boxCatapult);
		}
	}
		
	/// <summary>
	/// Loads the given ball straight into the catapult and shifts the others back. The booster-slot
	/// ball explodes and is destroyed after a second, the second ball goes to the booster slot or
	/// explodes, and the loaded ball goes to the second slot. Colors of exploded balls return to
	/// the front of the queue, so CreateBallForBox issues them again.
	/// </summary>
	public void PushBoosterToCatapult(Ball _ball) {
		if(BallBooster != null) {
			if(BallBooster.colorBall != null) AddColorToCatapultColorsQueue(BallBooster.colorBall.mainColor);
			BallBooster.GetComponent<Animation>().Play(Strings.explode);
			Destroy(BallBooster.gameObject, 1.0f);
			BallBooster = null;
		}
		if(BallSecond != null) {
			if(booster) {			
				BallBooster = BallSecond;
				BallSecond = null;
				BallBooster.transform.SetParent(boxBooster.transform, true);
				// When the booster slot is on, the second ball moves back instead of being
				// destroyed. The second slot is then taken over below only if the launcher
				// holds a ball.
				BounceBallBackToBox(BallBooster, boxBooster);
			}
			else {
				if(BallSecond.colorBall != null) AddColorToCatapultColorsQueue(BallSecond.colorBall.mainColor);
				BallSecond.GetComponent<Animation>().Play(Strings.explode);
				Destroy(BallSecond.gameObject, 1.0f);
				BallSecond = null;
			}
		}
		// Ball is not cleared here; the assignment below replaces it.
		if(Ball != null) {
			BallSecond = Ball;
			BallSecond.transform.SetParent(boxSecond.transform, true);
			BounceBallBackToBox(BallSecond, boxSecond);
		}
		// The incoming ball's rigid body is put to sleep before it is parented to the catapult
		// box.
		_ball.rigibody.Sleep();
		Ball = _ball;
		
		Ball.transform.parent = boxCatapult.transform;
		Ball.transform.localPosition = new Vector3(0,0.02f,0);
		Ball.transform.localScale = Vector3.one;
		float scaleX = 1.5f / (Ball.transform.lossyScale.x);
		float scaleY = 1.5f / (Ball.transform.lossyScale.y);
		Ball.transform.localScale = new Vector3(scaleX, scaleY, 1);		
		
		Ball.GetComponent<Animation>().Play(Strings.ball_appier);
		
	}

	private void AddColorToCatapultColorsQueue(BallType color) {
		if(GamePlay.Instance.catapultColorsQueue == null) {
			// Colors are stored as the string of the enum's GetHashCode, which CreateBallForBox
			// reads back with int.Parse; inserting at index 0 makes the returned color the next
			// one used.
			GamePlay.Instance.catapultColorsQueue = new string[]{""+color.GetHashCode()};
		}
		else {
			List<string> arr = GamePlay.Instance.catapultColorsQueue.ToList();
			arr.Insert(0, ""+color.GetHashCode());		
			GamePlay.Instance.catapultColorsQueue = arr.ToArray();
		}
	}	
	
	
	/// <summary>
	/// Particles emit only for boosters, and each listed booster type sets its own start color. A
	/// booster of any other type keeps the previous color, and Rabbit is tested before Fire.
	/// </summary>
	private void BallCatapultChanged() {
		var emission = catapultParticles.emission;
		if(Ball is Booster) {
			emission.enabled = true;
			var main = catapultParticles.main;
			if((Ball is Booster_Magic) || (Ball is Booster_Rainbow)) {
				
				var gradient = new Gradient();
				
				gradient.SetKeys(
					new GradientColorKey[] { 
						new GradientColorKey(GameColors.colorBlue, 0.0f), 
						new GradientColorKey(GameColors.colorGreen, 0.2f), 
						new GradientColorKey(GameColors.colorRed, 0.4f), 
						new GradientColorKey(GameColors.colorViolet, 0.6f),
						new GradientColorKey(GameColors.colorYellow, 0.8f)
					}, 
					new GradientAlphaKey[]{
						new GradientAlphaKey(1.0f, 0.0f), 
						new GradientAlphaKey(1.0f, 1.0f)
					}
				);
				// Fixed mode makes the gradient step between the five colors instead of blending
				// them.
				gradient.mode = GradientMode.Fixed;
				main.startColor = gradient;
			}
			else if(Ball is Booster_Rabbit) {
				main.startColor = GameColors.colorBlue;
			}
			else if(Ball is Booster_Fire) {
				main.startColor = GameColors.colorYellow;
			} 
			else if(Ball is Booster_Bomb) {
				main.startColor = GameColors.colorRed;
			}
			else if(Ball is Booster_ColorChange) {
				main.startColor = GameColors.colorViolet;
			}
		}
		else {
			emission.enabled = false;
        }
	}
	
  	/// <summary>
  	/// With lerp 0.5 this returns the midpoint shifted 0.15 left and 0.2 up, a control point that
  	/// bends the path into an arc; z is forced to 0.
  	/// </summary>
  	private Vector3 GetCurve1(Vector3 pos1, Vector3 pos2, float lerp) {
    	float resultX = Mathf.Lerp(pos1.x, pos2.x, lerp) - 0.15f;
    	float resultY = Mathf.Lerp(pos1.y, pos2.y, lerp) + 0.2f;
    	return new Vector3(resultX, resultY, 0);
  	}
	
	private Vector3 GetCurve2(Vector3 pos1, Vector3 pos2, float lerp) {
    	float resultX = Mathf.Lerp(pos1.x, pos2.x, lerp) - 0.05f; 
    	float resultY = Mathf.Lerp(pos1.y, pos2.y, lerp) + 0.05f;
    	return new Vector3(resultX, resultY, 0);
  	}
	
	/// <summary>
	/// Tweens the ball along a path in its parent's local space to its rest point, which is 0.02
	/// higher for boosters. Into the catapult the path arcs through two bent points, and the box
	/// gets a downward punch with the impact sound 0.365 seconds in; other boxes get a short hop
	/// through (0.1, 0, 0).
	/// </summary>
	public void BounceBallToBox(Ball _ball, GameObject box) {
		Vector3 ballZeroPos = Vector3.zero;
		if(_ball is Booster) {
			ballZeroPos = new Vector3(0,0.02f,0);
		}
		Vector3 boxPos = box.transform.localPosition;
		boxPos = new Vector3(boxPos.x, boxPos.y, 0);
		Vector3[] path = null;
		if(box == boxCatapult.gameObject) {
			Vector3 tempPos1 = GetCurve1(_ball.transform.localPosition, boxPos, 0.5f);
			Vector3 tempPos2 = GetCurve2(tempPos1, boxPos, 0.5f);		
			path = new Vector3[] { _ball.transform.localPosition, tempPos1, tempPos2, ballZeroPos};
		}
		else {
			path = new Vector3[] { _ball.transform.localPosition, Vector3.right * 0.1f, ballZeroPos};
		}
		
	
		// DOKill stops any tween still running on the ball, so the new path starts from its
		// present position.
		_ball.transform.DOKill();
		_ball.transform.DOLocalPath(path, 0.5f, PathType.Linear).SetEase(Ease.OutQuad);
		if(box == boxCatapult.gameObject) {
			float waitTime = 0.365f;
			
			// Any earlier punch on the box is stopped before the new one starts.
			iTween.Stop(boxCatapult.gameObject);
			iTween.PunchPosition(boxCatapult.gameObject, iTween.Hash(Strings.y, -0.25f, Strings.time, 1f, Strings.delay, waitTime, Strings.easetype, iTween.EaseType.easeInOutSine));
			Invoke("CatapultImpactSound", waitTime);
		}
	}
	
	/// <summary>
	/// Mirrors BounceBallToBox without the punch or sound: into the second box the arc points are
	/// visited in reverse order, otherwise the hop passes (-0.1, 0, 0).
	/// </summary>
	public void BounceBallBackToBox(Ball _ball, GameObject box) {
		Vector3 ballZeroPos = Vector3.zero;
		Vector3[] path = null;
		if(box == boxSecond) {
			Vector3 tempPos1 = GetCurve1(ballZeroPos, _ball.transform.localPosition, 0.5f);
			Vector3 tempPos2 = GetCurve2(tempPos1, _ball.transform.localPosition, 0.5f);		
			path = new Vector3[] { _ball.transform.localPosition, tempPos2, tempPos1, ballZeroPos};
		}
		else {
			path = new Vector3[] { _ball.transform.localPosition, Vector3.left * 0.1f, ballZeroPos};
		}
		
	
		_ball.transform.DOKill();
		_ball.transform.DOLocalPath(path, 0.5f, PathType.Linear).SetEase(Ease.OutQuad);
	}
	
	
	public void CatapultImpactSound() {
		SoundBase.PlayOneShot(SoundBase.Instance.catapultImpact);
	}
	
	
}
