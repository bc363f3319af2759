/*
 * Manages child Tab components. Init collects them, including inactive ones, gives each this
 * controller and its index as id, and runs once from whichever of OnEnable or Start comes first.
 * SwitchTo resets every tab to the normal sprite, highlights the chosen one and raises tabChanged;
 * NormalSwitchTo does the same without the event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TabControl : MonoBehaviour
{
    public Tab[] tabs;
    public event Action<int> tabChanged = delegate { };
    [SerializeField] Sprite tabNormalSprite = null;
    [SerializeField] Sprite tabHighlightSprite = null;

    int selected = 0;
    public int selectedTab { get { return selected; } }
    bool isInit = false;

    void Start()
    {
        if (!isInit)
            Init();
    }

    void Init()
    {
        isInit = true;
        tabs = GetComponentsInChildren<Tab>(true);
        for (int i = 0; i < tabs.Length; i++)
        {
            tabs[i].tabControl = this;
            tabs[i].id = i;
        }
    }

    void OnEnable()
    {
        if (!isInit)
            Init();
        // Gives input focus to the selected tab each time the control is enabled, so at least one
        // child Tab must exist.
        GameStateManager.instace.selectButton(tabs[selected].gameObject);
    }

    //This method is Init whole tab-list.(All Tab SetActive(False))
    //And SetActive targeted tab using tabHighlightSprite
    public void SwitchTo(int _id)
    {
        // Choosing the tab that is already selected does nothing, and an id at or past the tab
        // count is ignored.
        if (selected != _id && tabs != null && _id < tabs.Length)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].SetActive(false, tabNormalSprite);
            }
            tabs[_id].SetActive(true, tabHighlightSprite);
            // The event fires before selected changes, so handlers that read selectedTab still see
            // the previous tab.
            tabChanged(_id);
            selected = _id;
        }
    }

    public void NormalSwitchTo(int _id)
    {
        // Changes tabs the same way but without raising tabChanged, so listeners are not told of
        // the switch.
        if (selected != _id && tabs != null)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].SetActive(false, tabNormalSprite);
            }
            tabs[_id].SetActive(true, tabHighlightSprite);
            selected = _id;
        }
    }

}
