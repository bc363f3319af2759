/*
 * Relays drone and room commands over SmartFox public messages in both directions. Outgoing
 * methods build an SFSObject payload and send it as a PublicMessageRequest through
 * SmartfoxManager.instance.sfs. Incoming handlers take a BaseEvent, read its "data" object, may
 * show a warning, and raise static events that other code subscribes to. Some handlers also store
 * the last payload in static fields (Nav, WeatherReportData, WindWarningData, countUpdate) so it
 * can be read after the event. Marker messages call into ARMarkerManager directly. Two instance
 * lists queue marker changes until SendPendingMarkers replays them.
 */
using System.Runtime.CompilerServices;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Util;
using Sfs2X.Requests;
using Sfs2X.Protocol.Serialization;
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The only instance state is the two pending-marker lists. Events and last-payload fields are
/// static, so subscribers need no reference to an instance.
/// </summary>
public class TSfsManager
{
    #region AutoFly

    /// <summary>
    /// Each event starts with an empty handler that cannot be unsubscribed from outside, so it is
    /// never null. That is why some handlers below raise events without ?.; the three AutoFly
    /// handlers send 1 for start and 2 for destination reached.
    /// </summary>
    public static event Action<int> OnAutoFlyState = (val) => { }; //0 -stop
    /// <summary>
    /// Raised by cameraInterval with true only when the interval-shoot status is 1. A stop and an
    /// error both arrive as false.
    /// </summary>
    public static event Action<bool> OnMoveAnother = (active) => { };
    public static event Action<int> OnRadiusData = (r) => { };

    public static event Action<bool> OnLoadMission = (v) => { };
    public static event Action<Vector3, string> OnLocAdress = (v, add) => { };
    public static event Action<bool> OnScreenLock = (v) => { };

    /// <summary>
    /// The state event fires before the warning. If WarningMessages.Instance is null, only the
    /// event fires.
    /// </summary>
    public void AutoFlyDestReached(BaseEvent evt) { OnAutoFlyState?.Invoke(2); WarningMessages.Instance?.showWarningMessage(DroneEvent.AutoFlyDestReached); }//destination Reached
    public void AutoFlyStart(BaseEvent evt) { OnAutoFlyState?.Invoke(1); WarningMessages.Instance?.showWarningMessage(DroneEvent.AutoFlyStart); }//flying start

    public void AutoFlyStop(BaseEvent evt) { OnAutoFlyState?.Invoke(0); WarningMessages.Instance?.showWarningMessage(DroneEvent.AutoFlyStop); }//flying stop


    /// <summary>
    /// Sends only while a room is joined; otherwise the fix is dropped silently. The float alt is
    /// widened and stored with PutDouble. The sender's own user Id goes in "uId", and "type" is
    /// fixed at 1.
    /// </summary>
    public void gps_lla(double lat, double lng, float alt, double ya)
    {
        if (SmartfoxManager.instance.myRoom != null)
        {
            ISFSObject param = new SFSObject();
            param.PutUtfString("name", GameManager.pilotName);
            param.PutDouble("lat", lat);
            param.PutDouble("lng", lng);
            param.PutInt("uId", SmartfoxManager.instance.sfs.MySelf.Id);
            param.PutInt("type", 1);
            param.PutDouble("alt", alt);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("gps_lla", param));

        }

    }

    public void RadiusData(BaseEvent evt)
    {
        // The "as" cast yields null if "data" is not an SFSObject, and the GetInt call then
        // throws. The "cradius" value is forwarded unchanged.
        int r = (evt.Params["data"] as SFSObject).GetInt("cradius");
        OnRadiusData?.Invoke(r);
    }

    public void camera_interval_shoot(bool active)
    {
        // Sends the bare command name with no payload.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("camera_interval_shoot"));
    }

    public void cameraInterval(BaseEvent evt)
    {
        // The "s" status uses 1 for started, 0 for stopped and -1 for an error.
        int param = (evt.Params["data"] as SFSObject).GetInt("s");

         
        OnMoveAnother?.Invoke(param == 1);
      

        if (param == -1)
            WarningMessages.Instance?.showWarningMessage(DroneEvent.CapturePhotoError);



        // -1 already showed its error above and matches neither branch here. Any other unknown
        // value shows no warning but still reaches OnMoveAnother as false.
        if (param == 1)
            WarningMessages.Instance?.showWarningMessage(DroneEvent.CaputurePhotoMulti);
        else if(param == 0)
            WarningMessages.Instance?.showWarningMessage(DroneEvent.CaputurePhotoMultiStop);
    }

    public void media_card(BaseEvent evt)
    {
        // Only -1 produces a warning; every other status is ignored.
        var paret = (evt.Params["data"] as SFSObject).GetInt("s");
        if (paret == -1)
            WarningMessages.Instance?.showWarningMessage(DroneEvent.NoMediaCard);
    }


    public void shoot_photo()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("shoot_photo"));
    }

    public static event Action OnCaputurePhoto = () => { };

    /// <summary>
    /// The capitalised shoot_Photo handles the incoming event, while the lowercase shoot_photo
    /// sends the command. The two names differ only in case.
    /// </summary>
    public void shoot_Photo(BaseEvent evt)
    {
        OnCaputurePhoto?.Invoke();
        WarningMessages.Instance?.showWarningMessage(DroneEvent.CaputurePhoto);
       
    }



    // 0 -false 1 - true

    public static event Action<int> OnRecardVideo = (b) => { };

    public void record_video()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("record_video"));
    }

    public void panorama()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("panorama"));
    }




    /// <summary>
    /// Status 0 means stopped, 1 started, -1 start error and -2 stop error. Any other value shows
    /// no warning, but the event below still fires with it.
    /// </summary>
    public void record_Video(BaseEvent evt)
    {
        int val = (evt.Params["data"] as SFSObject).GetInt("s");
        switch (val)
        {
            case 0:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.RecardingVideoStopped);
                break;
            case 1:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.RecardingVideoStared);
                break;
            case -1:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.RecardingVideoStartError);
                break;
            case -2:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.RecardingVideoStopError);
                break;
        }

       
        // Listeners receive the raw status, error codes included, so they must check for the
        // negative values themselves.
        OnRecardVideo?.Invoke(val);
    }


    /// <summary>
    /// Despite the 0/1 note, the argument is a bool: StartScan raises true and StopScan raises
    /// false.
    /// </summary>
    public static event Action<bool> OnScanStartStop = (active) => { }; //0 -stop 1 - start

    public void scan()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scan"));
    }

    public void StartScan(BaseEvent evt)
    {
        OnScanStartStop?.Invoke(true);
        WarningMessages.Instance?.showWarningMessage(DroneEvent.ScanStarted);
       
    }
    public void StopScan(BaseEvent evt)
    {
        OnScanStartStop?.Invoke(false); 
        WarningMessages.Instance?.showWarningMessage(DroneEvent.ScanStopped);
    }

    /// <summary>
    /// The arguments come in the order flag, longitude, latitude, with longitude first.
    /// </summary>
    public static event Action<bool,double,double> OnRefPointChange = (enable, lng,  lat) => { };//Set and Remove reference point

    /// <summary>
    /// Takes longitude before latitude, matching the event's argument order.
    /// </summary>
    public void refPoint(double lng, double lat)
    {
        ISFSObject paramE = new SFSObject();
        paramE.PutDouble("lng", lng);
        paramE.PutDouble("lat", lat);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("refPoint", paramE));
    }

    public void refPointRemoved()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("refPointRemoved"));
    }


    public void RefPointRemoved(BaseEvent evt)
    {
      
        WarningMessages.Instance?.showWarningMessage(DroneEvent.ReferencePointRemoved);
      
        // Removal reports zero coordinates, so listeners must check the flag before using lng or
        // lat. Both reference-point events fire.
        OnRefPointChange?.Invoke(false,0,0);
        OnRefPointSetChange?.Invoke(false);
    }

    /// <summary>
    /// Only whether a reference point is set, for listeners that do not need its coordinates.
    /// </summary>
    public static event Action<bool> OnRefPointSetChange = (isSet) => { };
    /// <summary>
    /// The capitalised RefPoint handles the incoming set; the lowercase refPoint sends one.
    /// </summary>
    public void RefPoint(BaseEvent evt)
    {
      
        WarningMessages.Instance?.showWarningMessage(DroneEvent.ReferencePointSet);
        // A direct cast throws InvalidCastException if "data" is another type, unlike the "as"
        // casts elsewhere, which yield null.
        ISFSObject param = (SFSObject)evt.Params["data"];
        double lng = param.GetDouble("lng");
        double lat = param.GetDouble("lat");

        OnRefPointChange?.Invoke(true, lng, lat);
        OnRefPointSetChange?.Invoke(true);
    }


    /// <summary>
    /// Status 0 (loading) and -1 (error) both raise false; only 1 raises true. Any other value
    /// shows no warning and raises no event.
    /// </summary>
    public void MissionLoaded(BaseEvent evt)
    {
        int val = (evt.Params["data"] as SFSObject).GetInt("s");
        switch (val)
        {
            case 0:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.MissionLoading);
                OnLoadMission?.Invoke(false);
                break;
            case 1:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.MissionLoaded);
                OnLoadMission?.Invoke(true);
                break;
            case -1:
                WarningMessages.Instance?.showWarningMessage(DroneEvent.MissionLoadError);
                OnLoadMission?.Invoke(false);
                break;
        }
    }


    /// <summary>
    /// The Vector3 travels as three separate floats, with the address text under "add". LocAdres
    /// reads the same four keys back.
    /// </summary>
    public void msgLocAdres(Vector3 v, string add)
    {
        ISFSObject paramE = new SFSObject();

        paramE.PutFloat("x", v.x);
        paramE.PutFloat("y", v.y);
        paramE.PutFloat("z", v.z);
        paramE.PutUtfString("add", add);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("locAdres", paramE));
    }

    public void LocAdres(BaseEvent evt)
    {

        // Every field of the struct is assigned before use, so it needs no constructor call.
        Vector3 v;
        ISFSObject param = (SFSObject)evt.Params["data"];

        v.x = param.GetFloat("x");
        v.y = param.GetFloat("y");
        v.z = param.GetFloat("z");
       
     

       string add = param.GetUtfString("add");
       OnLocAdress?.Invoke(v, add);
        Debug.Log("locAdres");
    }

    /// <summary>
    /// Sends only while connected. The received flag comes back through ScreenLock and goes out to
    /// listeners as OnScreenLock.
    /// </summary>
    public void fixDroneTransform(bool b)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject paramE = new SFSObject();
            paramE.PutBool("lock", b);

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("ScreenLock", paramE));
        }
    }
    //Lock all button   
    public void ScreenLock(BaseEvent evt)
    {
        bool b = (evt.Params["data"] as SFSObject).GetBool("lock");  
        OnScreenLock?.Invoke(b);
    }


    /// <summary>
    /// Builds the same eight keys as scanSetSync; only the message name differs ("scansettings" vs
    /// "scansetsync"). scanSetReceive reads these keys back, so a key renamed in one place must be
    /// renamed in all three.
    /// </summary>
    public void scanSettings(int cf, int av, int sp, int ais, int wpd, string pmode, int ev, int csd)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutInt("cf", cf);
            param.PutInt("av", av);
            param.PutInt("sp", sp);
            param.PutInt("ais", ais);
            param.PutInt("wpd", wpd);
            param.PutUtfString("pmode", pmode);
            param.PutInt("ev", ev);
            param.PutInt("csd", csd);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scansettings", param));
            Debug.Log("scan settings sent" );
        }
    }

    public void scanSetSync(int cf, int av, int sp, int ais, int wpd, string pmode, int ev, int csd)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutInt("cf", cf);
            param.PutInt("av", av);
            param.PutInt("sp", sp);
            param.PutInt("ais", ais);
            param.PutInt("wpd", wpd);
            param.PutUtfString("pmode", pmode);
            param.PutInt("ev", ev);
            param.PutInt("csd", csd);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scansetsync", param));
        }
    }

    /// <summary>
    /// The arguments follow payload order. The fifth is named wp here but carries the "wpd" value.
    /// </summary>
    public static event Action<int, int, int, int, int, string, int, int> OnSyncSettings = (cf, av, sp, ais, wp, pmode, ev, csd) => { };

    public void scanSetReceive(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];
        int cf = param.GetInt("cf");
        int av = param.GetInt("av");
        int sp = param.GetInt("sp");
        int ais = param.GetInt("ais");
        int wpd = param.GetInt("wpd");
        string pmode = param.GetUtfString("pmode");
        int ev = param.GetInt("ev");
        int csd = param.GetInt("csd");

        OnSyncSettings?.Invoke(cf, av, sp, ais, wpd, pmode, ev, csd);
    }

    public static event Action<int> OnSetTimeSub = (ti) => { };


    /// <summary>
    /// This overload sends the "ti" value as "settsubsyc". The BaseEvent overload below reads "ti"
    /// back and raises OnSetTimeSub.
    /// </summary>
    public void setTimeSub(int ti)
    {

        ISFSObject param = new SFSObject();
        param.PutInt("ti", ti);
 
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("settsubsyc", param));
    }

    public void setTimeSub(BaseEvent evt)
    {

        ISFSObject param = (SFSObject)evt.Params["data"];
        int ti = param.GetInt("ti");

        OnSetTimeSub?.Invoke(ti);
    }

    public static event Action OnCountUpdate = () => { };
    /// <summary>
    /// Holds the latest "count" and starts at 0. OnCountUpdate has no arguments, so subscribers
    /// read the value from here; it is overwritten before the event fires.
    /// </summary>
    public static int countUpdate = 0;


    public void CountUpdate(BaseEvent evt)
    {
        countUpdate = (evt.Params["data"] as SFSObject).GetInt("count");
        OnCountUpdate?.Invoke();
    }

    /// <summary>
    /// Carries the scan mode string, mission id and room id, in that order.
    /// </summary>
    public static event Action<string, int, int> OnStartScanMission = (scanReq, sMission, roomId) => { }; //Start scan mission by request
    
     public void scanRequest(string scanMode, int mId)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutUtfString("scanMode", scanMode);
            param.PutInt("mId", mId);


            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scanmission", param));

        }
    }
    /// <summary>
    /// The sender's own echo is dropped only in single-player; in multiplayer it is handled like
    /// any other.
    /// </summary>
    public void scanMission(BaseEvent evt)
    {
        User sender = (User)evt.Params["sender"];
        if (!GameManager.isMultiplayer && sender.IsItMe)
            return;

        SFSObject param = (SFSObject)evt.Params["data"];

        Debug.Log("scan mission " + param.ToJson());

        string scanReq = param.GetUtfString("scanMode");
        int sMission = param.GetInt("mId");
        // Defaults to this client's room. Example: a payload without "roomId" while GS_room_Id is
        // 5 raises the event with 5; a payload with "roomId" 8 raises it with 8.
        int roomId = GameManager.GS_room_Id;

        if (param.ContainsKey("roomId"))
            roomId = param.GetInt("roomId");

        OnStartScanMission?.Invoke(scanReq, sMission, roomId);
    }
    /// <summary>
    /// Sends scanMode as an int, whereas scanRequest sends it as a string. scanMissionSynk reads it
    /// with GetInt to match.
    /// </summary>
    public void scanSyn(int scanMode, int mId)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutInt("scanMode", scanMode);
            param.PutInt("mId", mId);


            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("scanmissionsync", param));

        }
    }

    public static event Action<int,int> OnStartScanSynk = (scanReq, sMission) => { }; //Sync start scan mission
    public void scanMissionSynk(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];

        int scanReq = param.GetInt("scanMode");
        int sMission = param.GetInt("mId");

        OnStartScanSynk?.Invoke(scanReq, sMission);
    }

    public static event Action<ISFSObject> OnStreamAdd = (param) => { };

    /// <summary>
    /// The whole payload is passed on, so subscribers read roomId, streamurl and the other keys
    /// from it directly. The event is raised without ?., relying on its initial empty handler.
    /// </summary>
    public void registerStream(BaseEvent evt)


    {
        SFSObject param = (SFSObject)evt.Params["data"];

        int roomId = param.GetInt("roomId");
        string roomName = param.GetUtfString("roomName");
        string streamurl = param.GetUtfString("streamurl");
        int lcode = param.GetInt("lcode");
        int ocode = param.GetInt("ocode");
        int uId = param.GetInt("uId");
        int s = param.GetInt("s");

        OnStreamAdd(param);
    }

    public static event Action<int, int> OnStreamCannotStart = (s, id) => { };

    /// <summary>
    /// This handler and the two status handlers below share one shape: the "s" status plus the
    /// "roomId" it applies to.
    /// </summary>
    public void streamCannotStart(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];
        int s = param.GetInt("s");
        int roomId = param.GetInt("roomId");

        OnStreamCannotStart?.Invoke(s, roomId);
    }

    public static event Action<int, int> OnStreamStartStatus = (s, id) => { };
    public void streamStartStatus(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];
        int s = param.GetInt("s");
        int roomId = param.GetInt("roomId");
        OnStreamStartStatus?.Invoke(s, roomId);
    }

    public static event Action<int, int> OnStreamStopStatus = (s, id) => { };
    public void streamStopStatus(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];
        int s = param.GetInt("s");
        int roomId = param.GetInt("roomId");


        OnStreamStopStatus?.Invoke(s, roomId);
    }

    public static event Action<int, int> OnMultiAutopilotStatus = (s, id) => { };
    /// <summary>
    /// Auto-pilot state of one drone room ("multi_autopilot"), with the same fields as the other
    /// multi-drone status messages.
    /// </summary>
    public void multi_auoipilot(BaseEvent evt)
    {
        SFSObject param = (SFSObject)evt.Params["data"];
        int s = param.GetInt("s");
        int roomId = param.GetInt("roomId");
        OnMultiAutopilotStatus?.Invoke(s, roomId);
    }

    public static event Action<bool> OnMediaRequestStatus = (s) => { };

    /// <summary>
    /// Reads the boolean "s" that mediaRequestStatus sends under the same key in
    /// "media_request_sync".
    /// </summary>
    public void MediaRequestStatus(BaseEvent evt)
    {
        bool s = (evt.Params["data"] as SFSObject).GetBool("s");
        OnMediaRequestStatus?.Invoke(s);
    }

    //Responce on request
    public void mediaRequestStatus(bool val)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutBool("s", val);

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("media_request_sync", param));
            Debug.Log("meadia request send sync");
        }
    }
    /// <summary>
    /// isPreview defaults to 0 and is sent as an int, not a bool.
    /// </summary>
    public void mediaRequest(int index, int isPreview = 0)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutInt("index", index);
            param.PutInt("isPreview", isPreview);

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("media_request", param));
            Debug.Log("meadia request send");
        }
    }
    /// <summary>
    /// The same index is written under both "s" and "sl".
    /// </summary>
    public void mediaSet(int ind)
    {
        if (SmartfoxManager.instance.sfs.IsConnected)
        {
            ISFSObject param = new SFSObject();
            param.PutInt("s", ind);
            param.PutInt("sl", ind);

            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MEDIA_SET", param));
            Debug.Log("meadia request send");
        }
    }
    public static event Action<int, string> OnPreviewVideoSlide = (index, url) => { };

    /// <summary>
    /// Reads the slide index from "i" and passes it first, with the URL second.
    /// </summary>
    public void MDRespond(BaseEvent evt)
    {
        Debug.Log("MediaPreview  ");
        SFSObject param = (SFSObject)evt.Params["data"];
        var url = param.GetUtfString("url");
        var ind = param.GetInt("i");

        OnPreviewVideoSlide?.Invoke(ind, url);
    }

    public static event Action OnNavChanged = () => { };
    /// <summary>
    /// Null until the first navigation message arrives. Each message replaces the whole object, and
    /// OnNavChanged has no arguments, so subscribers read this field.
    /// </summary>
    public static ISFSObject Nav = null;

    public void NaviGation(BaseEvent evt)
    {
        Nav = (SFSObject)evt.Params["data"];
        OnNavChanged?.Invoke();
    }

    public static event Action OnBlackout = () => { }; //smart blackout
    public void RemoteBlackout(BaseEvent evt)
    {
        OnBlackout?.Invoke();
    }

    public static event Action<string> OnTextChat = (txt) => { };

    public void sendMsg(string txt)
    {
        ISFSObject param = new SFSObject();
        param.PutUtfString("msg", txt);

        // Received copies arrive through TCHAT, which reads the same "msg" key.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("TCHAT", param));
    }
    public void TCHAT(BaseEvent evt)
    {
        string param = (evt.Params["data"] as SFSObject).GetUtfString("msg");
        Debug.Log("TChat" + param);
        // Raised without ?., relying on the event's initial empty handler.
        OnTextChat(param);
    }

    #region WeatherBroadcast
    public static event Action OnWeatherReport = () => { };
    /// <summary>
    /// Null until the first report arrives, then replaced by each new one. The handler below stores
    /// the payload before raising the argument-free event.
    /// </summary>
    public static ISFSObject WeatherReportData = null;
    public void SendWeatherReport(string param)
    {
        ISFSObject paramE = new SFSObject();
        paramE.PutUtfString("report", param);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("WeatherReport", paramE));
    }
    public void WeatherReport(BaseEvent evt)
    {
        WeatherReportData = (SFSObject)evt.Params["data"];
        OnWeatherReport();
    }
    #endregion

    #region WindWarning
    /// <summary>
    /// Like the weather report, the event has no arguments; listeners read WindWarningData.
    /// </summary>
    public static event Action OnWindWarning = () => { };
    public static ISFSObject WindWarningData = null;
    public void windwarning(BaseEvent evt)
    {
        // Kept statically like the weather report, so a late reader still finds the last level.
        WindWarningData = (SFSObject)evt.Params["data"];
        OnWindWarning();
    }
    #endregion

    #region Settings sync
    public static event Action<ISFSObject> onBoundarySyncReceived = (param) => { };
    public static event Action<ISFSObject> onExtraSettingsSyncReceived = (param) => { };
    /// <summary>
    /// Both sync handlers forward the raw payload, so the keys are interpreted only by subscribers.
    /// </summary>
    public void boundarysettingsSync(BaseEvent evt)
    {
        onBoundarySyncReceived?.Invoke((SFSObject)evt.Params["data"]);
    }
    public void extrasettingsSync(BaseEvent evt)
    {
        onExtraSettingsSyncReceived?.Invoke((SFSObject)evt.Params["data"]);
    }
    #endregion

    #region LandingConfirm 
    public static event Action OnLandingConfirm = () => { }; //landing confirm event
    public void ConfirmLanding(BaseEvent evt)
    {
        Debug.Log("Confirm landing");
        OnLandingConfirm?.Invoke();
    }
    /// <summary>
    /// The status value is always 1.
    /// </summary>
    public void ConfirmSend()
    {
        Debug.Log("Confirm send ");
        ISFSObject param = new SFSObject();
        param.PutInt("status", 1);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("confirmland", param));
    }
    #endregion

    #region ReturnHome Server Controlle
    public static event Action<int> OnHomeReturnStatus = (s) => { };//Return home controlled by server
    /// <summary>
    /// Every status reaches the event, but only 1 disables controls and plays the deactivate sound.
    /// Nothing here turns controls back on for any other status.
    /// </summary>
    public void HomeReturnStatus(BaseEvent evt)
    {
        int s = (evt.Params["data"] as SFSObject).GetInt("s");

        Debug.Log("On ReturnHome " + s);
        OnHomeReturnStatus?.Invoke(s);
        if (s == 1)
        {
            SmartfoxManager.instance.isControlsEnabled = false;
            SoundManager.instance.PlayButtonDeactivate();
        }
    }
    public void cancelReturnHome()
    {
        Debug.Log("cancelReturnHome send ");
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("cancelReturnHome"));
    }
    #endregion

    //Load mission and status complite
    public static event Action<ISFSObject> OnMissionStatus = (param) =>{};
    public static event Action<ISFSObject> OnWeaponStatus = (param) => { };
     

    /// <summary>
    /// Subscribers get the full payload first. The "s" and "roomId" values are then extracted for
    /// the multi-drone listeners.
    /// </summary>
    public void MissionStatus(BaseEvent evt)
    {
        
        ISFSObject param = (SFSObject)evt.Params["data"];
        OnMissionStatus(param);
        OnMultiMissionStatus?.Invoke(param.GetInt("s"), param.GetInt("roomId"));

    }

    public static event Action<int, int> OnMultiMissionStatus = (s, id) => { };

    public void WeaponStatus(BaseEvent evt)
    {
        ISFSObject param = (SFSObject)evt.Params["data"];
        OnWeaponStatus?.Invoke(param);
    }

    public static event Action OnCrewReady = () => { };

    public void CrewReady(BaseEvent evt)
    {
        OnCrewReady?.Invoke();
    }

    /// <summary>
    /// Tells the others in the room to move on ("sendNext"); they raise SmartfoxManager.onSendNext.
    /// </summary>
    public void sendNext()
    {
        if (SmartfoxManager.instance.myRoom == null)
            return;

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("sendNext"));
    }

    public static event Action OnPreviewTextureDownloaded = () => { };
    

    #endregion




    #region All Markers

    /// <summary>
    /// Serialises a marker into the key layout that ParseGameMarker and the AllMarkers array both
    /// use.
    /// </summary>
    private ISFSObject GetGameMarkerData(MarkerInfo g)
    {
        ISFSObject param = new SFSObject();

        param.PutInt("id", g.ID);
        param.PutUtfString("name", g.placeName);
        param.PutDouble("lon", g.long_italuge);
        param.PutDouble("lat", g.lat_itatuge);
        param.PutFloat("px", g.pos.x);
        param.PutFloat("py", g.pos.y);
        param.PutFloat("pz", g.pos.z);
        param.PutInt("type", g.type);
        param.PutInt("sid", g.sfsId);

        return param;
    }

    /// <summary>
    /// Maps the payload keys back onto a new MarkerInfo, with "lon" and "lat" going into the
    /// longitude and latitude fields.
    /// </summary>
    private MarkerInfo ParseGameMarker(ISFSObject param)
    {
        return new MarkerInfo
        {
            ID = param.GetInt("id"),
            placeName = param.GetUtfString("name"),
            long_italuge = param.GetDouble("lon"),
            lat_itatuge = param.GetDouble("lat"),
            type = param.GetInt("type"),
            sfsId = param.GetInt("sid")
        };
    }

    /// <summary>
    /// Outside a room the marker is neither sent nor kept; queuing is done separately through
    /// LocalPendMarker.
    /// </summary>
    public void addMarker(MarkerInfo g)
    {
        if (SmartfoxManager.instance.myRoom == null)
            return;

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AddMarker", GetGameMarkerData(g)));
    }

    public void addMarker(BaseEvent evt)
    {
        // Skips the echo of this client's own AddMarker by comparing the sender's Id with its own.
        if (((User)evt.Params["sender"]).Id == SmartfoxManager.instance.sfs.MySelf.Id)
            return;
        ISFSObject param = (SFSObject)evt.Params["data"];
        ARMarkerManager.Instance.GetMarkSfsEvent(ParseGameMarker(param));
    }

    public void removeMarker(int id)
    {
        if (SmartfoxManager.instance.myRoom == null)
            return;

        ISFSObject param = new SFSObject();

        param.PutInt("id", id);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("RemoveMarker", param));
    }

    /// <summary>
    /// Unlike addMarker, this handler does not filter the sender, so a client's own removal echo
    /// also reaches RemoveMarkerLocal.
    /// </summary>
    public void RemoveMarker(BaseEvent evt)
    {
        int id = (evt.Params["data"] as SFSObject).GetInt("id");
        ARMarkerManager.Instance.RemoveMarkerLocal(id);
    }

    public void GetAllMarkers()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MarkersRequest"));
    }

    public void getMarkers(BaseEvent evt)
    {
        
    }
       
    
    public void SendAllMarkers()
    {
        if (ARMarkerManager.Instance.GetGPSMarkers.Count == 0)
        {
            return;
        }
        ISFSArray param = new SFSArray();

        foreach (MarkerInfo m in ARMarkerManager.Instance.GetGPSMarkers.Values)
        {
            // Markers are serialized in the order the values of ARMarkerManager.GetGPSMarkers are
            // enumerated; an empty collection sends nothing, so remote clients never receive an
            // empty "AllMarkers" through this method.
            param.AddSFSObject(GetGameMarkerData(m));
        }

        ISFSObject data = new SFSObject();
        data.PutSFSArray("markers", param);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AllMarkers", data));
    }

    
    /// <summary>
    /// Ignores the sender's own broadcast. A null array changes nothing, and an empty array clears
    /// every local marker.
    /// </summary>
    public void OnGetAllMarkers(BaseEvent evt)
    {
        if (((User)evt.Params["sender"]).Id == SmartfoxManager.instance.sfs.MySelf.Id)
            return;
        ISFSArray param = (evt.Params["data"] as SFSObject).GetSFSArray("markers");

        if (param != null)
        {
            if (param.Size() == 0)
                ARMarkerManager.Instance.ResetMarkers();

            // Existing markers are not reset first; each received marker is handed to
            // GetMarkSfsEvent in array order. Example: three entries produce three calls.
            for (int i = 0; i < param.Size(); i++)
            {
                ISFSObject gameMarkerObj = param.GetSFSObject(i);

                ARMarkerManager.Instance.GetMarkSfsEvent(ParseGameMarker(gameMarkerObj));
            }
        }
    }
    #endregion

    #region Destination flying 
    /// <summary>
    /// Sent as "AddMarkerRequest". Receivers apply it in the addDest(BaseEvent) overload only when
    /// GameManager.shareAllCommands is set.
    /// </summary>
    public void addDest(MarkerInfo g)
    {
        if (SmartfoxManager.instance.myRoom == null)
            return;

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("AddMarkerRequest", GetGameMarkerData(g)));
    }
    public void addDest(BaseEvent evt)
    {
        if (GameManager.shareAllCommands)
        {
            ISFSObject param = (SFSObject)evt.Params["data"];
            ARMarkerManager.Instance.AddLocalMakerUdp(ParseGameMarker(param));
        }
    }
    /// <summary>
    /// Unlike removeMarker, this sends without checking for a room.
    /// </summary>
    public void removeDest(int id)
    {
        ISFSObject param = new SFSObject();
        param.PutInt("id", id);
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("RemoveMarkerRequest", param));
    }
    public void RemoveDest(BaseEvent evt)
    {
        if (GameManager.shareAllCommands)
        {
            int id = (evt.Params["data"] as SFSObject).GetInt("id");
            ARMarkerManager.Instance.RemoveMarker(id);
        }
    }

    public void destSelect(int id, bool isFixed)
    {
        ISFSObject param = new SFSObject();
        param.PutInt("id", id);
        param.PutBool("isFixed", isFixed);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("MarkerSelect", param));
    }

    public void newSelect(BaseEvent evt)
    {
        ISFSObject param = (SFSObject)evt.Params["data"];
        // Defaults to false when the sender left out "isFixed".
        bool isFixed = false;
        if (param.ContainsKey("isFixed"))
            isFixed = param.GetBool("isFixed");

        ARMarkerManager.Instance.SlectMarkerLocal(param.GetInt("id"), isFixed);
    }
    #endregion

    #region AutoFly
    public void sendAutoFlyPoint(MarkerInfo d)
    {
        ISFSObject param = new SFSObject();

        param.PutDouble("lng", d.long_italuge);
        param.PutDouble("lat", d.lat_itatuge);

        // Only marker type 2 becomes control type 0; every other type becomes 1 and carries the
        // sfsId. Example: type 0 with sfsId 17 sends type 1 and uId 17, while type 2 sends type 0
        // with no uId.
        int t = d.type == 2 ? 0 : 1; //Type of control dest marker //0 - default position, 1 - followed target
        param.PutInt("type", t);

        if (t == 1) //trg Id
            param.PutInt("uId", d.sfsId);

        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("dest_points", param));
    }
    public void cancelDest()
    {
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("dest_cancel"));

    }
    #endregion

    #region Pending markers
    // Markers added or removed while not connected wait here until SendPendingMarkers, which
    // SmartfoxManager calls when a room is joined.
    private readonly System.Collections.Generic.List<MarkerInfo> pendingMarkers = new System.Collections.Generic.List<MarkerInfo>();
    /// <summary>
    /// Ids of markers removed while offline, replayed after the pending additions.
    /// </summary>
    private readonly System.Collections.Generic.List<int> pendingRemovedMarkers = new System.Collections.Generic.List<int>();

    public void LocalPendMarker(MarkerInfo marker)
    {
        pendingMarkers.Add(marker);
    }

    public void LocalPendRemoveMarker(int id)
    {
        pendingRemovedMarkers.Add(id);
    }

    public void SendPendingMarkers()
    {
        // Additions go out before removals, so a marker both added and removed while offline is
        // sent and then removed. Both calls return without sending when no room is joined.
        foreach (MarkerInfo marker in pendingMarkers)
        {
            addMarker(marker);
        }
        foreach (int id in pendingRemovedMarkers)
        {
            removeMarker(id);
        }
        // The lists are cleared even if nothing was sent, so calling this outside a room discards
        // the queued changes.
        pendingMarkers.Clear();
        pendingRemovedMarkers.Clear();
    }
    #endregion

}
