/*
 * Drives a map level button that may be time-locked. UpdateState reads the lock from the user data
 * and switches between the two child objects. While locked, pointer events scale the button up on
 * hover and down on press. A click is forwarded to InitScript only for levels up to the last
 * unlocked one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TimeLockLevel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler,
    IPointerEnterHandler, IPointerExitHandler
{
    public int Number;
    public bool IsTimeLocked = false;

    public GameObject normal;
    public GameObject unlocked;

    public Button button;

    /// <summary>
    /// Base scale that Scale multiplies and ResetScale restores; nothing in this class assigns it,
    /// so its value comes from outside, such as the Inspector.
    /// </summary>
    public Vector3 _originalScale;
    private bool _isScaled;

    public float OverScale = 1.05f;
    public float ClickScale = 0.95f;


    private void Start()
    {
        UpdateState();

        button.onClick.AddListener(Click);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsTimeLocked)
            Scale(ClickScale);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (IsTimeLocked)
            ResetScale();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (IsTimeLocked)
            ResetScale();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (IsTimeLocked)
            Scale(OverScale);
    }

    public void Click()
    {
        if(IsTimeLocked && Number <= LevelsMap.lastUnlockedNumber)
            InitScript.Instance.TouchedTimeLockedLevel(Number);
    }

    private void Scale(float scaleValue)
    {
        // Example: with a base scale of 1, hovering gives 1.05 and pressing gives 0.95.
        gameObject.transform.localScale = _originalScale * scaleValue;
        _isScaled = true;
    }

    public void OnDisable()
    {
        if (IsTimeLocked)
            ResetScale();
    }

    private void ResetScale()
    {
        // Skipped until Scale has run once, so an untouched button keeps its current scale.
        if (_isScaled)
            gameObject.transform.localScale = _originalScale;
    }

    public void UpdateState()
    {
        IsTimeLocked = InitScript.user.IsLevelTimeLocked(Number);

        normal.SetActive(IsTimeLocked);
        unlocked.SetActive(!IsTimeLocked);
    }
}
