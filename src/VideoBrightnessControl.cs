/*
 * Shows and cycles the torch level through 0, 30, 60 and 100 with a matching sprite. Start listens
 * for the torchlevel room variable, wires the click only for roles other than the two observer
 * roles, and applies any value already present. A click advances the level locally, updates the
 * sprite and sends changeTorch with the new level. Room variable changes overwrite the level.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class VideoBrightnessControl : MonoBehaviour
{
    [SerializeField] Sprite torchSprite0;
    [SerializeField] Sprite torchSprite30;
    [SerializeField] Sprite torchSprite60;
    [SerializeField] Sprite torchSprite100;

    Image img;
    public int torchlevel = 0;
    // Start is called before the first frame update
    void Start()
    {
        img = GetComponent<Image>();
        Network.MessageDispatcher.Instance.AddRoomVarListener("torchlevel", OnTorchLevelChanged);
        // Observer roles see a disabled button that only follows the room variable.
        if (GameManager.playerType != CrewRole.OBSERVER && GameManager.playerType != CrewRole.PUBLIC_OBSERVER)
        {
            GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        }
        else
        {
            GetComponent<Button>().interactable = false;
        }

        RoomVariable torchRV = Network.MessageDispatcher.Instance.GetRoomVariable("torchlevel");
        if (torchRV != null)
        {
            OnTorchLevelChanged(torchRV);
        }
    }

    void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveRoomVarListener("torchlevel", OnTorchLevelChanged);
    }

    void OnButtonClicked()
    {
        // The cycle runs 0, 30, 60, 100 and back to 0; any other value, such as 45 from the
        // server, jumps to 100.
        if(torchlevel == 0)
        {
            torchlevel = 30;
        }
        else if(torchlevel == 30)
        {
            torchlevel = 60;
        }
        else if (torchlevel == 60)
        {
            torchlevel = 100;
        }
        else if (torchlevel == 100)
        {
            torchlevel = 0;
        }
        else
        {
            torchlevel = 100;
        }

        UpdateSprite();
        ISFSObject obj = new SFSObject();

        obj.PutInt("level", torchlevel);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("changeTorch", obj);
    }

    void OnTorchLevelChanged(RoomVariable rv)
    {
        torchlevel = rv.GetIntValue();
        UpdateSprite();
    }

    void UpdateSprite()
    {
        switch (torchlevel)
        {
            case 0:
                {
                    img.sprite = torchSprite0;
                    break;
                }
            case 30:
                {
                    img.sprite = torchSprite30;
                    break;
                }
            case 60:
                {
                    img.sprite = torchSprite60;
                    break;
                }
            case 100:
                {
                    img.sprite = torchSprite100;
                    break;
                }
            // Levels outside the four steps keep the last sprite shown.
            default:
                break;
        }
    }

}
