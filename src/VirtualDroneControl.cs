/*
 * Draws one racer's floating label and moves it toward the positions held in its RemoteDroneData.
 * After each new target, Update interpolates position and rotation, refreshes the place text and
 * updates the distance to the next ring that DroneManager ranks on. The object is hidden after
 * five seconds without data.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VirtualDroneControl : MonoBehaviour
{
    [SerializeField] private SpriteRenderer bgRenderer;
    [SerializeField] private Color highLightColor;
    [SerializeField] private Color normalColor;
    

    public TMP_Text droneNameText;
    public TMP_Text dronePosText;
    public Renderer droneRenderer;
    
    [HideInInspector]
    public RemoteDroneData droneData;

    public void BlinkText()
    {
        if (!gameObject.activeSelf) return;//see it only when it's active, or it bugs
        StartCoroutine(Blink());
    }
    IEnumerator Blink()
    {
        // After a one-second delay the colours fade to the highlight in 0.1 s, hold for two
        // seconds, then fade back over one second.
        yield return new WaitForSeconds(1.0f);
        LeanTween.value(gameObject, normalColor, highLightColor, 0.1f).setOnUpdate(FadeTo);
        yield return new WaitForSeconds(2.0f);
        LeanTween.value(gameObject, highLightColor, normalColor, 1.0f).setOnUpdate(FadeTo);

    }

    void FadeTo(Color color)
    {
        droneNameText.color = color;
        dronePosText.color = color;
        bgRenderer.color = color;
    }

    void Update()
    {
        // Once the object is deactivated, Update stops running, so the label stays hidden until
        // something else activates it.
        if(Time.time - droneData.timeStamp > 5.0f)
        {
            gameObject.SetActive(false);

        }
        if(droneData.lerpTime <= 1.0f)
        {
            droneData.lerpTime += Time.deltaTime;
            // lerpTime runs from 0 past 1 in about a second, and Vector3.Lerp clamps t. The
            // rotation starts from the current rotation each frame, so it eases in rather than
            // moving linearly.
            this.transform.localPosition = Vector3.Lerp(droneData.StartPos, droneData.TargetPos, droneData.lerpTime);
            this.transform.localRotation = Quaternion.Lerp(this.transform.localRotation, droneData.TargetRot, droneData.lerpTime);
            dronePosText.text = droneData.pos.ToString();
            
            Collectable ring = ClientARObjectManager.instance.GetACollectable(droneData.sequence);
            if(ring != null)
            {
                droneData.ditanceToNextRing = Vector3.Distance(this.transform.localPosition, ring.transform.localPosition);
            }
        }
    }
}
