/*
 * Animates one seat's two joystick models and their glow materials. SetJoyStick stores target
 * tilts and a timestamp. Update eases each axis toward its target and rotates the stick 40 degrees
 * per unit, returning targets to zero after two seconds without new input. The glow methods set
 * the cached materials' _RimPower or toggle the glow objects.
 */
using UnityEngine;

public class DroneSeat : MonoBehaviour
{
    public Transform joystick1Trans;
    public Transform joystick2Trans;
    public GameObject joystick1Glow;
    public GameObject joystick2Glow;
    Material joystick1Mat, joystick2Mat;

    float j1h, j1v, j2h, j2v;
    float j1h_target, j1v_target, j2h_target, j2v_target;
    float manualValueSetTime;

    void Awake()
    {
        joystick1Mat = joystick1Glow.GetComponent<Renderer>().material;
        joystick2Mat = joystick2Glow.GetComponent<Renderer>().material;
    }

    public void GlowActive1()
    {
        if (joystick1Mat == null) return;
        joystick1Glow.SetActive(true);
        joystick2Glow.SetActive(false);

        joystick1Mat.SetFloat("_RimPower", 3);
        joystick2Mat.SetFloat("_RimPower", 3);
    }

    public void GlowActive2()
    {
        if (joystick1Mat == null) return;

        joystick1Glow.SetActive(false);
        joystick2Glow.SetActive(false);
    }

    public void setGlow1(float value)
    {
        if (joystick1Mat == null) return;

        joystick1Mat.SetFloat("_RimPower", value);
    }
    public void setGlow2(float value)
    {
        if (joystick2Mat == null) return;

        joystick2Mat.SetFloat("_RimPower", value);
    }

    public void SetJoyStick(float js1v_target, float js1h_target, float js2v_target, float js2h_target)
    { 
        manualValueSetTime = Time.time;
        this.j1v_target = js1v_target;
        this.j1h_target = js1h_target;
        this.j2v_target = js2v_target;
        this.j2h_target = js2h_target;
    }

    void Update()
    {
        // More than two seconds since the last SetJoyStick recentres all four targets.
        if (Time.time - manualValueSetTime > 2) {
            j1v_target = j1h_target = 0;
            j2v_target = j2h_target = 0;
        }

        // Moves a fixed 20% of the remaining gap each frame, so from 0 toward 1 the value runs
        // 0.2, 0.36, 0.488. The easing speed therefore follows the frame rate.
        j1v = Mathf.Lerp(j1v,j1v_target, 0.2f);
        j1h = Mathf.Lerp(j1h, j1h_target, 0.2f);
        joystick1Trans.localEulerAngles = new Vector3(-40 * j1v, 0, 40 * j1h);

        j2v = Mathf.Lerp(j2v, j2v_target, 0.2f);
        j2h = Mathf.Lerp(j2h, j2h_target, 0.2f);
        joystick2Trans.localEulerAngles = new Vector3(-40 * j2v, 0, 40 * j2h);
    }
}
