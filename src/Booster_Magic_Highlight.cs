/*
 * Marker for a ball during magic-booster aiming. SetColor picks the sprite and plays the appear
 * animation; Hide plays the hide animation and destroys the marker 0.25 seconds later.
 */
using UnityEngine;

public class Booster_Magic_Highlight : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    public GameObject glow;

    public void Hide()
    {
        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play("booster_magic_highlight_hide");
        }
        Destroy(gameObject, 0.25f);
    }

    public void SetColor(BallType spriteColor, bool hasCloud)
    {
        glow.SetActive(!(hasCloud));
        // The BallType value minus one indexes ball_sprites, so value 1 maps to the first sprite.
        int index = (int)spriteColor - 1;
        spriteRenderer.sprite = Creator.Instance.ball_sprites[index];

        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play("booster_magic_highlight_appier");
        }
    }
}
