/*
 * Shows feedback for a finished power-up flight. Power, health and ammo flash the right glow in
 * their own color and raise their collect bar. Any other type flashes the left glow in the social
 * color.
 */
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// These are running totals for the three bars; each pickup adds 0.05 and nothing here resets
    /// them.
    /// </summary>
    [SerializeField] float powerValue;
    [SerializeField] float healthValue;
    [SerializeField] float ammoValue;

    [Header("Flat screen")]
	[SerializeField] PowerUpCollect powerCollect;
	[SerializeField] PowerUpCollect healthCollect;
	[SerializeField] PowerUpCollect ammoCollect;
	[SerializeField] SpriteRenderer recGlowLeft;
	[SerializeField] SpriteRenderer recGlowRight;

	[Header("360 screen")]
	[SerializeField] PowerUpCollect powerCollect360;
	[SerializeField] PowerUpCollect healthCollect360;
	[SerializeField] PowerUpCollect ammoCollect360;
	[SerializeField] SpriteRenderer recGlowLeft360;
	[SerializeField] SpriteRenderer recGlowRight360;

	[SerializeField] Color colorPower;
	[SerializeField] Color colorHealth;
	[SerializeField] Color colorAmmo;
	[SerializeField] Color colorSocial;

    public void OnPowerUpAcheved(HudIndicator powerUpType)
    {
        if (powerUpType == HudIndicator.Power)
        {
            recGlowRight.color = colorPower;
            // The alpha tweens to 1 over 0.3 seconds and ping-pongs once, so the glow returns to
            // its starting alpha afterwards.
            LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
            // Each pickup adds 0.05 to the total, so starting from 0, the fourth pickup passes the
            // value 0.2 to UpdateFill.
            powerValue += 0.05f;
            powerCollect.UpdateFill(powerValue);
		}
		else if (powerUpType == HudIndicator.Health)
		{
			recGlowRight.color = colorHealth;
			LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
			healthValue += 0.05f;
			healthCollect.UpdateFill(healthValue);
		}
		else if (powerUpType == HudIndicator.Ammo)
		{
			recGlowRight.color = colorAmmo;
			LeanTween.alpha(recGlowRight.gameObject, 1, 0.3f).setLoopPingPong(1);
			ammoValue += 0.05f;
			ammoCollect.UpdateFill(ammoValue);
		}
        else // social power up
		{
			// Only the flat-screen glows and bars are changed in this method.
			recGlowLeft.color = colorSocial;
			LeanTween.alpha(recGlowLeft.gameObject, 1, 0.3f).setLoopPingPong(1);
		}
    }
}
