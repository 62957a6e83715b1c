/*
 * When the object is enabled, it locks catapult input for 2.1 seconds and runs a coroutine chosen
 * by boosterType. Each coroutine plays the potion sound, shows anim, waits, then applies its
 * effect to the shared Catapult, DrawLine or GamePlay state.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using UnityEngine.UI;



public class BoosterLogo : MonoBehaviour {

    public BoosterType boosterType;
    public GameObject anim;

    /// <summary>
    /// This runs on every activation, so reactivating the object replays the effect; a type outside
    /// the three cases only locks input.
    /// </summary>
    void OnEnable() {
        Catapult.Instance.LockInput(2.1f);
        switch (boosterType) {
            case BoosterType.Elixir1:
                StartCoroutine(Elixir1Animation());
                break;
            case BoosterType.Elixir2:
                StartCoroutine(Elixir2Animation());
                break;
            case BoosterType.Elixir3:
                StartCoroutine(Elixir3Animation());
                break;
        }
    }

    void Disable() {
        gameObject.SetActive(false);
    }

    IEnumerator Elixir1Animation() {

        SoundBase.PlayOneShot(SoundBase.Instance.potion);
        anim.SetActive(true);
        yield return new WaitForSeconds(0.9f);

        Catapult.Instance.ChangeCatapultSprites();
        DrawLine.booster = true;
    }

    IEnumerator Elixir2Animation() {

        SoundBase.PlayOneShot(SoundBase.Instance.potion);
        anim.SetActive(true);
        yield return new WaitForSeconds(0.7f);
        Catapult.booster = true;
        Catapult.Instance.boxBooster.SetActive(true);
        Catapult.Instance.CreateBallForBox();
    }

    IEnumerator Elixir3Animation() {

        SoundBase.PlayOneShot(SoundBase.Instance.potion);
        anim.SetActive(true);
        yield return new WaitForSeconds(0.7f);

        // Each 0.1 s tick adds one to LimitAmount with a sound, so the limit rises by 10 over
        // about one second.
        for (int i = 0; i < 10; i++) {
            SoundBase.PlayOneShot(SoundBase.Instance.plus3Counter);
            GamePlay.Instance.LimitAmount++;
            yield return new WaitForSeconds(0.1f);
        }

        // Only this coroutine hides anim itself; the other two leave it active.
        yield return new WaitForSeconds(1.0f);
        anim.SetActive(false);
    }
}
