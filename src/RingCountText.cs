/*
 * Shows the total ring count once at start, and refreshes the collected count from the drone
 * mission state whenever a Collectable raises OnRingCollected.
 */
using UnityEngine;
using UnityEngine.UI;

public class RingCountText : MonoBehaviour
{
    [SerializeField]
    private Text ringText;
    [SerializeField]
    private Text totalRingText;

    // Start is called before the first frame update
    void Start()
    {
        // Read only once, so later changes to totalRingCount are not shown.
        totalRingText.text = ClientARObjectManager.instance.totalRingCount.ToString();
        Collectable.OnRingCollected += OnRingDestroy;
    }

    private void OnDestroy()
    {
        Collectable.OnRingCollected -= OnRingDestroy;
    }
    private void OnRingDestroy(Collectable collectable)
    {
        ringText.text = GameStateManager.instace.droneMissionState.ringsCollected.ToString();
    }
}
