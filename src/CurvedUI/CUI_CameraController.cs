/*
 * Holds serialized camera settings and publishes the most recently awakened component through the
 * static instance set in Awake.
 */
using UnityEngine;

namespace CurvedUI {
public class CUI_CameraController : MonoBehaviour {

    public static CUI_CameraController instance;

    [SerializeField]
    float rotationMargin = 25f;

    [SerializeField]
    bool runInEditorOnly = true;

    [SerializeField]
    Transform CameraObject;

    void Awake()
    {
        instance = this;
    }
}
}
