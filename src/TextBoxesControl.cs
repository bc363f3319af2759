/*
 * Mirrors the server's text box list into at most six TextBoxDisplay children keyed by id. Start
 * gets the TextboxesHandler from RoomVariableRouter, subscribes to TextboxesUpdated and applies
 * any state already present. Each update walks the texts array, updating known ids and creating
 * new ones while fewer than six exist. Pressing T sends the text boxes through the handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

public class TextBoxesControl : MonoBehaviour
{
    [SerializeField] TextBoxDisplay textboxPrefab;

    Network.TextboxesHandler client;

    Dictionary<string, TextBoxDisplay> boxes = new Dictionary<string, TextBoxDisplay>();

    // Start is called before the first frame update
    void Start()
    {
        client = (Network.TextboxesHandler)Network.RoomVariableRouter.Instance.GetHandler<Network.TextboxesHandler>();
        client.TextboxesUpdated += OnRoomVariableUpdated;
       

        if (client.Textboxes != null)
        {
            // Applying existing state covers a room variable that arrived before this component
            // started.
            OnRoomVariableUpdated();
        }

    }

    private void OnDestroy()
    {
        client.TextboxesUpdated -= OnRoomVariableUpdated;
       
    }


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.T))
        {
            client.SendTextboxes();
        }
       
    }

    void OnRoomVariableUpdated()
    {
        ISFSArray textboxes = client.Textboxes.GetSFSArray("texts");


        if (textboxes == null)
        {
            return;
        }

        for (int i = 0; i < textboxes.Count; i++)
        {
            ISFSObject state = textboxes.GetSFSObject(i);

            string id = state.GetUtfString("id");
            if (boxes.ContainsKey(id))
            {
                UpdateTextBox(boxes[id], state);
            }
            else if (boxes.Count < 6)
            {
                AddTextBox(id, state);
            }
        }
    }

    void AddTextBox(string key, ISFSObject state)
    {
        TextBoxDisplay c = Instantiate(textboxPrefab, this.transform);
        // Load captures the prefab's scale before the first UpdateTextBox multiplies it.
        c.Load();

        boxes.Add(key, c);

        UpdateTextBox(c, state);
    }

    void UpdateTextBox(TextBoxDisplay component, ISFSObject state)
    {
        
        string text = state.GetUtfString("text");
        float textScale = SfsHelpers.GetObjectFloat(state, "scale");
        component.UpdateTextBox(text, textScale);

        bool isEnabled = state.GetBool("enabled");
        component.gameObject.SetActive(isEnabled);

        ISFSArray arr = state.GetSFSArray("position");
        float x = SfsHelpers.GetFloat(arr, 0);
        float y = SfsHelpers.GetFloat(arr, 1);
        float z = SfsHelpers.GetFloat(arr, 2);

        // 1.5 is added to the server y before the vector is built, so a server y of 0 passes 1.5.
        component.transform.localPosition = SfsHelpers.CreateVectorFloat(x, 1.5f + y, z);

        if (state.GetBool("lookAt"))
        {
            // When lookAt is set, the box turns toward this controller and the rotation array is
            // not read.
            component.transform.LookAt(this.transform);
        }
        else
        {
            ISFSArray arr2 = state.GetSFSArray("rotation");

            float rx = SfsHelpers.GetFloat(arr2, 0);
            float ry = SfsHelpers.GetFloat(arr2, 1);
            float rz = SfsHelpers.GetFloat(arr2, 2);

            component.transform.localEulerAngles = new Vector3(rx, ry, rz);
        }
    }

    
}
