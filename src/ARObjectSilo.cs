using UnityEngine;

public class ARObjectSilo : MonoBehaviour
{

    [SerializeField]
    GameObject energyBall;
    [SerializeField]
    Transform startPosition;

    private float currentTime;
    private ARObject arObject;


    // Use this for initialization
    void Start()
    {
        arObject = GetComponent<ARObject>();
    }

    // Update is called once per frame
    void Update()
    {
        // The silo is idle until onboarding is done and while the mission is completed.
        if (GameManager.IS_ONBOARDING_COMPLETED && !GameStateManager.instace.isMissionCompleted)
        {
            currentTime -= Time.deltaTime;
            // The silo fires when the player is within detection_distance, or for the room's
            // attack_cooldown_time after the silo takes damage.
            if ((Vector3.Distance(transform.position, CockpitLoader.instance.virtualCamera.transform.position) < arObject.detection_distance)
                || (arObject.health < 100 && Time.time - arObject.hitTimeStamp < GameManager.attack_cooldown))
            {
                if (SmartfoxManager.instance.isTakeOff && currentTime < 0)
                {
                    // The cooldown is fire_rate plus up to one random second, so nearby silos do
                    // not fire in step.
                    currentTime = (arObject.fire_rate + UnityEngine.Random.Range(0, 1.0f));
                    ClientARObjectManager.instance.FireEnegyBall(this.startPosition.position, this.startPosition.rotation);
                }
            }
        }
    }
}
