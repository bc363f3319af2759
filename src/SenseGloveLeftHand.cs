/*
 * Left-hand link: Awake publishes the static Instance, sets isLoaded, initialises for the left
 * glove and subscribes to the left force and buzz events, which OnDestroy removes; Update drives
 * UpdateGlove each frame.
 */
using UnityEngine;

public class SenseGloveLeftHand : SenseGloveHandLink {
    public static bool isLoaded;

    private void Awake()

    {
        Instance = this;
        isLoaded = true;
        Init(false);

        SmartfoxManager.ffbLeftEvent += onReceivedHaptics;
        SmartfoxManager.buzzLeftEvent += onReceivedHapticsBuzz;
    }

    private void OnDestroy() {
        SmartfoxManager.ffbLeftEvent -= onReceivedHaptics;
        SmartfoxManager.buzzLeftEvent -= onReceivedHapticsBuzz;
    }
    private void Update() {
        UpdateGlove();
    }

    public static SenseGloveLeftHand Instance;
}
