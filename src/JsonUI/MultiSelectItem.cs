/*
 * Displays a titled group of toggles, one per option string, and reports only changes a user makes
 * by pointer. Populate reuses the template toggle for the first option and clones it for the rest.
 * A pointer press sets a flag, and the next value change consumes that flag and raises Clicked.
 * GetSelectedOptions and SetSelectedOptions convert between the toggles and an array of option
 * strings.
 */
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JsonUI{
    public class MultiSelectItem : MenuItem
    {

        [SerializeField]
        TMP_Text selectItemText;
        [SerializeField]
        Toggle toggleItem;
        /// <summary>
        /// Parallel to toggleValueList: index i of one pairs with index i of the other.
        /// </summary>
        List<Toggle> toggleList = new List<Toggle>();
        List<string> toggleValueList = new List<string>();
        [SerializeField]
        string selectedOption;
        /// <summary>
        /// Set on pointer down and cleared after one notification, so a change made from code
        /// raises no Clicked.
        /// </summary>
        bool currentValueChanged;
        
        public void Populate(string title,ISFSArray modes){
            selectItemText.text = title;
            string mode = modes.GetUtfString(0);
            // Expects at least one mode. The template toggle itself stands for mode 0.
            toggleList.Add(toggleItem);
            toggleValueList.Add(mode);
            for(int i = 1;i < modes.Count;i++){
                Toggle toggle = Instantiate(toggleItem,transform);
                string modeItem = modes.GetUtfString(i);
                SetItemToggle(toggle,modeItem);
                toggleList.Add(toggle);
                toggleValueList.Add(modeItem);
            }
            // The template is set up last, so the clones are made before it gains its EventTrigger
            // and listener, and each toggle ends up with exactly one of each.
            SetItemToggle(toggleItem,mode);
        }

        private void SetItemToggle(Toggle toggle,string value){
            toggle.GetComponentInChildren<TMP_Text>().text = value;
            toggle.onValueChanged.AddListener((arg0)=>{ CheckSelectedOption(); });
            var trigger = toggle.gameObject.AddComponent<EventTrigger>();
            trigger.triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerDown, OnClicked));
        }

        private void OnClicked(){
            Debug.Log("On clicked");
            currentValueChanged = true;
        }

        void CheckSelectedOption(){
            Debug.Log("CheckSelectedOption ");
            // Example: a user press sets the flag, the toggle's value then changes, and this
            // clears the flag and notifies once.
            if(currentValueChanged == true){
                currentValueChanged = false;
                NotifyClicked();
                return;
            }
        }

        public ISFSArray GetSelectedOptions(){
            ISFSArray array = new SFSArray();

            for(int i = 0;i < toggleList.Count;i++){
                if(toggleList[i].isOn){
                    array.AddUtfString(toggleValueList[i]);
                }
            }

            return array;
        }

        public void SetSelectedOptions(ISFSArray values){

            // Clearing the flag before setting isOn keeps these programmatic changes from
            // notifying.
            currentValueChanged = false;
            for(int i = 0;i < toggleList.Count;i++){
                toggleList[i].isOn = false;
            }
            for(int i = 0;i < values.Count;i++){
                string value = values.GetUtfString(i);
                // A value not among the options is skipped, and a repeated value just sets the
                // same toggle on again.
                int index = toggleValueList.IndexOf(value);
                if(index != -1){
                    toggleList[index].isOn = true;
                }
            }

        }
    }
}
