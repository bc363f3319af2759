/*
 * Stores recorded drone telemetry as timed vector lists and replays it. DroneData holds two
 * position lists and two rotation lists, and each entry carries a vector and the time it was
 * captured. PlayData walks each list with its own cursor. It compares a running clock against the
 * entry times and forwards each due entry to SmartfoxManager.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class DroneData : ScriptableObject
{
   public float takeOffTime;
   /// <summary>
   /// Each list is kept in capture order, and playback depends on ascending time values because its
   /// cursor only moves forward.
   /// </summary>
   public List<DroneVector> dronePositions = new List<DroneVector>();
   public List<DroneVector> droneRotations = new List<DroneVector>();
   
   public List<DroneVector> dronePositionsfr = new List<DroneVector>();
   public List<DroneVector> droneRotationsfr = new List<DroneVector>();
}
public class PlayData : MonoBehaviour
{
   public DroneData data;
   public int positionDataPoint;
   public int rotDataPoint;
   
   public int positionDataPointfr;
   public int rotDataPointfr;
   
   /// <summary>
   /// Seconds accumulated from deltaTime since this component began updating; it is compared
   /// directly against the recorded time values.
   /// </summary>
   public float playTime = 0;
   // Start is called before the first frame update
   void Start()
   {
      
   }

   // Update is called once per frame
   void Update()
   {
      playTime += Time.deltaTime;
      if (positionDataPoint < data.dronePositions.Count)
      {
         // At most one entry per list is sent per frame, so several entries that fall due in the
         // same frame go out over the following frames.
         if (playTime  > data.dronePositions[positionDataPoint].time)
         {
            Vector3 pos = data.dronePositions[positionDataPoint].pos;
            SmartfoxManager.instance.SendUtfCommand(pos);
            positionDataPoint++;
         }
        
         
      }
      if (rotDataPoint < data.droneRotations.Count)
      {
         if (playTime  > data.droneRotations[rotDataPoint].time)
         {
            Vector3 rot =  data.droneRotations[rotDataPoint].pos;
            SmartfoxManager.instance.SendRotUtfCommand(rot);
            rotDataPoint++;
         }
         
         
      }
      
      
      if (positionDataPointfr < data.dronePositionsfr.Count)
      {
         if (playTime  > data.dronePositionsfr[positionDataPointfr].time)
         {
            Vector3 pos = data.dronePositionsfr[positionDataPointfr].pos;
            SmartfoxManager.instance.SetDronePosition(pos, GameManager.GS_room_Id);
            positionDataPointfr++;
         }
        
         
      }
      if (rotDataPointfr < data.droneRotationsfr.Count)
      {
         if (playTime  > data.droneRotationsfr[rotDataPointfr].time)
         {
            Vector3 rot =  data.droneRotationsfr[rotDataPointfr].pos;
            SmartfoxManager.instance.SetDroneRotation(rot);
            rotDataPointfr++;
         }
         
         
      }
   }
}
