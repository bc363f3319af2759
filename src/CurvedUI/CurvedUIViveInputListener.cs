/*
 * Declares two event delegates and an argument struct that carries a controller index, button
 * pressure and touchpad axis.
 */
using UnityEngine;

namespace CurvedUI
{
    public delegate void ViveEvent(object sender);
    public delegate void ViveInputEvent(object sender, ViveInputArgs e);

    public struct ViveInputArgs
    {
        public uint controllerIndex;
        public float buttonPressure;
        public Vector2 touchpadAxis;
    }
}
