/*
 * Right-hand counterpart of the left link: Awake sets the static Instance, initialises for the
 * right glove, marks isLoaded and subscribes to the right force and buzz events; OnDestroy
 * unsubscribes them and Update runs UpdateGlove every frame.
 */
using UnityEngine;
using SGCore;
using SGCore.Haptics;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

public class SenseGloveRightHand : SenseGloveHandLink {
    public static bool isLoaded;

    private void Awake()
    {
        Instance = this;
        Init(true);
        isLoaded = true;
        SmartfoxManager.ffbRightEvent += onReceivedHaptics;
        SmartfoxManager.buzzRightEvent += onReceivedHapticsBuzz;
    }

    private void OnDestroy() {
        SmartfoxManager.ffbRightEvent -= onReceivedHaptics;
        SmartfoxManager.buzzRightEvent -= onReceivedHapticsBuzz;
    }
    private void Update() {
        UpdateGlove();
    }

    public static SenseGloveRightHand Instance;
}
