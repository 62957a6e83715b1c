/*
 * Chooses one of three character variants and drives its Spine animations, booster logo and attack
 * feedback. SetType must run first: it keeps the chosen logo and skeleton, destroys the other two
 * of each, and hooks a Complete handler that keeps idles cycling. Attack, Happy and Sad branch on
 * the type read through the static Instance, so Start must also have run. Attack schedules a
 * type-specific BoostersPicker method after 0.75 seconds, and HideLogo cancels all pending invokes
 * on BoostersPicker and fades out the logo.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class Character : MonoBehaviour {

    public static Character Instance;

    public CharacterType type;

    /// <summary>
    /// Null until SetType assigns it, and Attack and HideLogo use it without a check.
    /// </summary>
    private GameObject BoosterLogoCurrent;
    public GameObject BoosterLogoCat;
    public GameObject BoosterLogoAlice;
    public GameObject BoosterLogoRabbit;

    public SkeletonAnimation catAnim;
    public SkeletonAnimation aliceAnim;
    public SkeletonAnimation rabbitAnim;

    /// <summary>
    /// Kept in a field so Happy(true) can detach it from the skeleton's Complete event.
    /// </summary>
    private AnimationState.TrackEntryDelegate animLoop;

    /// <summary>
    /// The unchosen logos and skeletons are destroyed, not hidden, so only the chosen variant
    /// remains afterwards.
    /// </summary>
    public void SetType (CharacterType charType) {
        type = charType;
        switch (type) {
            case CharacterType.Cat:
                BoosterLogoCurrent = BoosterLogoCat;
                Destroy(BoosterLogoAlice);
                Destroy(BoosterLogoRabbit);
                catAnim.gameObject.SetActive(true);
                Destroy(rabbitAnim.gameObject);
                Destroy(aliceAnim.gameObject);
                // Each finished animation sets a non-looping idle on track 0, and that idle's
                // completion fires this handler again, giving an endless random idle cycle. The
                // integer Random.Range(0, 3) returns 0, 1 or 2, one per idle.
                animLoop = a => {
                    int rand = Random.Range(0, 3);
                    if (rand == 0) {
                        catAnim.state.SetAnimation(0, Strings.idle1, false);
                    } else if (rand == 1) {
                        catAnim.state.SetAnimation(0, Strings.idle2, false);
                    } else {
                        catAnim.state.SetAnimation(0, Strings.idle3, false);
                    }
                };
                catAnim.state.Complete += animLoop;
                break;
            case CharacterType.Alice:
                BoosterLogoCurrent = BoosterLogoAlice;
                Destroy(BoosterLogoCat);
                Destroy(BoosterLogoRabbit);
                aliceAnim.gameObject.SetActive(true);
                Destroy(rabbitAnim.gameObject);
                Destroy(catAnim.gameObject);
                animLoop = a => {
                    // Random.Range(0, 2) returns 0 or 1, an even choice between two idles.
                    if (Random.Range(0, 2) == 0) {
                        aliceAnim.state.SetAnimation(0, Strings.idle, false);
                    } else {
                        aliceAnim.state.SetAnimation(0, Strings.idle2, false);
                    }
                };
                aliceAnim.state.Complete += animLoop;
                break;
            case CharacterType.Rabbit:
                BoosterLogoCurrent = BoosterLogoRabbit;
                Destroy(BoosterLogoAlice);
                Destroy(BoosterLogoCat);
                rabbitAnim.gameObject.SetActive(true);
                Destroy(catAnim.gameObject);
                Destroy(aliceAnim.gameObject);
                animLoop = a => {
                    if (Random.Range(0, 2) == 0) {
                        rabbitAnim.state.SetAnimation(0, Strings.idle, false);
                    } else {
                        rabbitAnim.state.SetAnimation(0, Strings.idle2, false);
                    }
                };
                rabbitAnim.state.Complete += animLoop;
                break;
        }
    }

    void Start () {
        Instance = this;
    }

    /// <summary>
    /// During PreWin nothing happens; otherwise the boss is hit, the happy animation plays, and the
    /// logo shows with a sound.
    /// </summary>
    public void Attack () {
        if (GamePlay.Instance.GameStatus == GameStatus.PreWin) {
            return;
        }
        Boss.Instance.GotHit();
        Happy();
        BoosterLogoCurrent.SetActive(true);
        SoundBase.PlayOneShot(SoundBase.Instance.indicator);
        if (Character.Instance.type == CharacterType.Alice) {
            // The target is looked up by name when the 0.75 second delay ends, so the string must
            // match a method on BoostersPicker.
            BoostersPicker.Instance.Invoke("AddAliceBooster", 0.75f);
        } else if (Character.Instance.type == CharacterType.Rabbit) {
            BoostersPicker.Instance.Invoke("AddRabbitBooster", 0.75f);
        } else if (Character.Instance.type == CharacterType.Cat) {
            BoostersPicker.Instance.Invoke("AddCatBooster", 0.75f);
        }
    }

    /// <summary>
    /// Plays the happy animation once. With loop true, the plain idle handler is removed and
    /// replaced, so after each completion a random idle plays and the happy animation is queued
    /// again.
    /// </summary>
    public void Happy (bool loop = false) {

        if (Character.Instance.type == CharacterType.Alice) {
            if (loop) {
                aliceAnim.state.Complete -= animLoop;
                aliceAnim.state.Complete += a => {
                    if (Random.Range(0, 2) == 0) {
                        aliceAnim.state.SetAnimation(0, Strings.idle, false);
                    } else {
                        aliceAnim.state.SetAnimation(0, Strings.idle2, false);
                    }
                    // A positive delay in AddAnimation starts the queued animation 3 seconds after
                    // the idle set just before it begins.
                    aliceAnim.state.AddAnimation(0, "happy", false, 3f);
                };
            }
            aliceAnim.state.SetAnimation(0, "happy", false);
        } else if (Character.Instance.type == CharacterType.Rabbit) {
            if (loop) {
                rabbitAnim.state.Complete -= animLoop;
                rabbitAnim.state.Complete += a => {
                    if (Random.Range(0, 2) == 0) {
                        rabbitAnim.state.SetAnimation(0, Strings.idle, false);
                    } else {
                        rabbitAnim.state.SetAnimation(0, Strings.idle2, false);
                    }
                    rabbitAnim.state.AddAnimation(0, "happy", false, 3f);
                };
            }
            rabbitAnim.state.SetAnimation(0, "happy", false);
        } else if (Character.Instance.type == CharacterType.Cat) {
            if (loop) {
                catAnim.state.Complete -= animLoop;
                catAnim.state.Complete += a => {
                    int rand = Random.Range(0, 3);
                    if (rand == 0) {
                        catAnim.state.SetAnimation(0, Strings.idle1, false);
                    } else if (rand == 1) {
                        catAnim.state.SetAnimation(0, Strings.idle2, false);
                    } else {
                        catAnim.state.SetAnimation(0, Strings.idle3, false);
                    }
                    catAnim.state.AddAnimation(0, "radost", false, 3f);
                };
            }
            catAnim.state.SetAnimation(0, "radost", false);
        }
    }

    /// <summary>
    /// Plays one non-looping sad animation for the current type; only Alice chooses between two at
    /// random.
    /// </summary>
    public void Sad () {
        
        if (Character.Instance.type == CharacterType.Alice) {
            if (Random.Range(0, 2) == 0) {
                aliceAnim.state.SetAnimation(0, "smutek", false);
            } else {
                aliceAnim.state.SetAnimation(0, "smutek2", false);
            }
        } else if (Character.Instance.type == CharacterType.Rabbit) {
            rabbitAnim.state.SetAnimation(0, "nasrany", false);
        } else if (Character.Instance.type == CharacterType.Cat) {
            catAnim.state.SetAnimation(0, "nasrana", false);
        }
    }

    public void HideLogo () {
        // The call has no arguments, so it cancels every pending Invoke on BoostersPicker,
        // including the delayed booster call from Attack.
        BoostersPicker.Instance.CancelInvoke();
        Animation anim = BoosterLogoCurrent.GetComponent<Animation>();
        // The fade and particle stop run only while the logo's animation is still playing.
        if (anim.isPlaying) {
            anim.Stop();
            SpriteRenderer[] sprites = BoosterLogoCurrent.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < sprites.Length; i++) {
                // Fades alpha to 0 over 0.2 seconds, while the logo object itself stays active.
                sprites[i].DOFade(0, 0.2f);
            }
            BoosterLogoCurrent.GetComponentInChildren<ParticleSystem>().Stop();
        }
    }
}
