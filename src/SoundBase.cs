/*
 * Centralizes game audio in one persistent object with three AudioSources: one for effects, one
 * for background music and one for a single looping effect. Static methods reach it through
 * Instance, which instantiates a prefab from Resources on first use, so callers need no scene
 * reference. Array overloads pick a random clip, and time-locked one-shots put a key into a shared
 * set for a given time so repeat calls within it are dropped. Music from an array plays without
 * looping, and a delayed call through Invoker picks another track once the clip has ended plus
 * twenty seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundBase : MonoBehaviour
{
    public static SoundBase _Instance;
    public AudioSource musicSource;
    public AudioSource audioSource;
    public AudioSource loopsSource;


    public AudioClip[] bgGame;
    public AudioClip bgMenu;
    public AudioClip bgMap;

    public AudioClip ok1;
    public AudioClip ok2;
    public AudioClip[] ok3;
    public AudioClip cancel;
    public AudioClip[] whoosh;
    public AudioClip[] bubblePlop;
    public AudioClip[] bubbleToCup;
    public AudioClip[] wallHit;
    public AudioClip[] ballBomb;
    public AudioClip[] ballFreeze;
    public AudioClip[] ballElectric;
    public AudioClip ballChameleon;
    public AudioClip[] ballFirework;
    public AudioClip[] ballShooting;
    public AudioClip[] ballRose;
    public AudioClip ballRoseDestroy;    
    public AudioClip ballTeleportIn;
    public AudioClip ballTeleportOut;
    public AudioClip[] cupBreak;
    public AudioClip[] cupIron;
    public AudioClip[] rotationSqueak;
    public AudioClip[] mushroomHit;
    public AudioClip[] boosterClick;
    public AudioClip[] boosterFireClick;
    public AudioClip[] boosterImpact;
    public AudioClip[] boosterSlingShot;
    public AudioClip comboFailed;
    public AudioClip comboSuccess;
    public AudioClip catapultSwitch;
    public AudioClip catapultImpact;
    public AudioClip[] slingTension;
    public AudioClip[] slingShot;
    public AudioClip[] slingShotFireBooster;
    public AudioClip indicator;
    public AudioClip levelFailed;
    public AudioClip levelFinished;
    public AudioClip star;
    public AudioClip okShop;
    public AudioClip cloud;
    public AudioClip ballsFlying;
    public AudioClip plus3;
    public AudioClip last5Balls;
    public AudioClip chain;   
    public AudioClip clockOut;
    public AudioClip fireworksWin;
    public AudioClip rocketSweetener;
    public AudioClip potion;
    public AudioClip plus3Counter;
    public AudioClip dailyRewardsButton;

    private bool _musicAudioSourcePaused;

    public static SoundBase Instance
    {
        // _Instance is assigned only here, so the first access to Instance creates the prefab copy
        // and later accesses reuse it.
        get { return _Instance ?? (_Instance = (Instantiate(Resources.Load("Prefabs/SoundBase"), Vector3.zero, Quaternion.identity) as GameObject).GetComponent<SoundBase>()); }
    }

    private void Awake()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so both sources start muted until the
        // settings are stored; a stored Sound of 1 gives full effects volume, while any nonzero
        // Music value gives 0.2.
        audioSource.volume = PlayerPrefs.GetInt("Sound");
        musicSource.volume = PlayerPrefs.GetInt("Music") == 0 ? 0 : .2f;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// On pause, music that is playing is paused and remembered; on resume it is unpaused, and if
    /// nothing is playing afterwards the current clip is started from its beginning.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && musicSource.isPlaying)
        {
            musicSource.Pause();
            _musicAudioSourcePaused = true;
        }

        if (!pauseStatus)
        {
            if (_musicAudioSourcePaused)
            {
                musicSource.UnPause();
                _musicAudioSourcePaused = false;
            }

            if (!musicSource.isPlaying)
            {
                musicSource.Play();
            }
        }
    }

    public static void PlayLoop(AudioClip[] array, float volume)
    {
        PlayLoop(array[UnityEngine.Random.Range(0, array.Length)], volume);
    }

    /// <summary>
    /// The random pick has no effect, since the clip overload ignores its argument and stops
    /// whatever loop is playing.
    /// </summary>
    public static void StopLoop(AudioClip[] array)
    {
        StopLoop(array[UnityEngine.Random.Range(0, array.Length)]);
    }

    /// <summary>
    /// Only one loop can play at a time: a new call replaces the clip on the same source.
    /// </summary>
    public static void PlayLoop(AudioClip ac, float volume)
    {
        if (Instance.loopsSource == null)
        {
            Instance.loopsSource = Instance.gameObject.AddComponent<AudioSource>();
        }

        Instance.loopsSource.loop = true;
        Instance.loopsSource.clip = ac;
        // The effects source's volume serves as the sound setting, so loops stay silent while
        // effects are muted.
        Instance.loopsSource.volume = Instance.audioSource.volume > 0 ? volume : 0;
        Instance.loopsSource.Play();
    }

    public static void StopLoop(AudioClip ac)
    {
        // Fades over 0.25s and destroys the source just after; the reference is dropped at once,
        // so the next PlayLoop adds a new source; the clip argument is not checked.
        Instance.loopsSource.DOFade(0, .25f);
        Destroy(Instance.loopsSource, .26f);
        Instance.loopsSource = null;
    }

    /// <summary>
    /// Holds keys of clips or arrays that played recently; while a key is present, further
    /// time-locked calls for it are skipped.
    /// </summary>
    private HashSet<int> timeLock = new HashSet<int>();

    public static void PlayOneShotTimeLock(AudioClip ac, float time)
    {
        // A single clip and an array holding it produce different keys, so they lock
        // independently.
        int id = ac.GetHashCode();
        if (!Instance.timeLock.Contains(id))
        {
            Instance.audioSource.PlayOneShot(ac);
            Instance.StartCoroutine(Instance.TimeUnlock(time, id));
        }
    }

    public static void PlayOneShotTimeLock(AudioClip[] array, float time = 0.05f)
    {
        int id = array.GetHashCode();
        if (!Instance.timeLock.Contains(id))
        {
            Instance.audioSource.PlayOneShot(array[UnityEngine.Random.Range(0, array.Length)]);
            Instance.StartCoroutine(Instance.TimeUnlock(time, id));
        }
    }

    /// <summary>
    /// The key is added before the first yield, which runs during StartCoroutine, so it is locked
    /// before the caller returns; with time 0.05, calls at 0, 0.02 and 0.06 seconds play the first
    /// and third.
    /// </summary>
    public IEnumerator TimeUnlock(float time, int item)
    {
        timeLock.Add(item);
        yield return new WaitForSeconds(time);
        timeLock.Remove(item);
    }


    public static void PlayOneShot(AudioClip ac, float volume)
    {
        Instance.audioSource.PlayOneShot(ac, volume);
    }

    public static void PlayOneShot(AudioClip[] array, float volume)
    {
        Instance.audioSource.PlayOneShot(array[UnityEngine.Random.Range(0, array.Length)], volume);
    }

    public static void PlayOneShot(AudioClip ac)
    {
        Instance.audioSource.PlayOneShot(ac);
    }

    public static void PlayOneShot(AudioClip[] array)
    {
        Instance.audioSource.PlayOneShot(array[UnityEngine.Random.Range(0, array.Length)]);
    }

    /// <summary>
    /// A single clip loops indefinitely; a pending array repeat is not cancelled, but it finds the
    /// music playing and does nothing.
    /// </summary>
    public static void PlayBackgroundMusic(AudioClip ac)
    {
        Instance.musicSource.Stop();
        Instance.musicSource.loop = true;
        Instance.musicSource.clip = ac;
        Instance.musicSource.Play();
    }

    public static void PlayBackgroundMusic(AudioClip[] array)
    {
        if (array != null && array.Length > 0)
        {
            AudioClip ac;
            do
            {
                // With more than one clip, draws again until the choice differs from the current
                // clip, so the same track never plays twice in a row; a one-clip array simply
                // replays.
                ac = array[UnityEngine.Random.Range(0, array.Length)];
            } while (array.Length > 1 && Instance.musicSource.clip == ac);

            Instance.musicSource.Stop();
            Instance.musicSource.loop = false;
            Instance.musicSource.clip = ac;
            Instance.musicSource.Play();
            Instance.savedArray = array;

            // Cancelling first keeps only one repeat scheduled; for a 120-second clip, the next
            // check runs after 140 seconds.
            Invoker.Instance.CancelInvokeDelayed(Instance.RepeatingBackgroundMusic);
            Invoker.InvokeDelayed(Instance.RepeatingBackgroundMusic, ac.length + 20);
        }
    }

    /// <summary>
    /// Kept so RepeatingBackgroundMusic can pick the next track from the same array.
    /// </summary>
    public AudioClip[] savedArray;

    public void RepeatingBackgroundMusic()
    {
        if (savedArray != null && !Instance.musicSource.isPlaying)
        {
            PlayBackgroundMusic(Instance.savedArray);
        }
    }
    

    /// <summary>
    /// Cancelling the pending repeat stops the array from restarting; savedArray is left as it is.
    /// </summary>
    public static void StopBackgroundMusic()
    {
        Invoker.Instance.CancelInvokeDelayed(Instance.RepeatingBackgroundMusic);
        Instance.musicSource.Stop();
    }
}
