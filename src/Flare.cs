using UnityEngine;

public class Flare : MonoBehaviour
{
    public Transform modelTrans;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Spins the model one full turn per second about its local Z axis.
        modelTrans.Rotate(Vector3.forward * Time.deltaTime * 360f);
    }
}
