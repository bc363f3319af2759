/*
 * Fills a weather panel from a JSON report and converts it to metric or imperial units. Outside a
 * mission it requests the report for the current room over HTTP. In a mission it reads the report
 * string from the cached TSfsManager data, both at start and whenever the weather event fires.
 * UpdateValues renders the parsed report and shows the panel only when its success field is 1, and
 * Update re-renders whenever GameManager.isMetric differs from the units last rendered.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class WeatherReport : MonoBehaviour
{
    [SerializeField]
    private TMP_Text temparatureText;

    [SerializeField]
    private TMP_Text windText;

    [SerializeField]
    private TMP_Text windDirectionText;

    [SerializeField]
    private TMP_Text cloudsText;

    [SerializeField]
    private TMP_Text cloudsCeilingText;

    [SerializeField]
    private TMP_Text humidityText;

    [SerializeField]
    private TMP_Text rainText;

    [SerializeField]
    private TMP_Text visibilityText;

    [SerializeField]
    private GameObject reportObject;

    /// <summary>
    /// Units used for the last successful render; Update compares it to detect a units switch.
    /// </summary>
    private bool isMetric = false;

    /// <summary>
    /// Null until a report arrives, and UpdateValues does nothing while it is null.
    /// </summary>
    JSONObject weatherReport = null;

    // Start is called before the first frame update
    void Start()
    {
        // The subscription is made only in a mission, and OnDestroy removes it under the same
        // condition.
        if (GameStateManager.IsMission)
        {
            TSfsManager.OnWeatherReport += OnGetWeatherReport;
            // Reads any report that was already cached before the first event.
            OnGetWeatherReport();
        }
        else
        {
            StartCoroutine(GetWeatherReport());
        }
    }

    void OnDestroy()
    {
        if (GameStateManager.IsMission)
        {
            TSfsManager.OnWeatherReport -= OnGetWeatherReport;
        }
    }

    IEnumerator GetWeatherReport()
    {
        Debug.Log("GetWeatherReport");

        // The room Id is passed as a string parameter for the WeatherReport API URL.
        string url = GameManager.GetApiUrl("WeatherReport", "" + SmartfoxManager.instance.myRoom.Id);
        Debug.Log("GetWeatherReport  " + url);
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // On a network or HTTP error the panel stays hidden and the coroutine ends without a
            // retry.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("Error loading Weather report");
                yield break;
            }
            else
            {
                string txt = webRequest.downloadHandler.text;

                if (GameStateManager.IsMission)
                {
                    // Send Weather report to Pilot
                    SmartfoxManager.instance.sfsPublicMessages.SendWeatherReport(txt);
                }

                weatherReport = new JSONObject(txt);

                UpdateValues();
            }
        }
    }

    void Update()
    {
        if (isMetric != GameManager.isMetric)
        {
            UpdateValues();
        }
    }

    void UpdateValues()
    {
        if(weatherReport == null)
        {
            return;
        }

        // A report whose success field is not 1 leaves all texts and the panel unchanged.
        if (weatherReport["success"].n == 1.0f)
        {
            isMetric = GameManager.isMetric;

            if (GameManager.isMetric)
            {
                temparatureText.text = weatherReport["info"]["temperature"].n.ToString() + " °C";
                // Wind speed is in metres per second: 5 gives 18.0kph here and 11.2mph in the
                // imperial branch.
                windText.text = (weatherReport["info"]["windspeed"].n * 3.6f).ToString("0.0") + "kph";
                // Visibility is in metres: 10000 gives 10.0km here, or 6.2mi in the imperial
                // branch.
                visibilityText.text = (weatherReport["info"]["visibility"].n / 1000f).ToString("0.0") + "km";

                if (cloudsCeilingText != null)
                {
                    int ceilingValue = (int)weatherReport["info"]["clouds_ceilingM"].n;
                    // A ceiling of 0 is shown as "--" rather than as a number.
                    if (Mathf.Abs(ceilingValue) == 0)
                    {
                        cloudsCeilingText.text = "--";
                    }
                    else
                    {
                        cloudsCeilingText.text = ceilingValue.ToString() + "m";
                    }
                }
            }
            else
            {
                // Celsius to Fahrenheit: 20 becomes 68.0°F.
                temparatureText.text = ((weatherReport["info"]["temperature"].n * 9.0f / 5.0f)+32.0f).ToString("0.0") + "°F";
                windText.text = (weatherReport["info"]["windspeed"].n * 2.2369363f).ToString("0.0") + "mph";
                visibilityText.text = (weatherReport["info"]["visibility"].n / 1000f / 1.60934).ToString("0.0") + "mi";

                if(cloudsCeilingText != null)
				{
                    // The imperial branch reads the report's separate feet field instead of
                    // converting metres.
                    int ceilingValue = (int)weatherReport["info"]["clouds_ceilingFT"].n;
                    if (Mathf.Abs(ceilingValue) == 0)
                    {
                        cloudsCeilingText.text = "--";
                    }
                    else
                    {
                        cloudsCeilingText.text = ceilingValue.ToString() + "ft";
                    }
                }
            }

            cloudsText.text = weatherReport["info"]["clouds"].n.ToString() + "%";
            // Wind direction is optional; when it is absent, the text keeps its previous content.
            if (weatherReport["info"].HasField("wind_deg"))
            {
                windDirectionText.text = weatherReport["info"]["wind_deg"].str;
            }
            humidityText.text = weatherReport["info"]["humidity"].n.ToString() + "%";
            rainText.text = weatherReport["info"]["rain"].n.ToString() + "%";
            reportObject.SetActive(true);
        }

    }

    void OnGetWeatherReport()
    {
        if (!GameStateManager.IsMission)
        {
            return;
        }

        // Nothing happens until TSfsManager holds data; the report string is stored under
        // "report".
        if (TSfsManager.WeatherReportData != null)
        {
            string weatherText = TSfsManager.WeatherReportData.GetUtfString("report");
            weatherReport = new JSONObject(weatherText);

            UpdateValues();
        }
    }
}
