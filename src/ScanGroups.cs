/*
 * Builds the group menu from a prefab, one item per AddGroup call, stored in order. AutoFlight
 * passes each item's "info" index as its id, so a list index selects the matching item. Items are
 * labelled START or STOP. The close button hides the menu and broadcasts open=false through
 * "GroupList".
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class ScanGroups : MonoBehaviour
{
    [SerializeField] Transform parent;
    [SerializeField] StepGroupMenuItem itemPrefab;
    [SerializeField] private GameObject closeButton;

    public List<StepGroupMenuItem> groupItems;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.GetComponent<Button>().onClick.AddListener(CloseClicked);
    }

    public void Clear()
    {
        // Destroys every item's GameObject before emptying the list, so a rebuilt menu holds no
        // stale buttons.
        foreach (StepGroupMenuItem g in groupItems)
        {
            Destroy(g.gameObject);
        }
        groupItems.Clear();
        groupItems = new List<StepGroupMenuItem>();
    }

    public void AddGroup(int id, string title, int scan_step_status, System.Action<int> handler)
    {
        StepGroupMenuItem g = Instantiate(itemPrefab, parent);
        g.Load(id, title, scan_step_status, handler);
        groupItems.Add(g);
    }

    /// <summary>
    /// Resets every label first, so at most one item reads STOP.
    /// </summary>
    public void SetStartedByServer(int id)
    {
        ResetStarted();

        // id indexes the list directly and must lie between 0 and the item count minus one.
        groupItems[id].SetButtonText("STOP");
    }

    public void SetStopped(int id)
    {
        groupItems[id].SetButtonText("START");
    }
    public void ResetStarted()
    {
        for (int i = 0; i < groupItems.Count; i++)
        {
            groupItems[i].SetButtonText("START");
        }
    }

    private void CloseClicked()
    {
        
        gameObject.SetActive(false);

         ISFSObject sObj = new SFSObject();
       
        sObj.PutBool("open",false);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("GroupList", sObj);
    }
}
