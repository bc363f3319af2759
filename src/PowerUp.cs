using UnityEngine;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline;

/// <summary>
/// Moves an icon along the assigned curve over about three seconds, then reports it and destroys
/// itself.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public BGCcMath math { get; set; }
    public EffectManager effectManager { get; set; }

    public HudIndicator powerUpType;

    float clock;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        clock += Time.deltaTime;
        // clock / 3 maps three seconds onto the curve's full length. The object is destroyed just
        // after 2.9 s, at a ratio of about 0.97.
        transform.position = math.CalcByDistanceRatio(CurveEvaluator.SplineProperty.Position, clock / 3, false);

        if(clock > 2.9f)
        {
            effectManager.OnPowerUpAcheved(powerUpType);
            Destroy(gameObject);
        }
    }
}
