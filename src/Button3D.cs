/*
 * A 3D button that reacts to gaze and clicks. When the pointer enters or leaves, the emission
 * color switches between gazedColor and normalColor. A local click moves the button back 0.02
 * units along its forward axis, plays its sound, fires the serialized click event and reports the
 * press to ButtonManager under buttonID. Presses that arrive from the network come in through
 * OnRemoteClick, which plays the same animation but passes the value to the overridable SetOption.
 * Awake needs a Renderer and an AudioSource on this object. Start registers with
 * ButtonManager.instance, which must already exist.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using UnityEngine.Events;

public class Button3D : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IRemoteButton
{
    [Serializable]
    public class Button3DClickedEvent : UnityEvent { }

    [SerializeField]
    private Button3DClickedEvent m_OnClick = new Button3DClickedEvent();
    public int buttonID;
    public Color normalColor;
    public Color gazedColor;
    [HideInInspector]
    public Material myMaterial;
    [HideInInspector]
    public bool isGazed;
    protected AudioSource audioSource;
    bool isClicked;
    Vector3 originalPos;

    private void Awake()
    {
        // Reading Renderer.material gives this object its own material instance, so changing the
        // emission color does not affect other buttons that share the material.
        myMaterial = GetComponent<Renderer>().material;
        audioSource = GetComponent<AudioSource>();
        SetGaze(false);
    }

    private void Start()
    {
        ButtonManager.instance.RegisterButton(buttonID, this);
        // The world position is stored once, here. Both animations return the button to it, so a
        // button moved after Start snaps back to this spot on its next press.
        originalPos = transform.position;
    }

    public void SetGaze(bool gaze)
    {
        isGazed = gaze;
        if (gaze)
        {
            myMaterial.SetColor("_EmissionColor", gazedColor);
        }
        else
        {
            myMaterial.SetColor("_EmissionColor", normalColor);
        }
    }

    public void SetNormalColor(Color normal)
    {
        normalColor = normal;
    }

    IEnumerator OnClickAnimation()
    {
        Vector3 depressedPos = originalPos - transform.forward * 0.02f;
        LeanTween.move(gameObject, depressedPos, 0.1f);
        // Waiting 0.2 s lets the 0.1 s press tween finish before the sound and event fire.
        yield return new WaitForSeconds(0.2f);
        audioSource.Play();

        if (m_OnClick != null)
        {
            m_OnClick.Invoke();
        }

        SendButtonClick();

        yield return new WaitForSeconds(0.1f);
        LeanTween.move(gameObject, originalPos, 0.1f);
        yield return new WaitForSeconds(0.1f);
        // The whole sequence takes about 0.4 s (0.2 + 0.1 + 0.1). OnClick ignores any click until
        // this flag is cleared.
        isClicked = false;
    }


    /// <summary>
    /// Remote presses do not use the isClicked guard, do not fire m_OnClick and do not call
    /// SendButtonClick, so a press received from the network is not sent back out.
    /// </summary>
    protected IEnumerator OnAfterClickAnimation(int option)
    {
        Vector3 depressedPos = originalPos - transform.forward * 0.02f;
        LeanTween.move(gameObject, depressedPos, 0.1f);
        yield return new WaitForSeconds(0.2f);
        audioSource.Play();

        SetOption(option);

        yield return new WaitForSeconds(0.1f);
        LeanTween.move(gameObject, originalPos, 0.1f);
    }

    public virtual void OnRemoteClick(int option)
    {
        StartCoroutine(OnAfterClickAnimation(option));
    }

    public virtual void SetOption(int option)
    {
        Debug.Log(" button3d SetOption "+ option);
    }

    public virtual void SendButtonClick()
    {
        // The base class always sends 0 as the value. The toggle subclasses override this with an
        // empty body.
        ButtonManager.instance.SendButtonClicked(buttonID, 0);
    }





    private void OnDisable()
    {
        // Deactivating the GameObject stops its coroutines before they reach the final reset.
        // Clearing the flag here stops the button staying locked.
        isClicked = false;
    }

    // Update is called once per frame
    void Update()
    {

    }


    public virtual void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        SetGaze(true);
    }

    public virtual void OnPointerExit(PointerEventData eventData)
    {
        SetGaze(false);
    }

    public void OnClick()
    {
        // This flag throws away repeated clicks while an animation is still running.
        if (isClicked)
            return;
        isClicked = true;
        StartCoroutine(OnClickAnimation());

    }
}
