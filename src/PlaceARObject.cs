/*
 * Turns a left click on the video screen into actions in AR space. Input is handled only after
 * take-off, while the mission is not completed, in a game mode other than "3", and outside pilot
 * view. A press casts a ray from the main drone through the clicked point. A hit on the mask's
 * layers either adds a marker or raises PlaceARObjectPoint with the point in arParent's local
 * space. In video-focus mode the click is also sent to the server as panel-relative coordinates.
 */
using System;
using UnityEngine;
using Sfs2X.Entities.Data;

public class PlaceARObject : MonoBehaviour
{
    
    [SerializeField]
    private GameObject bulletPrefab;

    private Transform droneTransform;


    private Transform bulletTransform;

    private ARObject tempARObject;
    private float timer=0f;


    private bool isMouseDown;

    /// <summary>
    /// Stores the last ground hit in world space.
    /// </summary>
    private Vector3 point = Vector3.zero;





    void Start()
    {

        droneTransform = GameStateManager.instace.mainDrone;
        
    }




    /// <summary>
    /// Raised with the cursor in video-screen local space and the hit point in arParent local
    /// space. The empty default lets it be raised without a null check.
    /// </summary>
    public static event Action<Vector3,Vector3> PlaceARObjectPoint = delegate {};
    
    // Update is called once per frame
    void Update()
    {

        if(!SmartfoxManager.instance.isTakeOff  || GameStateManager.instace.isMissionCompleted || GameStateManager.gameMode == "3" || GameManager.isPilotView) return;
        

        if (Input.GetMouseButtonDown(0))
        {
            isMouseDown = true;
        }

        
        Vector3 cursor = Vector3.zero;
        

        if(isMouseDown){
        
            if(VideoScreenRect.Instance == null){
                // Returning here skips the reset at the end, so the press stays pending until a
                // VideoScreenRect exists.
                return;
            }
            
            Vector3 rayDirection = Vector3.zero;
            

            RectTransform videoScreenRect = VideoScreenRect.Instance.videoScreen;

            // Convert the position in the transfrom
    
            Vector2 localCursor = videoScreenRect.InverseTransformPoint( Input.mousePosition );
            cursor = localCursor;
            
            bool isHit = VideoScreenRect.Instance.isVideoScreenHit;

            Vector2 localCursor2 = VideoScreenRect.Instance.panel.InverseTransformPoint( Input.mousePosition );
            

            if(isHit)
            {
                if(videoScreenRect.rect.Contains( localCursor )){
                    
                        rayDirection = GameStateManager.instace.virtualCamera.GetComponent<Camera>().ScreenPointToRay(localCursor).direction;
                        Debug.Log(" PC hit" + localCursor);
                    
                }
            }

            if(MouseFuntionSelection.isVideofocusEnabled())
            {
                if(VideoScreenRect.Instance.panel.rect.Contains( localCursor2 )){
                    
                        // Dividing by half the panel size makes the edges map to −1 and 1 when the
                        // pivot is centred. For example, x 200 on an 800-wide panel gives 0.5.
                        float selectScreenLocalX = localCursor2.x / (VideoScreenRect.Instance.panel.rect.width * 0.5f);
                        float selectScreenLocalY = localCursor2.y / (VideoScreenRect.Instance.panel.rect.height * 0.5f);
                        
                        Debug.Log("  hit% " + selectScreenLocalX + "  " + selectScreenLocalY);




                        ISFSObject so = new SFSObject();
                        so.PutFloat("x", selectScreenLocalX);
                        so.PutFloat("y", selectScreenLocalY);
                    

                        Network.MessageDispatcher.Instance.SendExtensionRequest("ScreenClick", so);
                }
            }

            


            if(isHit)
            {

            RaycastHit hit;

            // This mask has bits 9 and 14 set (512 + 16384 = 16896), so only those two layers can
            // be hit.
            int hitLayer = (1 << 9) | (1 << 14);
            if (Physics.Raycast(droneTransform.position, rayDirection, out hit, Mathf.Infinity, hitLayer))
            {


                point = hit.point;
                Debug.Log("  ground hit");

                
                if(MouseFuntionSelection.isAddNewMarkerEnabled())
                {
                    ARMarkerManager.AddMarker(ClientARObjectManager.instance.arParent.InverseTransformPoint(hit.point));
                }else
                {
                    
                    PlaceARObjectPoint(cursor,ClientARObjectManager.instance.arParent.InverseTransformPoint(hit.point));
                }

                
            }
            }
        }
        
        

        // The flag is cleared each frame, so a press is handled only on the frame it starts.
        isMouseDown = false;
    }

    
}
