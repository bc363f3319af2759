/// <summary>
/// The chosen studio/video layout: studioSettingIndex is the index the settings dropdown shows and
/// SetVideoIndex changes. instance always exists.
/// </summary>
public class StreamSettingManager
{
    private static StreamSettingManager _instance;

    public static StreamSettingManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new StreamSettingManager();
            }
            return _instance;
        }
    }

    public int studioSettingIndex;

    public void SetVideoIndex(int index)
    {
        studioSettingIndex = index;
    }
}
