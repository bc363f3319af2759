/*
 * Shows a labelled set of toggles built from an SFS array of option strings and tracks the one
 * chosen option. A pointer click sets needToCheck. The value-change handler reports a newly
 * turned-on option through NotifyClicked only while that flag is set. As a result, options applied
 * from the server with SetCurrentOption are never reported back.
 */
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
    public class SingleSelectItem : MenuItem
    {
        [SerializeField]
        TMP_Text selectItemText;
        [SerializeField]
        Toggle toggleItem;
        [SerializeField]
        string selectedOption;
        List<Toggle> toggleList = new List<Toggle>();
        List<string> optionsList = new List<string>();
        bool  needToCheck = false;  

        /// <summary>
        /// The label is set even for an empty array, which adds no toggles. The serialized toggle
        /// becomes the first option, with one clone for each further option. The template is set up
        /// last so that its added EventTrigger is not copied into each clone.
        /// </summary>
        public void Init(string _selectText, ISFSArray jsonArray) 
        {
            selectItemText.text = _selectText;
            if (jsonArray.Count <= 0)
            {
                return;
            }
        
            string firstItem = jsonArray.GetUtfString(0);
            toggleList.Add(toggleItem);
            optionsList.Add(firstItem);
          
            for (int i = 1; i < jsonArray.Count; i++)
            {
                Toggle optionToggle = Instantiate(toggleItem, transform);
                string option = jsonArray.GetUtfString(i);
                SetOptionComponent(optionToggle, option);
                toggleList.Add(optionToggle);
                optionsList.Add(option);
            }
          
            SetOptionComponent(toggleItem, firstItem);
        }
     
        void SetOptionComponent(Toggle optionToggle, string option)
        {
            optionToggle.GetComponentInChildren<TMP_Text>().text = option;
            // Only a toggle turning on reports; turning one off is ignored.
            optionToggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) { CheckSelectedOption(option); } });
            var trigger = optionToggle.gameObject.AddComponent<EventTrigger>();  //// check pointer detail for click
            trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerClick, () => { OnClicked(); }));
        }

        void OnClicked()
        {
            Debug.Log("On clicked");
            // The flag lets exactly one following turn-on through, and CheckSelectedOption clears
            // it again.
            needToCheck = true;
        }

        void CheckSelectedOption(string option)
        {
            Debug.Log("CheckSelectedOption ");
            if (needToCheck)
            {
                needToCheck = false;
                // Clicking the option that is already selected sends nothing.
                if (selectedOption != option)
                {
                    selectedOption = option;
                    NotifyClicked(); 
                }
            }
        }

        /// <summary>
        /// Returns the currently selected option. It is null until one is picked or set from the server.
        /// </summary>
        public string GetCurrentOption()
        {
            return selectedOption;
        }

        /// <summary>
        /// All toggles go off first, then each string found among the options turns its toggle on.
        /// Unknown strings are skipped, and if several match, the last one becomes selectedOption.
        /// With duplicate option names, only the first matching toggle is turned on. An empty array
        /// leaves selectedOption null.
        /// </summary>
        public void SetCurrentOption(ISFSArray jsonArray)   //// set from server . no onvalue change call
        {
            needToCheck = false;//// make sure already filtered by option selection
            selectedOption = null;
            for (int i = 0; i < toggleList.Count;i++)
            {
                toggleList[i].isOn = false;
            }
            for (int i =0; i< jsonArray.Count; i++)
            {
                string optionin = jsonArray.GetUtfString(i);
                int pos = optionsList.IndexOf(optionin);
                if (pos != -1)
                {
                    toggleList[pos].isOn = true;
                    selectedOption = optionin;
                }
            }
        }
    }
}
