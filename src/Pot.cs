/*
 * Handles objects landing in the bottom pot. A new ball uses up a move, and a last ball can end
 * the game. The object is then absorbed into a cup, absorbed into the pot, or bounced off and
 * exploded after a delay. Scores go through PopupScore, which reuses one popup.
 */
using UnityEngine;
using TMPro;

public class Pot : MonoBehaviour
{
  public int score;
  public int stackScore;
  public SpriteRenderer cupFront;

  Animation anim;
  GameObject poptxt;
  Animation poptxtAnim;
  TextMeshProUGUI poptxtUGUI;
  Vector3 originPos = Vector3.zero;

  private void Start()
  {
    anim = GetComponent<Animation>();
  }

  private void OnCollisionEnter2D(Collision2D col)
  {

    var meshObject = col.gameObject.GetComponent<MeshObject>();

    Ball ball = meshObject as Ball;

    // Balls with pot collisions switched off pass through without effect.
    if (ball != null && ball.potCollide == false) return;

    // An object that already exploded, or bounced and waits to explode, is ignored, so a second
    // contact cannot score twice.
    if (meshObject != null && (meshObject.isExploded == true || meshObject.IsInvoking(Strings.Explode))) return;

    if (ball != null && ball.newBall)
    {
      // A move is consumed only while moves remain, so the count never drops below zero.
      if (GamePlay.Instance.LimitAmount > 0)
      {
        GamePlay.Instance.LimitAmount--;
        GamePlay.Instance.ComboCount = 0;
        GamePlay.Instance.EndOfMove();
      }
    }

    if (ball != null && ball.lastBall)
    {
      // A locked indicator keeps the game running after the last ball lands.
      if (Indicator.Instance.lockIndicator == false)
      {
        GamePlay.Instance.GameStatus = GameStatus.GameOver;
      }
    }

    if (meshObject != null)
    {
      if (LevelData.pot == PotType.Cups)
      {
        DestroyInCup(col);
      }
      else
      {
        if (ball != null && ball.newBall)
        {
          // GameOver is included, so a last ball that was just set to GameOver above is still
          // absorbed rather than bounced.
          if (GamePlay.Instance.GameStatus == GameStatus.Playing
          || GamePlay.Instance.GameStatus == GameStatus.WaitForTarget
          || GamePlay.Instance.GameStatus == GameStatus.GameOver)
          {
            DestroyInPot(col);
            return;
          }
        }

        BounceFromPot(meshObject);
      }
    }
  }

  void BounceFromPot(MeshObject meshObject)
  {
    PopupScore(score, transform.position + Vector3.up);
    // The pending Explode keeps the object IsInvoking, which makes later contacts return early in
    // OnCollisionEnter2D.
    meshObject.Invoke(Strings.Explode, UnityEngine.Random.Range(0.25f, 0.45f));
    SoundBase.PlayOneShotTimeLock(SoundBase.Instance.mushroomHit);
    anim.Play(Strings.mushroom_hit);

    // The rest position is captured on first use, so each dip returns to the same spot even when
    // the pot is hit mid-tween; a pot resting exactly at the origin is recaptured each time.
    if (originPos.Equals(Vector3.zero))
    {
      originPos = transform.position;
    }

    Vector3[] path = new Vector3[2] { originPos + Vector3.down * 0.2f, originPos };
    iTween.MoveTo(gameObject, iTween.Hash(
        Strings.path, path,
        Strings.time, 0.35f,
        Strings.easetype, iTween.EaseType.easeOutSine));
  }

  void DestroyInPot(Collision2D col)
  {
    var ball = col.gameObject.GetComponent<Ball>();
    // Absorbed balls award no popup score; their velocity is zeroed and the body reference dropped
    // before Explode.
    ball.rigibody.velocity = Vector2.zero;
    ball.rigibody = null;
    ball.Explode();
    SoundBase.PlayOneShotTimeLock(SoundBase.Instance.mushroomHit);
    anim.Play(Strings.mushroom_hit);

    if (originPos.Equals(Vector3.zero))
    {
      originPos = transform.position;
    }

    Vector3[] path = new Vector3[2] { originPos + Vector3.down * 0.2f, originPos };
    iTween.MoveTo(gameObject, iTween.Hash(
        Strings.path, path,
        Strings.time, 0.35f,
        Strings.easetype, iTween.EaseType.easeOutSine));
  }

  public void ChangeCupLayerOrder()
  {
    if (cupFront != null)
    {
      cupFront.sortingOrder = 150;
    }
  }

  void DestroyInCup(Collision2D col)
  {
    SoundBase.PlayOneShotTimeLock(SoundBase.Instance.bubbleToCup);
    PopupScore(score, transform.position + Vector3.up);
    if (anim != null)
    {
      anim.Play(Strings.pot_cup_destroyIn);
    }
    Destroy(col.gameObject);
  }

  public void PopupScore(int value, Vector3 pos)
  {

    if (value == 0) { return; }

    if (poptxt == null)
    {
      poptxt = Instantiate(
          GamePlay.Instance.popupScore,
          pos,
          Quaternion.identity);
      poptxtAnim = poptxt.GetComponent<Animation>();
      poptxtUGUI = poptxt.transform.GetComponentInChildren<TextMeshProUGUI>();
    }

    GamePlay.Instance.Score += value;

    // Scores arriving while the popup still animates add up: 10 then 10 shows 20, while a score
    // after it finishes shows 10 again.
    if (poptxtAnim.isPlaying)
    {
      stackScore += value;
    }
    else
    {
      stackScore = value;
    }

    poptxtUGUI.text = stackScore.ToString();
    poptxt.transform.SetParent(Creator.Instance.Other.transform);
    poptxt.transform.localScale = Vector3.one;
    poptxt.transform.position = pos;
    poptxtAnim.Stop();
    poptxtAnim.Play();
  }
}
