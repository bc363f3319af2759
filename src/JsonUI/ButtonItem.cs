/*
 * Displays one menu button that works as an on/off toggle. Load sets its label, and the background
 * image uses one of two serialized colors chosen by isClicked. SetClicked applies a state without
 * raising Clicked, while OnClicked flips the state and then notifies listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JsonUI
{
    public class ButtonItem : MenuItem
    {
        [SerializeField]
        Color normalColor = new Color32(149, 210, 221, 255);
        [SerializeField]
        Color selectedColor = new Color32(241, 185, 0, 255);
        [SerializeField]
        TMP_Text buttonText;
        [SerializeField]
        Image buttonImage;
        /// <summary>
        /// Listeners of Clicked read this field to learn the new state, so it must already be
        /// updated when NotifyClicked runs.
        /// </summary>
        public bool isClicked;
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Load(string buttonName)
        {
            buttonText.text = buttonName;
        }

        public void SetClicked(bool clicked)
        {
            // No NotifyClicked here, so a state pushed in from outside is only shown and is never
            // reported back to listeners.
            isClicked = clicked;
            UpdateUI();
        }

        void UpdateUI()
        {
            if (isClicked)
            {
                buttonImage.color = selectedColor;
            }
            else
            {
                buttonImage.color = normalColor;
            }
        }

        public void OnClicked()
        {
            // Flipping before notifying lets a listener read the post-click state: false becomes
            // true, the image turns selectedColor, and the listener sees true.
            isClicked = !isClicked;
            UpdateUI();
            NotifyClicked();
        }
    }
}
