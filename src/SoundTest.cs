/*
 * Runs an audio test panel. While testStatus is set, the background music from SoundManager sweeps
 * between left and right, and a slider mirrors the pan. A button plays a test clip at the current
 * sweep position, and another slider shows the local Dissonance microphone level. The sweep starts
 * in OnEnable and OnPlayeSound and stops in OnDisable, which also recentres the music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dissonance;

public class SoundTest : MonoBehaviour {

	[SerializeField] private Button audioTestButton;
    [SerializeField] private AudioSource audioSource;
    private AudioSource audioBackGround;
    public Slider audioMic;
    public Slider audioPan;
    DissonanceComms dissonanceComms;
    private bool testStatus;
    private float currentPanValue;

    void Awake() {
        audioBackGround = SoundManager.instance.bgmusicSource;
        if (!audioBackGround) {
            Debug.LogError($"{GetType()}.Awake: there was no audioSource set.");
        }
        GameObject dissonanceSetup = GameObject.Find("DissonanceSetup");
        if (dissonanceSetup != null) {
            dissonanceComms = dissonanceSetup.GetComponent<DissonanceComms>();
        }
        // The listener is added once, in Awake, so each click starts one test coroutine.
        audioTestButton.onClick.AddListener(() => StartCoroutine(TestAudioElements()));
    }

    IEnumerator TestAudioElements() {
        // The same pan value goes to the test clip and the slider.
        audioSource.panStereo      = audioPan.value = currentPanValue;
        audioSource.Play();
        // Hiding the button for half a second stops repeated clicks during that time.
        audioTestButton.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        audioTestButton.gameObject.SetActive(true);
    }

    void OnEnable() {
        testStatus  = true;
    }

    public void OnDisable() {
        // Leaving the panel puts the background music back in the centre.
        currentPanValue = 0;
        if (audioBackGround != null) {
            audioBackGround.panStereo = audioPan.value = currentPanValue;
        }
        
        testStatus = false;
    }

    public void OnPlayeSound() {
        testStatus        = true;
        currentPanValue   = 0;
    }

    public void OnPlayLeft() {
        audioBackGround.panStereo = -1;
        audioBackGround.Play();
    }

    public void OnPlayRight() {
        audioBackGround.panStereo = 1;
        audioBackGround.Play();
    }

    /// <summary>
    /// Sweep speed in pan units per second; at 0.2, going from one side to the other takes about 10
    /// s. Its sign flips at either end.
    /// </summary>
    private float testIncrease = 0.2f;
    void Update() {
        if (testStatus) {
            currentPanValue += Time.deltaTime * testIncrease;
            audioBackGround.panStereo = audioPan.value = currentPanValue;
            if (currentPanValue >= 1) {
                testIncrease = -0.2f;
            }
            if (currentPanValue <= -1) {
                testIncrease = 0.2f;
            }
        }
        if (dissonanceComms != null && dissonanceComms.LocalPlayerName != null) {
            var localPlayerState = dissonanceComms.FindPlayer (dissonanceComms.LocalPlayerName);
            if (localPlayerState != null) {
                // The fourth root lifts quiet levels on the slider. For example, an amplitude of
                // 0.0016 shows as 0.2.
                var currentAmplitude = Mathf.Pow (localPlayerState.Amplitude,0.25f);
                audioMic.value  = currentAmplitude;
            }
        }
    }
}
