/*
 * Unity component whose only member deactivates its own GameObject.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class Streak : MonoBehaviour
{
    /// <summary>
    /// Deactivating also hides all children and stops this object's updates.
    /// </summary>
    private void Disable() => gameObject.SetActive(false);
}
