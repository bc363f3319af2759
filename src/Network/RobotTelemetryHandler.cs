/*
 * Unpacks robot telemetry from an event's data parameter and fans it out. The whole payload is
 * raised first through DataReceived. Each known section that is present is then passed on: arm
 * joints, wrenches and the base position go through RemoteObjectEvents, ultrasonic readings go
 * through both RemoteObjectEvents and OnUltrasonicSensorValues, and the status, controller and
 * perception sub-objects go through their own static events.
 */
using Sfs2X.Core;
using System;
using UnityEngine;

using Sfs2X.Entities.Data;

namespace Network
{     
    public class RobotTelemetryHandler : MessageHandler
    {

        private float GetFloat(ISFSArray list, int i)
        {
            // Reads element i as a double and narrows it to float; if GetDouble throws, the
            // element is read as an int instead, so whole numbers sent as ints still convert, e.g.
            // 3 becomes 3f. An exception from GetInt is not caught.
            float result=0;
            try
            {
                result = (float)list.GetDouble(i);

            }
            catch (Exception ep)
            {
                result = list.GetInt(i);
            }
            return result;
        }

        private float [] GetArrayFloat(ISFSArray list)
        {
            // Converts element by element through GetFloat, so an empty array gives an empty
            // result.
            float[] res = new float[list.Count];
            for (int i = 0; i < list.Count; i ++)
            {
                res[i] = GetFloat(list, i);
            }
            return res;
        }

        /// <summary>
        /// These static events start with an empty delegate, so raising them with no subscribers
        /// does not throw; their subscribers are shared by all instances.
        /// </summary>
        public static event Action<ISFSObject> ConfigReceived = delegate { };

        public static event Action<ISFSObject> DataReceived = delegate { };

        public static event Action<ISFSObject> OnUltrasonicSensorValues = delegate { };

        public static event Action<ISFSObject> StatusReceived = delegate { };

        public static event Action<ISFSObject> PerceptionReceived = delegate { };

        public static event Action<ISFSObject> ControllerReceived = delegate { };

        public RobotTelemetryHandler(string n) : base(n) { }

        public override void SendTest()
        {
           
        }

        public override void HandleEvent(BaseEvent evt)
        {
            ISFSObject objRes = (SFSObject)evt.Params["data"];
            DataReceived(objRes);

            
            // Each arm is raised even when missing, with null in place of the array;
            // ConfigReceived then gets the whole currentConfig object.
            if (objRes.ContainsKey("currentConfig"))
            {
                ISFSObject dtmp = objRes.GetSFSObject("currentConfig");
                ISFSArray tmp = dtmp.GetSFSArray("leftArm");

                if (tmp != null)
                {
                    RemoteObjectEvents.RaiseJointUpdate("leftArm", GetArrayFloat(tmp));
                }
                else
                {
                    RemoteObjectEvents.RaiseJointUpdate("leftArm", null);
                }
                tmp = dtmp.GetSFSArray("rightArm");
                if (tmp!= null)
                {
                    RemoteObjectEvents.RaiseJointUpdate("rightArm", GetArrayFloat(tmp));
                }
                else
                {
                    RemoteObjectEvents.RaiseJointUpdate("rightArm", null);
                }
                ConfigReceived(dtmp);
            }
            
            if (objRes.ContainsKey("robotState"))
            {
                var rtmp = objRes.GetSFSObject("robotState");
                if (rtmp.ContainsKey("EEWrench"))
                {
                    // Expects both left_limb and right_limb under EEWrench; each side raises a
                    // force update only when it holds a global array.
                    var left = rtmp.GetSFSObject("EEWrench").GetSFSObject("left_limb");
                    if (left.ContainsKey("global"))
                    {
                        float[] localPResult = GetArrayFloat(left.GetSFSArray("global"));                        
                        RemoteObjectEvents.RaiseForceUpdate("left_limb", localPResult);
                    }
                    var right = rtmp.GetSFSObject("EEWrench").GetSFSObject("right_limb");
                    if (right.ContainsKey("global"))
                    {
                        float[] localPResult = GetArrayFloat(right.GetSFSArray("global"));                       
                        RemoteObjectEvents.RaiseForceUpdate("right_limb", localPResult);
                    }
    
                }
                if (rtmp.ContainsKey("Position"))
                {   
                    RemoteObjectEvents.RaiseMapUpdate(GetArrayFloat(rtmp.GetSFSObject("Position").GetSFSArray("base")));
                }
            }

            if (objRes.ContainsKey("sensors"))
            {
                var sensors = objRes.GetSFSObject("sensors");
                if (sensors.ContainsKey("ultrasonic"))
                {
                    ISFSArray values = sensors.GetSFSArray("ultrasonic");
                    if (values != null)
                    {
                        // OnUltrasonicSensorValues gets the whole payload, not just the sensors
                        // object.
                        RemoteObjectEvents.RaiseSensorUpdate(SfsHelpers.GetNullableFloatArray(values));
                        OnUltrasonicSensorValues(objRes);
                    }
                }

            }

            if (objRes.ContainsKey("status"))
            {
                StatusReceived(objRes.GetSFSObject("status"));
            }

            if (objRes.ContainsKey("controller"))
            {
                ControllerReceived(objRes.GetSFSObject("controller"));
            }

            if (objRes.ContainsKey("perception"))
            {
                PerceptionReceived(objRes.GetSFSObject("perception"));
            }

            
        }
               
    }
    
    
    
}
