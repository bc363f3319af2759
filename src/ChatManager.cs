/*
 * Sets up the Sendbird chat client on Start and connects a user. Helper methods either create and
 * enter a new open channel or enter the one held in okOffice, and log the error code and message
 * when a callback reports an error.
 */
using UnityEngine;
using Sendbird.Chat;

public class ChatManager : MonoBehaviour
{

    SbOpenChannel myChannel;
    SbOpenChannel okOffice;

    // Start is called before the first frame update
    void Start()
    {
        SendbirdChat.Init(new SbInitParams("YOUR_SENDBIRD_APP_ID", SbLogLevel.Info, ""));

        SendbirdChat.Connect("demo_user", (user, error) =>
        {
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void CreateNewOpenChannel()
    {
        SbOpenChannelCreateParams createParams = new SbOpenChannelCreateParams();
        createParams.Name = "test";
        createParams.CustomType = "custom";

        // Entering the channel is nested in the create callback, so it runs only after the new
        // channel exists. On a create error the method logs and returns before myChannel is
        // assigned.
        SendbirdChat.OpenChannel.CreateChannel(createParams, (openChannel, error) =>
        {
            if (error != null)
            {
                Debug.Log(string.Format("ErrorCode:{0}\nErrorMessage:{1}", error.ErrorCode, error.ErrorMessage));
                return;
            }
            myChannel = openChannel;

            myChannel.Enter(error =>
            {
                if (error != null)
                {
                    Debug.Log(string.Format("ErrorCode:{0}\nErrorMessage:{1}", error.ErrorCode, error.ErrorMessage));
                    return;
                }
            });
        });
    }

    private void ConnectOkOfficeChannel()
    {
        okOffice.Enter(error =>
        {
            if (error != null)
            {
                Debug.Log(string.Format("ErrorCode:{0}\nErrorMessage:{1}", error.ErrorCode, error.ErrorMessage));
                return;
            }
        });
    }

    private void StartChatting()
    {

    }
}
