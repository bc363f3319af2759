using UnityEngine;

public class ARObjects3DList : MonoBehaviour
{

    // Prefab object for create waypoint
    [SerializeField]
    private GameObject arMakerPrefab;

    
    public void Set(FlightPlan list){

        // Reads the "markers" array of the plan; an empty list creates nothing.
        if(list["markers"].Count <= 0){
            return;
        }
        for(int i =0; i < list["markers"].Count;i++){
            
            double lat = 0;
            double lng = 0;
            
            double.TryParse(list["markers"][i]["latitude"].str, out lat);
            double.TryParse(list["markers"][i]["longitude"].str, out lng);

            string markerName = list["markers"][i]["short_name"].str;
            string seq_no = list["markers"][i]["sequence_number"].str;

            float x=0f;
            float z=0f;
            Vector3 markerPostion;
            // Mock mode uses centre-minus-point with separate scales, which is the opposite sign
            // to the real path below.
            if(Global.isMock){
                x = (float)((Global.CenterLongitude - lng) * Global.mockLon);
                z = (float)((Global.CenterLatitude - lat) * Global.mockLat);
            }else{
                
                var longitudeShift = Mathf.Cos ((float)Global.CenterLatitude * Mathf.Deg2Rad) ;
        
                x = (float)( ( lng - Global.CenterLongitude) * longitudeShift) * 364173f;
                z = (float)( lat - Global.CenterLatitude) * 364173f;
            }
            

            // Every marker is placed at the same height, Global.cameraObjHeight.
            markerPostion = new Vector3((float)x,(float)Global.cameraObjHeight, (float)z);


            GameObject go3d = Instantiate(arMakerPrefab,transform);
            go3d.transform.localPosition = markerPostion;
            // The sequence number is drawn large on the first line with the short name below.
            go3d.GetComponent<ARMarker3DItem>().Set("<size=200>" + seq_no + "</size>\n" + markerName);

            
        }
    }
}
