/*
 * Builds and keeps up to date a scrollable menu from the shared static menuSFSO, whose "items"
 * array holds entries with "id", "type", "text", "options" and "state". UpdateUI runs at Start and
 * on each MenuUpdated event from the room-variable handler. It rebuilds every item when the title
 * changes and otherwise creates or refreshes items by id. When a user clicks an item, the new
 * state is written into the matching entry of menuSFSO in place and the handler is asked to send
 * the room variable. The menu button or the activate action shows or hides the panel, except for a
 * non-pilot mirror client.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine.UI;
using Network;
using UnityEngine.InputSystem;

namespace JsonUI
{
    public class Menu : MonoBehaviour
    {
        [SerializeField]
        GameObject menuObject;
        [SerializeField]
        Transform menuParent;
        [SerializeField]
        ScrollRect scrollRect;
        [SerializeField]
        ButtonItem buttonPrefab;
        [SerializeField]
        SelectionItem singelSelectionPrefab;
        [SerializeField]
        SelectionItem multiSelectionPrefab;
        /// <summary>
        /// Shared by every Menu instance. UpdateUI does nothing while it is null.
        /// </summary>
        public static ISFSObject menuSFSO;
        /// <summary>
        /// Maps each item "id" to its spawned UI object, so a later update refreshes that object
        /// instead of spawning a duplicate.
        /// </summary>
        public Dictionary<string, MenuItem> menuItems = new Dictionary<string, MenuItem>();
        /// <summary>
        /// Static, so the open/closed state is shared across instances. OpenMenu toggles it rather
        /// than setting it.
        /// </summary>
        public static bool menuEnabled;
        private MenuRoomVariableHandler menuHandler;
        private UnityEngine.XR.InputDevice leftController;
        public InputActionReference activateButton;
        /// <summary>
        /// Starts empty, so the first non-null menu with any title takes the rebuild path.
        /// </summary>
        private string currentTitle = "";
        private bool needOpen = false;
        private bool isInit = false;
        void Start()
        {
            UpdateUI();
            menuHandler = (MenuRoomVariableHandler)RoomVariableRouter.Instance.GetHandler<MenuRoomVariableHandler>();
            // Start subscribes to these two events and OnDestroy unsubscribes from them, so the
            // handler and the input action keep no reference to a destroyed menu.
            menuHandler.MenuUpdated += UpdateUI;
            activateButton.action.started += MenuPressed;

        }

        void OnDestroy()
        {
            menuHandler.MenuUpdated -= UpdateUI;
            activateButton.action.started -= MenuPressed;
        }

        void OpenMenu()
        {
            menuEnabled = !menuEnabled;
            menuObject.SetActive(menuEnabled);
            if (menuEnabled)
            {
                // Forces the layout to be computed right after activation, so the first frame
                // shows the items correctly laid out.
                LayoutRebuilder.ForceRebuildLayoutImmediate(menuParent.GetComponent<RectTransform>());
            }
            Debug.Log("mode  " + DualCockpitController.mode);
            // The hands are hidden or shown only when the mode is anything other than "1". In mode
            // "1" they are left as they are.
            if (DualCockpitController.mode != "1")
            {
                XRManager.Instance.HideHand(menuEnabled);
            }
        }

        private void MenuPressed(InputAction.CallbackContext obj)
        {
            Debug.Log("menu pressed");
            // A mirror client that is not the pilot cockpit ignores menu input. Update applies the
            // same check to the XR menu button.
            if (!HandRaiseController.isPilotCockpit && GameManager.isMirror)
            {
                return;
            }
            OpenMenu();
        }

        void Update()
        {
            if (!HandRaiseController.isPilotCockpit && GameManager.isMirror)
            {
                return;
            }
            if (XRManager.Instance.GetButtonDown(XRManager.ControllerButton.Menu))
                OpenMenu();

            Vector2 scrollSpeed = Vector2.zero;


            scrollSpeed.x = 0;
            scrollRect.velocity = scrollSpeed * 200;

            bool dialogInputPressed = Input.GetKeyDown(KeyCode.Alpha2);
        }

        void UpdateUI()
        {
            if (menuSFSO == null)
            {
                return;
            }
            string title = menuSFSO.GetUtfString("title");
            ISFSArray sfsa;
            // A new title means a different menu, so all existing items are destroyed and the
            // dictionary is cleared. Items of the same title are kept and refreshed.
            if (currentTitle != title)
            {
                Debug.Log("creating menu" + title);
                currentTitle = title;
                foreach (var item in menuItems.Values)
                {
                    Destroy(item.gameObject);
                }
                menuItems.Clear();
            }
            // Ids already present are updated and new ids are created. An id that repeats inside
            // one array is created once and then updated by its later entry. Items missing from
            // the array are not removed.
            sfsa = menuSFSO.GetSFSArray("items");
            if (sfsa != null)
            {
                for (int i = 0; i < sfsa.Count; i++)
                {
                    var item = sfsa.GetSFSObject(i);
                    var key = item.GetUtfString("id");

                    if (menuItems.ContainsKey(key))
                    {
                        UpdateItem(key, item);
                    }
                    else
                    {
                        CreateItem(key, item);
                    }
                }

            }
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public MenuItem GetMenuItem(string key)
        {
            if (menuItems.ContainsKey(key))
            {
                return menuItems[key];
            }
            return null;
        }

        private void UpdateItem(string key, ISFSObject item)
        {
            // Both selection kinds take their state as an array. Buttons take it as a string.
            if (menuItems[key].type == MenuItemType.MUltiSelect || menuItems[key].type == MenuItemType.SingleSelect)
            {
                var options = item.GetSFSArray("state");
                ((SelectionItem)menuItems[key]).SetCurrentOption(options);

            }
            else if (menuItems[key].type == MenuItemType.Button)
            {
                // Any "state" other than exactly "Clicked", including a missing one, shows the
                // button as not clicked. The label is also reloaded on every update.
                bool state = item.GetUtfString("state") == "Clicked";
                ButtonItem button = ((ButtonItem)menuItems[key]);
                button.SetClicked(state);
                button.Load(item.GetUtfString("text"));
            }
        }

        private void CreateItem(string key, ISFSObject item)
        {
            // An entry with no "type", or with a type other than "button" or "select", gets no UI
            // object and stays absent from menuItems, so each later update tries to create it
            // again.
            if (item.ContainsKey("type"))
            {
                var type = item.GetUtfString("type");
                if (type == "button")
                {
                    CreateButtonItem(key, item);
                }
                if (type == "select")
                {
                    CreateSelectionItem(key, item);
                }
            }
        }

        private void CreateButtonItem(string key, ISFSObject item)
        {
            var menuItem = Instantiate(buttonPrefab, menuParent);
            menuItem.type = MenuItemType.Button;
            menuItem.key = key;
            var text = item.GetUtfString("text");
            menuItem.Load(text);
            menuItem.Clicked += ButtonItemOnAction;
            // Add throws on a duplicate key. UpdateUI avoids this by checking ContainsKey first.
            menuItems.Add(key, menuItem);

        }

        private void ButtonItemOnAction(MenuItem item)
        {

            Sfs2X.Entities.Data.ISFSObject itemSFSO = FindMenuItemSFSO(item.key);
            // Encodes the button state the same way UpdateItem decodes it: "Clicked" or an empty
            // string.
            var state = ((ButtonItem)item).isClicked ? "Clicked" : "";

            if (itemSFSO != null)
            {
                itemSFSO.PutUtfString("state", state);
            }
            // The room variable is sent even if no entry matched the key, in which case menuSFSO
            // is sent unchanged.
            menuHandler.SendRoomVariable();
        }

        private void CreateSelectionItem(string key, ISFSObject item)
        {
            bool isMultiple = false;
            // "multiple" is optional. When it is absent, the single-selection prefab is used.
            if (item.ContainsKey("multiple"))
            {
                isMultiple = item.GetBool("multiple");
            }
            SelectionItem menuItem;
            if (isMultiple)
            {
                menuItem = Instantiate(multiSelectionPrefab, menuParent);
                menuItem.type = MenuItemType.MUltiSelect;
            }
            else
            {
                menuItem = Instantiate(singelSelectionPrefab, menuParent);
                menuItem.type = MenuItemType.SingleSelect;

            }
            menuItem.key = key;
            var text = item.GetUtfString("text");
            var options = item.GetSFSArray("options");
            menuItem.Init(text, options);
            menuItem.Clicked += SelectionItemOnAction;
            menuItems.Add(key, menuItem);
            // Applies the entry's initial "state" right away. UpdateItem reads menuItems[key], so
            // this call must come after the Add.
            UpdateItem(key, item);
        }

        /// <summary>
        /// Scans menuSFSO's "items" in order and returns the first entry whose "id" equals key, or
        /// null if there is none. It expects menuSFSO and its "items" array to exist.
        /// </summary>
        Sfs2X.Entities.Data.ISFSObject FindMenuItemSFSO(string key)
        {

            var items = menuSFSO.GetSFSArray("items");
            Sfs2X.Entities.Data.ISFSObject itemSFSO = null;
            for (int i = 0; i < items.Count; i++)
            {

                itemSFSO = items.GetSFSObject(i);
                if (itemSFSO.GetUtfString("id") == key)
                {
                    return itemSFSO;
                }

            }
            return null;
        }

        private void SelectionItemOnAction(MenuItem item)
        {
            Sfs2X.Entities.Data.ISFSObject itemSFSO = FindMenuItemSFSO(item.key);
            // The selection's current options become the entry's "state" array, the same field
            // UpdateItem reads back into the item.
            Sfs2X.Entities.Data.ISFSArray state = ((SelectionItem)item).GetCurrentOption();

            if (itemSFSO != null)
            {
                itemSFSO.PutSFSArray("state", state);
            }
            menuHandler.SendRoomVariable();
        }
    }
}
