using Sfs2X.Entities.Data;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JsonUI
{
    /// <summary>
    /// menu item for main menu 
    /// </summary>
    public class SelectionItem : MenuItem
    {
        [SerializeField]
        TMP_Text selectItemText;
        [SerializeField]
        Toggle toggleItem;
        [SerializeField]
        string selectedOption;
        List<Toggle> toggleList = new List<Toggle>();
        List<string> optionsList = new List<string>();
        bool needToCheck = false;

        /// <summary>
        /// The server-side option list builds one toggle per entry. An empty array returns before
        /// anything is set, so even the label text stays unchanged.
        /// </summary>
        public void Init(string _selectText, ISFSArray jsonArray)   /// used for multi selection
        {
            if (jsonArray.Count <= 0)
            {
                return;
            }
            selectItemText.text = _selectText;
            // The serialized toggle is reused as the first option, and clones of it become the
            // rest. So optionsList[i] always matches toggleList[i].
            string firstItem = jsonArray.GetUtfString(0);
            toggleList.Add(toggleItem);
            optionsList.Add(firstItem);

            for (int i = 1; i < jsonArray.Count; i++)
            {
                // Clone before the template gets its listeners and EventTrigger, so the clones do
                // not inherit the template's copies on top of their own.
                Toggle optionToggle = Instantiate(toggleItem, transform);
                string option = jsonArray.GetUtfString(i);
                SetOptionComponent(optionToggle, option);
                toggleList.Add(optionToggle);
                optionsList.Add(option);
            }

            // The template is wired last for the same reason: wiring it earlier would copy its
            // handlers into every clone.
            SetOptionComponent(toggleItem, firstItem);
        }

        void SetOptionComponent(Toggle optionToggle, string option)
        {
            optionToggle.GetComponentInChildren<TMP_Text>().text = option;
            optionToggle.onValueChanged.AddListener(CheckBoxSelected);
            var trigger = optionToggle.gameObject.AddComponent<EventTrigger>();  //// check pointer detail for click
            // A pointer press marks the value change of the click that follows as user-made. Changes
            // from SetCurrentOption come without a press and are not reported back.
            trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, () => { OnClicked(); }));
        }

        void OnClicked()
        {
            Debug.Log("On clicked");
            needToCheck = true;
        }


        /// <summary>
        /// Every toggle shares this handler, so turning one on or off reports the whole set through
        /// NotifyClicked.
        /// </summary>
        void CheckBoxSelected(bool value)
        {
            CheckSelectedOption();
        }


        void CheckSelectedOption()
        {
            Debug.Log("CheckSelectedOption ");
            if (needToCheck)
            {
                // The flag is cleared before reporting, so one click produces at most one report.
                needToCheck = false;
                NotifyClicked();
            }
        }

        /// <summary>
        /// Returns the checked options in list order, not in click order. If nothing is checked,
        /// the array is empty.
        /// </summary>
        public ISFSArray GetCurrentOption()  //// used for multicheck options
        {
            ISFSArray isfsArray = new SFSArray();
            for (int i = 0; i < toggleList.Count; i++)
            {
                if (toggleList[i].isOn)
                {
                    isfsArray.AddUtfString(optionsList[i]);
                }
            }
            return isfsArray;
        }

        /// <summary>
        /// Clear everything first, then check only the listed names. Names not in the option list
        /// are ignored. With duplicate names, only the first match is checked.
        /// </summary>
        public void SetCurrentOption(ISFSArray jsonArray)   //// set from server . no onvalue change call
        {
            // Dropping a pending click flag keeps these programmatic isOn changes from being sent
            // back to the server as user edits.
            needToCheck = false;
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].isOn = false;
            }
            for (int i = 0; i < jsonArray.Count; i++)
            {
                string optionin = jsonArray.GetUtfString(i);
                int pos = optionsList.IndexOf(optionin);
                if (pos != -1)
                {
                    toggleList[pos].isOn = true;
                }
            }
        }
    }
}
