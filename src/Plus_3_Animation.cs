/*
 * Flies count sprite copies from a given position to this object, staggered by 0.05 s each; every
 * arrival plays a sound and adds one to GamePlay's LimitAmount. Instance is assigned in Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Plus_3_Animation : MonoBehaviour
{
	public static Plus_3_Animation Instance;

	public GameObject plus_3_ballAnimation;
	public Sprite[] plus_3_ballSprites;

	void Start ()
    {
        Instance = this;
	}
	
    public void AnimateFromPosition(Vector3 position, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject obj = Instantiate(plus_3_ballAnimation, position, Quaternion.identity);
            obj.transform.parent = Creator.Instance.Other.transform;

            obj.transform.localScale = new Vector3(0.5f, 0.5f, 1);

            // The first copies use the sprites in order; any copies beyond the array get a random
            // one.
            if (i < plus_3_ballSprites.Length)
                obj.GetComponent<SpriteRenderer>().sprite = plus_3_ballSprites[i];
            else
                obj.GetComponent<SpriteRenderer>().sprite = plus_3_ballSprites[Random.Range(0, plus_3_ballSprites.Length)];

            obj.transform.DOMove(transform.position, 0.75f).SetEase(Ease.OutQuad).SetDelay(0.05f * i);
            obj.GetComponent<SpriteRenderer>().DOFade(0, 0.1f).SetDelay(0.65f + 0.05f * i);
            // Timings line up with each arrival: for i = 2, a fade starts at 0.75 s, and at 0.85 s
            // the move ends, the counter rises and the copy is destroyed.
            Invoke("IncreaseLimitAmount", 0.75f + 0.05f * i);
            Destroy(obj, 0.75f + 0.05f * i);
        }
    }

    public void IncreaseLimitAmount()
    {
        SoundBase.PlayOneShot(SoundBase.Instance.plus3Counter);
        GamePlay.Instance.LimitAmount++;
    }
}
