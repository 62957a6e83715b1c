/*
 * Lets the player pick a 0–5 star rating by pressing or dragging across a strip; each pointer
 * event sets starsVisible from its position and fades stars in up to that count.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RateStars : MonoBehaviour, IDragHandler, IEndDragHandler, IPointerDownHandler
{
  public Image star1;
  public Image star2;
  public Image star3;
  public Image star4;
  public Image star5;

  public int starsVisible;

  /// <summary>
  /// Strip width in local units, split into five 76-unit slots.
  /// </summary>
  float width = 380;

  void Start()
  {
    star1.DOFade(0, 0);
    star2.DOFade(0, 0);
    star3.DOFade(0, 0);
    star4.DOFade(0, 0);
    star5.DOFade(0, 0);
  }

  public void OnDrag(PointerEventData eventData)
  {
    // Shifting by half the width puts the strip's left edge at 0; x 100 gives floor(100/76) + 1 =
    // 2 stars, and points past either end clamp to 0 or 5.
    float localPosition = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(eventData.position)).x + width / 2f;

    float step = width / 5f;
    starsVisible = Mathf.Clamp(Mathf.FloorToInt(localPosition / step) + 1, 0, 5);
    ChangeStarsVisible();
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    float localPosition = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(eventData.position)).x + width / 2f;

    float step = width / 5f;
    starsVisible = Mathf.Clamp(Mathf.FloorToInt(localPosition / step) + 1, 0, 5);
    ChangeStarsVisible();
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    float localPosition = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(eventData.position)).x + width / 2f;

    float step = width / 5f;
    starsVisible = Mathf.Clamp(Mathf.FloorToInt(localPosition / step) + 1, 0, 5);
    ChangeStarsVisible();
  }

  void ChangeStarsVisible()
  {
    // Running fades are killed first so rapid changes do not leave older fades fighting the new
    // targets.
    star1.DOKill();
    star2.DOKill();
    star3.DOKill();
    star4.DOKill();
    star5.DOKill();

    star5.DOFade(starsVisible >= 5 ? 1 : 0, 0.25f);
    star4.DOFade(starsVisible >= 4 ? 1 : 0, 0.25f);
    star3.DOFade(starsVisible >= 3 ? 1 : 0, 0.25f);
    star2.DOFade(starsVisible >= 2 ? 1 : 0, 0.25f);
    star1.DOFade(starsVisible >= 1 ? 1 : 0, 0.25f);
  }

  public void ShowStarsAnimation()
  {
    star1.DOFade(0, 0);
    star2.DOFade(0, 0);
    star3.DOFade(0, 0);
    star4.DOFade(0, 0);
    star5.DOFade(0, 0);

    // Six 0.25-second yoyo loops blink each star three times over 1.5 seconds, ending transparent.
    star1.DOFade(1, 0.25f).SetLoops(6, LoopType.Yoyo);
    star2.DOFade(1, 0.25f).SetLoops(6, LoopType.Yoyo);
    star3.DOFade(1, 0.25f).SetLoops(6, LoopType.Yoyo);
    star4.DOFade(1, 0.25f).SetLoops(6, LoopType.Yoyo);
    star5.DOFade(1, 0.25f).SetLoops(6, LoopType.Yoyo);
  }
}
