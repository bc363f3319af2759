/*
 * Base for menu entries, holding the item kind, lookup key and a Clicked event.
 */
using UnityEngine;

namespace JsonUI{
public class MenuItem : MonoBehaviour
{
    public MenuItemType type;
    public string key;

    protected string displayText;

    public void NotifyClicked()
    {
        Clicked?.Invoke(this);
    }

    public event System.Action<MenuItem> Clicked = (arg0) =>{};
}
}
