/*
 * Turns the selected mission's JSON marker list into 3D marker objects placed relative to
 * ControlRoomManager's centre. Each object is labelled with its sequence number above its short
 * name.
 */
using UnityEngine;

public class ARObjects3DList : MonoBehaviour
{

    // Prefab object for create waypoint
    [SerializeField]
    private GameObject arMakerPrefab;

    
    public void Set(JSONObject list){

        if(list["markers"].Count <= 0){
            return;
        }
        for(int i =0; i < list["markers"].Count;i++){
            
            double lat = 0;
            double lng = 0;
            
            // A coordinate that fails to parse becomes 0.
            double.TryParse(list["markers"][i]["latitude"].str, out lat);
            double.TryParse(list["markers"][i]["longitude"].str, out lng);

            string markerName = list["markers"][i]["short_name"].str;
            string seq_no = list["markers"][i]["sequence_number"].str;

            float x=0f;
            float z=0f;
            Vector3 markerPostion;
            // Mock mode scales centre minus marker by GameManager.mockLon and mockLat. The other
            // branch uses marker minus centre, with the same cosine scaling that ARDrone applies.
            if(GameManager.isMock){
                x = (float)((ControlRoomManager.centerLon - lng) * GameManager.mockLon);
                z = (float)((ControlRoomManager.centerLat - lat) * GameManager.mockLat);
            }else{
                
                var longitudeShift = Mathf.Cos ((float)ControlRoomManager.centerLat * Mathf.Deg2Rad) ;
        
                x = (float)( ( lng - ControlRoomManager.centerLon) * longitudeShift) * 364173f;
                z = (float)( lat - ControlRoomManager.centerLat) * 364173f;
            }
            

            // Every marker is placed at the same height, GameManager.markerHeight.
            markerPostion = new Vector3((float)x,(float)GameManager.markerHeight, (float)z);


            GameObject go3d = Instantiate(arMakerPrefab,transform);
            go3d.transform.localPosition = markerPostion;
            // The rich-text size tag enlarges the sequence number on the first line, and the short
            // name follows on the second line.
            go3d.GetComponent<ARMarker3DItem>().ChangeDescription("<size=200>" + seq_no + "</size>\n" + markerName);

            
        }
    }
}
