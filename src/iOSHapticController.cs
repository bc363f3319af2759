/*
 * Keeps one instance of itself alive across scene loads, and gives it methods that each forward to
 * the matching static Haptics call.
 */
using UnityEngine;

public class iOSHapticController : MonoBehaviour
{
    public static iOSHapticController instance;
    /// <summary>
    /// The first object to wake claims instance and is kept across scene loads. A later copy
    /// destroys its whole GameObject, with any other components on it. When instance is already
    /// this object, nothing happens.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        { // first time enable called, make ourself to be the singleton
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        { // if enable called for other object and singleton already received, just destroy
            // Unity's Destroy takes effect at the end of the frame, so this copy may still run
            // callbacks until then.
            Destroy(this.gameObject);
        }
    }


    public void TriggerSelection()
    {
        Haptics.PlaySelection();
    }

    public void TriggerLight() 
    {
        Haptics.PlayLight();
    }

    public void TriggerMedium()
    {
        Haptics.PlayMedium();
    }
    public void TriggerSuccess()
    {
        Haptics.PlaySuccess();
    }
    public void TriggerWarning()
    {
        Haptics.PlayWarning();
    }

    public void TriggerFailure(){
        Haptics.PlayFailure();
    }

    public void TriggerRigid()
    {
        Haptics.PlayRigid();
    }

    public void TriggerSoft()
    {
        Haptics.PlaySoft();
    }

    public void TriggerPattern() 
    {
        Haptics.PlayPattern();
    }

    public void TriggerCancel()
    {
        Haptics.PlayCancel();
    }

    /// <summary>
    /// The arguments are passed on unchanged and in the same order, as in the other methods that
    /// take parameters.
    /// </summary>
    public void TriggerDurationPair(float x, float y) 
    {
        Haptics.PlayDurationPair(x, y);
    }

    public void TriggerCustomTriple(float x, float y, float z)
    {
        Haptics.PlayCustomTriple(x, y, z);
    }

    public void TriggerIntensityPair(float x, float y)
    {
        Haptics.PlayIntensityPair(x, y);
    }

    public void TriggerDefault()
    {
        Haptics.PlayDefault();
    }
}
