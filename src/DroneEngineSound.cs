/*
 * Simulates one drone motor's sound: each frame AccelInput becomes an RPM, and the AudioSource
 * volume and pitch ease toward targets derived from it.
 */
using UnityEngine;

public class DroneEngineSound : MonoBehaviour
{
    bool isRunning = false;

    public float CurrentSpeed;
    public float engineTorque = 2500f;
    public float AccelInput;

    AudioSource m_AudioSource;
    public float MaxSpeed;
    public float engineRPM;
    public float maxEngineRPM = 6000;
    public float minEngineRPM = 1000;

    public static float minVolume = 0.2f;
    // Use this for initialization
    void Start()
    {
        m_AudioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    public void Update()
    {
        // With logging off the source is muted at once and no RPM is computed.
        if (!GameManager.log_enabled)
        {
            m_AudioSource.volume = 0;
            return;
        }
        CurrentSpeed = AccelInput * 10f;

        {
            // With the defaults, AccelInput 1 gives speed 10 and RPM 10 × 309.27 + 1000 ≈ 4093,
            // inside the 1000–6000 clamp.
            engineRPM = Mathf.Clamp(CurrentSpeed * 309.266971f + minEngineRPM, minEngineRPM, maxEngineRPM);

            m_AudioSource.volume = Mathf.Lerp(m_AudioSource.volume, Mathf.Clamp(AccelInput, minVolume, 0.5f), Time.deltaTime * 5);
            // For 4093 RPM the pitch target is Lerp(0.96, 1.5, (4093 − 800) / 7000 ≈ 0.47) ≈ 1.21.
            // Lerping by deltaTime × 5 moves toward it gradually.
            m_AudioSource.pitch = Mathf.Lerp(m_AudioSource.pitch, Mathf.Lerp(0.96f, 1.5f, (engineRPM - (minEngineRPM / 1.25f)) / (maxEngineRPM + minEngineRPM)), Time.deltaTime * 5);
        }
    }
}
