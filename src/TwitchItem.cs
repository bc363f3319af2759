/*
 * Destroys its own GameObject after about three seconds of Update time, counting frame time down
 * from the starting value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TwitchItem : MonoBehaviour
{
    public RawImage image;
    public Text nameText;
    public Image iconImage;
    private float aliveTimer = 3;
    // Update is called once per frame
    void Update()
    {
        aliveTimer -= Time.deltaTime;
        if (aliveTimer < 0)
            Destroy(this.gameObject);
    }
}
