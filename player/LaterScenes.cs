using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneBuilder;

public static partial class Scenes
{
    /// <summary>The scenes after sign-in: the mission rooms, the cockpit, the control room and the AR menu.</summary>
    static void RegisterLater()
    {
        foreach (var name in new[] { "mission2d", "mission", "BriefingRoomAR", "cockpit", "ControlRoom", "MenuAR" })
            SceneManager.Register(name, () => { Add<CameraController>("CameraRig"); Add<AvatarManager>("AvatarManager").Fill(); });
    }
}
