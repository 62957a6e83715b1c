using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loading cover over scene changes. The first instance is kept across scene loads, so the cover
/// shown before a load stays up until the next scene has started; later instances remove
/// themselves.
/// </summary>
public class Preloading : MonoBehaviour
{
    public static Preloading Instance;

    public GameObject cover;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void ShowPreloading()
    {
        cover.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(HidePreloading());
    }

    public void LoadScene(string scene)
    {
        ShowPreloading();
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// The scene loads at the end of the frame; the cover goes one frame after that.
    /// </summary>
    IEnumerator HidePreloading()
    {
        yield return null;
        yield return null;
        cover.SetActive(false);
    }
}
