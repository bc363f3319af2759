/*
 * Represents a ring or pickup the player collects in sequence. Contact from an object tagged
 * Player counts only when its sequence equals GameStateManager.previousGeoFenceState and the
 * mission is not complete. Collecting hides it, advances that expected sequence by one and raises
 * the static OnRingCollected event. A solid collision, rather than a trigger pass, also damages
 * all four shield sides and shows a ring-hit warning. Highlight flashes the emission colour and
 * sequence label with LeanTween.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class Collectable : MonoBehaviour
{
    [SerializeField] GameObject rendererObject;
    [SerializeField] Color normalColor; 
    [SerializeField] Color highLightColor;
    public int type;
    public AudioClip collectClip, ringHitClip;
    public int objectId = 0, sequence;
    bool Collected = false;
    /// <summary>
    /// Raised with the ring after it is hidden and the sequence advanced. The empty delegate keeps
    /// the event from being null.
    /// </summary>
    public static event System.Action<Collectable> OnRingCollected = delegate { };
    public TMP_Text ringSequenceText;
    private Material material;

    void Start()
    {
        if(rendererObject != null)
        {
            material = rendererObject.GetComponent<Renderer>().material;
        }
    }
    #region Highlight
    public void Highlight()
    {
        if (rendererObject != null && gameObject.activeInHierarchy)
            StartCoroutine(HighLightRoutine());
    }
    /// <summary>
    /// Waits 1 s, fades to the highlight colour in 0.1 s, holds 2 s, then fades back over 1 s.
    /// </summary>
    IEnumerator HighLightRoutine()
    {
        yield return new WaitForSeconds(1);
        LeanTween.color(rendererObject, highLightColor, 0.1f).setOnUpdate(ApplyColourToAll);
        yield return new WaitForSeconds(2);
        LeanTween.color(rendererObject, normalColor,1).setOnUpdate(ApplyColourToAll);
    }
    /// <summary>
    /// Requires Start to have cached the material and ringSequenceText to be set.
    /// </summary>
    void ApplyColourToAll(Color newColor)
    {
        ringSequenceText.color = newColor;

        material.SetColor("_EmissionColor", newColor);
    }
    #endregion
    public void Collect()
    {
        Done();
        SoundManager.instance.PlayEfxAt(collectClip,transform.position);
    }
    /// <summary>
    /// Plays only the collect sound, for a ring another seat reported as passed; hiding it and
    /// advancing the sequence are left to ClientARObjectManager.
    /// </summary>
    public void CollectSound()
    {
        SoundManager.instance.PlayEfxAt(collectClip, transform.position);
    }
    /// <summary>
    /// Takes a ring another seat reported as passed out of the scene, without counting it again.
    /// </summary>
    public void DestroyObject()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Collected stops the trigger and collision paths from counting the same ring twice.
    /// </summary>
    void Done()
    {
        Collected = true;
        // With performance tracking on, every collected object except type 0 is reported.
        if (GameStateManager.IsPerformanceTracking && type != 0)
            RacingController.instance.SetTargetCount(objectId, sequence);
        gameObject.SetActive(false);
        GameStateManager.previousGeoFenceState++;
        OnRingCollected?.Invoke(this);
    }
    private void OnTriggerEnter(Collider other)
    {
        
        if (sequence != GameStateManager.previousGeoFenceState || GameStateManager.instace.isMissionCompleted)
            return;
        if (other.transform.tag == "Player")
        {
            if (!Collected)
            {
                Done();
                SoundManager.instance.PlayEfxAt(collectClip, transform.position);
            }
        }
    }
    /// <summary>
    /// Uses the same sequence gate as the trigger path, then plays the ring-hit sound instead of
    /// the collect sound.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {

        if (sequence != GameStateManager.previousGeoFenceState || GameStateManager.instace.isMissionCompleted)
            return;
        Debug.Log("collision " + collision.collider.name);
        if (collision.collider.transform.tag == "Player")
        {
            if (!Collected)
            {
                Done();
                SoundManager.instance.PlayEfxAt(ringHitClip, transform.position);
                RacingController.instance.SheildDamaged("front", 0.5f);
                RacingController.instance.SheildDamaged("back", 0.5f);
                RacingController.instance.SheildDamaged("left", 0.5f);
                RacingController.instance.SheildDamaged("right", 0.5f);
                WarningMessages.Instance.showWarningMessage(DroneEvent.RingHit);
            }
        }
    }
}
