/*
 * Drives the level score bar. UpdateDisplay moves the slider and its edge particles with the score
 * and flies a star to each threshold the first time it is reached. PrepareStars places the three
 * star markers along the bar, and IsFull reports a full bar. Start reads the slider's initial
 * value as its full value and must run before the others.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBarScript : MonoBehaviour
{
  public GameObject[] starsObject;

  public GameObject star_prefab;

  private Slider slider;
  public static ProgressBarScript Instance;

  float maxWidth;
  float sliderWidth;
  float sliderOffsetX;
  /// <summary>
  /// The third star sits at 90% of the bar, so the bar fills at star3 / 0.9 points.
  /// </summary>
  float star3percentage = 0.9f;

  public ParticleSystem edgeParticles;

  bool star1Gained = false;
  bool star2Gained = false;
  bool star3Gained = false;

  float minX;
  float widthX;

  void Start()
  {
    Instance = this;
    slider = GetComponent<Slider>();
    maxWidth = slider.value;
    RectTransform fillRect = transform.Find("Fill Area").transform.Find("Fill").GetComponent<RectTransform>();
    sliderOffsetX = -6f;
    sliderWidth = fillRect.rect.width;
    minX = -1f * fillRect.rect.width / 2f;
    widthX = fillRect.rect.width;
    star1Gained = false;
    star2Gained = false;
    star3Gained = false;
  }

  public void UpdateDisplay(float score)
  {
    // Each flag makes its star fly only once across repeated calls with later scores.
    if (score >= LevelData.star1 && !star1Gained)
    {
      star1Gained = true;
      StartCoroutine(StarGainedAnimation(starsObject[0]));
    }

    if (score >= LevelData.star2 && !star2Gained)
    {
      star2Gained = true;
      StartCoroutine(StarGainedAnimation(starsObject[1]));
    }

    if (score >= LevelData.star3 && !star3Gained)
    {
      star3Gained = true;
      StartCoroutine(StarGainedAnimation(starsObject[2]));
    }

    float max = LevelData.star3 / star3percentage;
    // This reduces to score / max: with star3 900, max is 1000, so a score of 450 fills 0.45 of
    // maxWidth, clamped to maxWidth below.
    float value = (score) / (max / 100) / 100;
    slider.value = maxWidth * value;
    if (maxWidth * value >= maxWidth)
    {
      slider.value = maxWidth;
    }

    var emission = edgeParticles.emission;
    // These thresholds and the x position below treat slider.value as a 0–1 fraction of the fill
    // width, keeping particles at the fill's edge and hiding them near either end.
    if ((slider.value >= 0.05f) && (slider.value <= 0.95f))
    {
      emission.enabled = true;
    }
    else
    {
      emission.enabled = false;
    }
    var temp = edgeParticles.transform.localPosition;
    temp.x = minX + widthX * slider.value;
    edgeParticles.transform.localPosition = temp;
  }

  public bool IsFull()
  {
    if (slider.value >= maxWidth)
    {
      return true;
    }

    return false;
  }

  public void PrepareStars()
  {
    float max = LevelData.star3 / star3percentage;
    Transform star1 = transform.Find("Star1");
    Transform star2 = transform.Find("Star2");
    Transform star3 = transform.Find("Star3");
    // Each point spans sliderWidth / max units: with width 600 and max 1000, star1 at 300 lands at
    // -6 + 180 - 300 = -126.
    float offsetX = sliderWidth / max;
    star1.localPosition = new Vector3(sliderOffsetX + LevelData.star1 * offsetX - sliderWidth / 2, star1.localPosition.y, 0);
    star2.localPosition = new Vector3(sliderOffsetX + LevelData.star2 * offsetX - sliderWidth / 2, star2.localPosition.y, 0);
    star3.localPosition = new Vector3(sliderOffsetX + LevelData.star3 * offsetX - sliderWidth / 2, star3.localPosition.y, 0);
  }

  IEnumerator StarGainedAnimation(GameObject star)
  {
    GameObject starAnim = EZ_Pooling.EZ_PoolManager.Spawn(star_prefab.transform, Vector3.zero, Quaternion.identity).gameObject;
    starAnim.transform.parent = Creator.Instance.Other.transform;

    yield return new WaitForSeconds(0.5f);

    GameObject obj = starAnim.transform.GetChild(0).gameObject;
    GameObject obj_bg = starAnim.transform.GetChild(1).gameObject;

    Vector3 targetPos = star.transform.position;

    // The flight starts at the curves' point at 0.2, one unit below the start height, and lasts
    // its path length at 10 units per second.
    AnimationCurve curveX = new AnimationCurve(new Keyframe(0, obj.transform.position.x), new Keyframe(0.5f, targetPos.x));
    AnimationCurve curveY = new AnimationCurve(new Keyframe(0, obj.transform.position.y), new Keyframe(0.5f, targetPos.y));
    curveY.AddKey(0.2f, (obj.transform.position.y - 1));
    Vector3[] tempPath = new Vector3[] { new Vector3(curveX.Evaluate(0.2f), curveY.Evaluate(0.2f), 0), targetPos };
    float magnitude = PathCalculator.Length(tempPath);
    float speed = 10;
    float time = magnitude / speed;

    // Shrinking starts 0.5 seconds before arrival so it ends as the star lands.
    obj.transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f).SetDelay(time - 0.5f);
    obj.transform.DOPath(tempPath, time, PathType.CatmullRom).SetEase(Ease.OutSine);
    obj.transform.DORotate(new Vector3(0, 0, 360), time, RotateMode.LocalAxisAdd);

    yield return new WaitForSeconds(time - 0.25f);
    SoundBase.PlayOneShot(SoundBase.Instance.star, 0.5f);
    yield return new WaitForSeconds(0.25f);
    Destroy(starAnim);
    star.SetActive(true);
  }
}
