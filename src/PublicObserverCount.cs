/*
 * Shows the observer count on two labels and hides the badge when the count is zero or the local
 * player is a public observer. It subscribes to SmartfoxManager.observerCountChanged and applies
 * GameManager.observerCount at once, so the display is right before the first change event
 * arrives.
 */
using UnityEngine;
using TMPro;

public class PublicObserverCount : MonoBehaviour
{
    [SerializeField]
    private GameObject observerCountObject;
    [SerializeField]
    private TMP_Text observerCountText;
    [SerializeField]
    private TMP_Text observerCountTextFront;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.observerCountChanged += OnObserverLeftRight;
        OnObserverLeftRight(GameManager.observerCount);
    }

    void OnDestroy()
    {
        SmartfoxManager.observerCountChanged -= OnObserverLeftRight;
    }

    void OnObserverLeftRight(int observerCount)
    {
        // Public observers never see the badge, and their labels are not updated.
        if(GameManager.playerType == CrewRole.PUBLIC_OBSERVER){
            observerCountObject.SetActive(false);
            return;
        }
        observerCountText.text = observerCount.ToString();
        observerCountTextFront.text = observerCount.ToString();
        if(observerCount > 0)
        {
            observerCountObject.SetActive(true);
        }
        else
        {
            observerCountObject.SetActive(false);
        }
    }
}
