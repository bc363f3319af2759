using System;
using UnityEngine;

/// <summary>
/// Keeps where the floating XR window sits: medium is the spot it returns to, saved when the user
/// lets go of its handle. onCircleViewChanged tells the windows to go back to that spot; it starts
/// with an empty handler so it can be raised with no listener. Instance always exists.
/// </summary>
public class ViewPositionManager
{
    private static ViewPositionManager instance;

    public static ViewPositionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ViewPositionManager();
            }
            return instance;
        }
    }

    public Vector3 medium;

    public event Action onCircleViewChanged = delegate { };

    public void SetMediumPosition(Vector3 position)
    {
        medium = position;
    }
}
