/// <summary>
/// Static haptic entry points, one per feedback kind, plus variants taking two or three floats; as
/// written, each method returns at once without doing anything.
/// </summary>
public class Haptics
{
    public static void PlaySelection()
    {
    }

    public static void PlayLight()
    {
    }

    public static void PlayMedium()
    {
    }

    public static void PlayHeavy()
    {
    }

    public static void PlaySuccess()
    {
    }

    public static void PlayWarning()
    {
    }

    public static void PlayFailure()
    {
    }

    public static void PlayRigid()
    {
    }

    public static void PlaySoft()
    {
    }

    public static void PlayPattern()
    {
    }

    public static void PlayCancel()
    {
    }

    public static void PlayCustomTriple(float x, float y, float z)
    {
    }

    public static void PlayIntensityPair(float x, float y)
    {
    }

    public static void PlayDurationPair(float x, float y)
    {
    }

    public static void PlayDefault()
    {
    }
}
