/// <summary>
/// Records that the app's first load has finished (GameStateManager reports it one second after
/// it woke).
/// </summary>
public static class LoadingUtility
{
    public static bool isLoadDone;

    public static void SetLoadDone()
    {
        isLoadDone = true;
    }
}
