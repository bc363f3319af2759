/*
 * Turns a tap on the AR view into a street address. When PlaceARObject reports a point, its offset
 * from the main drone is converted into latitude and longitude around the drone's current
 * position. An address is then fetched from the LocationAddress API, shown on an AddressLabel at
 * that point and sent on through msgLocAdres. Addresses arriving from TSfsManager appear on the
 * same label, and each display stays up for five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class AddressLabel :MonoBehaviour
{
    public TMP_Text addressText;
    float createTime;
    /// <summary>
    /// Each call reactivates the label and restarts its five-second timer, so a new address
    /// replaces the old one and gets a full five seconds.
    /// </summary>
    public void SetAddress(Vector3 position, string address)
    {
        addressText.text = address;
        this.transform.localPosition = position;
        createTime = Time.time;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        // Once the label is hidden, Unity stops calling Update until SetAddress activates the
        // object again.
        if(Time.time - createTime > 5f)
        {
            gameObject.SetActive(false);
        }
    }
}

public class LocationAddress : MonoBehaviour
{
    public AddressLabel addressLabel;
    bool subscribed;

    void Start()
    {
        // Subscribes only if connected to the drone with is_mgi set; OnDestroy unsubscribes when
        // Start did, even if the configuration has changed since.
        if (GameStateManager.isConnectedToDrone && ConfigLoader.is_mgi)
        {
            PlaceARObject.PlaceARObjectPoint += OnMapSelect;
            TSfsManager.OnLocAdress += OnAddressLoad;
            subscribed = true;
        }

    }

    private void OnDestroy()
    {
        if (subscribed)
        {
            PlaceARObject.PlaceARObjectPoint -= OnMapSelect;
            TSfsManager.OnLocAdress -= OnAddressLoad;
        }
    }

    void OnMapSelect(Vector3 screenPoint, Vector3 position_in_esuit)
    {
        // Taps are ignored unless go-to-location is enabled in MouseFuntionSelection.
        if (!MouseFuntionSelection.isGotoLocationEnabled())
        {
            return;
        }
        Debug.Log("On screen clicked");
        Vector3 dronePosition = GameStateManager.instace.mainDrone.localPosition;
        // lat1 holds the x offset from the drone and feeds the longitude; the z offset becomes the
        // latitude.
        float lat1 = position_in_esuit.x - dronePosition.x;
        // Dividing the z offset by 364173 gives degrees, so an offset of 364.173 adds 0.001° to
        // the drone's latitude.
        double lat2 = (position_in_esuit.z - dronePosition.z)/ 364173f + SmartfoxManager.instance.current_latitude;
        // The x offset is also divided by the cosine of the new latitude, so at 60°, where the
        // cosine is 0.5, an offset of 364.173 adds 0.002° of longitude.
        double lon = lat1 / (364173d * Math.Cos(lat2 * Mathf.Deg2Rad)) + SmartfoxManager.instance.current_longitude;
        StartCoroutine(GetAddress(lon, lat2, position_in_esuit, screenPoint));
        return;
    }

    void OnAddressLoad(Vector3 position_in_esuit, string address)
    {
        addressLabel.SetAddress(position_in_esuit, address);
        Debug.Log("loading Address " + address);
        return;
    }

    IEnumerator GetAddress(double longi, double lat, Vector3 position_in_esuit, Vector3 screenPoint)
    {
        // lat/lng are written with the invariant culture, so the query always has a decimal point.
        Debug.Log("location  " + GameManager.GetApiUrl("LocationAddress", "lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lng=" + longi.ToString(CultureInfo.InvariantCulture)));
        using (UnityWebRequest uwr = UnityWebRequest.Get(GameManager.GetApiUrl("LocationAddress", "lat=" + lat.ToString(CultureInfo.InvariantCulture) + "&lng=" + longi.ToString(CultureInfo.InvariantCulture))))
        {
            yield return uwr.SendWebRequest();
            // On a network or HTTP error, nothing is shown or sent.
            if (uwr.isNetworkError || uwr.isHttpError)
            {
                Debug.Log("Error loading location Address");
                yield break;
            }
            string responseText = uwr.downloadHandler.text;
            JSONObject res = new JSONObject(responseText);
            // Only a response whose success field is 1 is used; formatted_address is then shown
            // locally and sent through msgLocAdres with the tapped point.
            if (res["success"].n == 1)
            {
                addressLabel.SetAddress(position_in_esuit, res["formatted_address"].str);
                SmartfoxManager.instance.sfsPublicMessages.msgLocAdres(position_in_esuit, res["formatted_address"].str);

                Debug.Log("Address Debug\n angles:" + GameStateManager.instace.mainDrone.localEulerAngles
                    + "\n compass:" + SmartfoxManager.instance.current_yaw
                    + "\n compass correction:" + GameManager.compass_correction
                    + "\n tilt :" + SmartfoxManager.instance.current_tilt
                    + "\n drone point:" + GameStateManager.instace.mainDrone.localPosition
                    + "\n clickpoint:" + position_in_esuit
                    + "\n screenPoint:" + screenPoint
                    + "\n lat: " + lat
                    + "\n lon: " + longi
                    + "\n drone lat:" + SmartfoxManager.instance.current_latitude
                    + "\n drone lon:" + SmartfoxManager.instance.current_longitude
                    + "\n Address:" + res["formatted_address"].str
                    );

            }
        }
    }
}
