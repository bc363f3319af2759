using UnityEngine;

/// <summary>
/// The build's settings asset, assigned to MainMenu.settings in the scene. buildId identifies the
/// build to the backend: the version check sends it as "buildNo".
/// </summary>
public class RalveLixSettings : ScriptableObject
{
    public string buildId = "";
}
