/*
 * Keeps one popup open at a time through the static currentPopup. Showing a popup hides the open
 * one and stores it in previousPopup so CloseMenu can reopen it. Showing can also pause the game
 * status and set the time scale to zero, and hiding restores whichever of these it changed. On
 * Android, Escape closes the popup while isFocused is set.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
	public static Popup  currentPopup;
    public bool playWhoosh;
    public bool saveGameStatus = false;
    public bool stopTime = true;
    public Popup previousPopup;

    [HideInInspector]
    public GameStatus previousStatus;
	private Animator anim;
	public static bool isFocused = false;

	public void Awake(){
		anim = GetComponent<Animator> ();
	}

	public virtual void OnFinished(){
	}

    public virtual void Show(bool addPrevious = false)
    {
        // Returning here stops a popup from hiding itself and making itself its own previousPopup.
        if(currentPopup == this)
            return;
        if(currentPopup != null)
        {
            // With addPrevious, the replaced popup is skipped, so closing this one reopens the
            // popup that was before it.
            if (addPrevious)
                previousPopup = currentPopup.previousPopup;
            else
                previousPopup = currentPopup;
            currentPopup.Hide();
        }
        if(saveGameStatus && GamePlay.Instance != null)
        {
            previousStatus = GamePlay.Instance.GameStatus;
            GamePlay.Instance.GameStatus = GameStatus.Pause;
        }
        if (stopTime)
            Time.timeScale = 0;
        if(playWhoosh)
            SoundBase.PlayOneShot(SoundBase.Instance.whoosh);
        gameObject.SetActive(true);
        currentPopup = this;
        Popups_Base.Instance.ShowShadow();
    }

    public virtual void Hide(){
        currentPopup = null;
		if(saveGameStatus && GamePlay.Instance != null)
			GamePlay.Instance.GameStatus = previousStatus;
		if(stopTime)
			Time.timeScale = 1;
		Invoker.InvokeDelayed(Popups_Base.Instance.HideShadow, 0.1f);
		anim.SetTrigger ("Hide");
	}

	void DisableDelay(){
        gameObject.SetActive (false);
		System.GC.Collect ();
	}

	void Update(){
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && isFocused){
			CloseMenu ();
			return;
		}
	}

	public virtual void CloseMenu(){
		SoundBase.PlayOneShot(SoundBase.Instance.cancel);
        Hide();
        // Hide has already cleared currentPopup, so this Show replaces nothing and leaves the
        // reopened popup's own previousPopup unchanged.
        if (previousPopup != null)
        {
            previousPopup.Show();
            previousPopup = null;
        }	
    }
}
