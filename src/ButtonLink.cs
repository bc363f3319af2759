/*
 * Holds a JsonUI.ButtonItem on a Unity component; nothing here assigns it.
 */
using UnityEngine;

public class ButtonLink : MonoBehaviour
{
    public JsonUI.ButtonItem item;
}
