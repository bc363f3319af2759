/*
 * A UI image that drifts by velocity and flips its vertical direction every 2 s, so it moves in a
 * zigzag. It shrinks once past x = -400 and turns itself off past -900. UpdateEmoji turns it back
 * on and resets it for reuse.
 */
using UnityEngine;

public class ParticleEmoji : MonoBehaviour
{
    public Vector2 velocity;

    RectTransform rectTrans;
    UnityEngine.UI.Image image;

    float tick;

    void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        image = GetComponent<UnityEngine.UI.Image>();

    }

    public void UpdateEmoji(Sprite icon, Vector2 pos, Vector2 vel)
    {
        gameObject.SetActive(true);
        velocity = vel;
            rectTrans.anchoredPosition = pos;
        rectTrans.localScale = Vector3.one;
        image.sprite = icon;
    }

    // Update is called once per frame
    void Update()
    {
        tick += Time.deltaTime;
        // tick is not reset by UpdateEmoji, so a reused emoji carries on its old flip timing.
        if(tick > 2)
        {
            tick = 0;
            velocity.y = -velocity.y;
        }
        rectTrans.anchoredPosition += velocity * Time.deltaTime;

        if(rectTrans.anchoredPosition.x < -400)
        {
            // Shrinks by 1% each frame. After 100 frames the scale is about 0.37.
            rectTrans.localScale = rectTrans.localScale * 0.99f;
        }

        if (rectTrans.anchoredPosition.x < -900)
        {
            gameObject.SetActive(false);
        }
    }
}
