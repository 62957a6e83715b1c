using UnityEngine;

/// <summary>
/// Rating panel of the level popup; the popup hides it when it closes on the map.
/// </summary>
public class RateSystem : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
