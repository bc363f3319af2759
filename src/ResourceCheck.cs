/*
 * Grades the device for play and measures download speed. Awake finds the child canvas and colours
 * the CPU, GPU and memory indicators at once. CheckResource then runs the bandwidth coroutine.
 * That coroutine fetches the asset details from the server until one request succeeds and times
 * one download. It then colours the bandwidth indicator, raises BandwidthCheckEvent with a level
 * and saves the VideoQuality value to PlayerPrefs. CancelTest stops the coroutine and restores the
 * buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ResourceCheck : MonoBehaviour
{
    public Color green = Color.green;
    public Color yellow = Color.yellow;
    public Color red = Color.red;
    public Color gray = Color.gray;
    static private bool isInit = false;
    public static event Action<int> BandwidthCheckEvent = delegate { };
    private GameObject ResourceTestCanvas;

    public Image cpuCheckImage;
    public Image gpuCheckImage;
    public Image memoryCheckImage;
    public Image bandwidthCheckImage;

    public TMPro.TMP_Text bandwidthText;

    public GameObject startButton;
    public GameObject cancelButton;
    public GameObject DoneButton;
    public GameObject bandwidthLoading;
    
    private string filename = "";
    private string url = "";
    private float filesize = 0;
    private bool serverConnected = false;

    void Awake()
    {
        // Find looks only for a direct child named "ResourceCanvas"; if there is none, reading
        // gameObject here throws.
        ResourceTestCanvas = transform.Find("ResourceCanvas").gameObject;
        
        StartTest();
    }

    public void CheckResource()
    {
        
        ResourceTestCanvas.SetActive(true);
        UIDisable();
        bandwidthLoading.SetActive(true);
        StartCoroutine(BandwidthTest());
    }
    public void CloseCanvas()
    {
        ResourceTestCanvas.SetActive(false);
    }
    

    public void CancelTest()
    {
        // Stops every coroutine on this component, not only the bandwidth test.
        this.StopAllCoroutines();
        UIEnable(true);
        bandwidthLoading.SetActive(false);
    }

    /// <summary>
    /// true shows Done and Start and hides Cancel; false does the opposite.
    /// </summary>
    void UIEnable(bool enable)
    {
        DoneButton.SetActive(enable);
        startButton.SetActive(enable);
        cancelButton.SetActive(!enable);
    }
    void UIDisable()
    {
        DoneButton.SetActive(false);
        startButton.SetActive(false);
        cancelButton.SetActive(true);
    }
    
    public void StartTest()
    {
        //게임 하기에 적절한 품질인지 CPU Core 수와 Frequency를 체크
        cpuCheckImage.color = gray;
        gpuCheckImage.color = gray;
        memoryCheckImage.color = gray;
        bandwidthCheckImage.color = gray;
        // processorFrequency is in MHz. Two or more cores above 2500 is green, meeting only one of
        // the two conditions is yellow, and meeting neither is red. Example: four cores at 2400
        // MHz give yellow.
        if (SystemInfo.processorCount >= 2)
        {
            if (SystemInfo.processorFrequency > 2500)
            {
                cpuCheckImage.color = green;
            }
            else
            {
                cpuCheckImage.color = yellow;
            }
        }
        else
        {
            if (SystemInfo.processorFrequency > 2500)
            {
                cpuCheckImage.color = yellow;
            }
            else
            {
                cpuCheckImage.color = red;
            }
        }
        
        
        
        //gpu condition test
        if (SystemInfo.graphicsShaderLevel >= 40 && SystemInfo.graphicsMemorySize >= 2000)//MemorySize in MB
        {
            // Green needs graphicsShaderLevel 40 or more, Unity's value for shader model 4.0, plus
            // at least 2000 MB. Example: level 45 with 1500 MB gets yellow.
            gpuCheckImage.color = green;
        }
        else if (SystemInfo.graphicsShaderLevel >= 30 && SystemInfo.graphicsMemorySize >= 1000)
        {
            gpuCheckImage.color = yellow;
        }
        else
        {
            gpuCheckImage.color = red;
        }
    
        
        
         // systemMemorySize is in MB: 8000 and up is green, 3000 to 7999 is yellow, and below 3000
         // is red.
         if (SystemInfo.systemMemorySize >= 8000)
         {
            memoryCheckImage.color = green;
         }
         else if (SystemInfo.systemMemorySize >= 3000)
         {
             memoryCheckImage.color = yellow;
         }
         else
         {
             memoryCheckImage.color = red;
         }
    }
    
    IEnumerator BandwidthTest()
    {
        bool enableLowStreaming = false;
        string[] arguments = System.Environment.GetCommandLineArgs();
        
        if (arguments != null) 
        {
            for (int i = 0; i < arguments.Length; ++i) 
            {
                // The --lowstream argument forces video quality 2 and skips the speed measurement.
                if (arguments[i] == "--lowstream")
                {
                    enableLowStreaming = true;
                }
            }
        }

        // serverConnected persists on the instance, so the asset details are requested only until
        // the first success.
        if (!serverConnected)
        {
            
            string assetUrl = GameManager.baseServerUrl + "admin/apisessions.php?action=download_assets";
            using (UnityWebRequest w = UnityWebRequestTexture.GetTexture(assetUrl))
            {
                yield return w.SendWebRequest();

                if (w.result != UnityWebRequest.Result.ConnectionError && w.result != UnityWebRequest.Result.ProtocolError)
                {
                    
                    JSONObject m_iesModule = new JSONObject(w.downloadHandler.text, -2, false, false);
                    filename = "/" + m_iesModule["asset_filename"].str;
                    url = m_iesModule["asset_url"].str;
                   
                    int size = 0;
                    int.TryParse(m_iesModule["asset_size"].str, out size);
                    // This is integer arithmetic: asset_size 10000 gives 80, and 1234 gives 9
                    // after truncation. A value that fails to parse leaves 0, and sizes above
                    // int.MaxValue/8 wrap when multiplied.
                    filesize = (size*8)/1000;
                    serverConnected = true;
                }
            }
        }
        
        if(enableLowStreaming == true)
        {
            VideoQuality.instance.value = 2;
            yield return new WaitForEndOfFrame();
        }
        else
        {
             if (serverConnected == true)
             {
                 string assetUrl = url;
                 // A server name replaces the URL with that host plus the served file name, and
                 // the private-server setting overrides both with a fixed image.
                 if (!string.IsNullOrEmpty(GameManager.serverName))
                 {
                     assetUrl = "http://" + GameManager.serverName + (filename);
                 }

                 if (ServerSettingsPopup.privateServerSelected == 1)
                 {
                     assetUrl = GameManager.baseServerUrl + "data/image_10mb.png";
                 }
            
                 bandwidthText.text = "";
                
                 // Time.time advances once per frame, so the measured time also covers the wait
                 // until the frame after the download completes.
                 float startTime = Time.time; 
                 using (UnityWebRequest w = UnityWebRequestTexture.GetTexture(assetUrl))
                 {
                     yield return w.SendWebRequest();
                     
                     if (w.result != UnityWebRequest.Result.Success)
                     {
                         // A failed download marks the link red and sets quality 3 without raising
                         // the event.
                         bandwidthCheckImage.color = red;
                         VideoQuality.instance.value = 3;
                         Debug.Log(w.error);
                     }
                     else
                     {
                         Texture2D myTexture = DownloadHandlerTexture.GetContent(w);
                     
                         float downloadTime = Time.time - startTime;
                         // Example: a filesize of 80 downloaded in 4 seconds gives 20, shown as
                         // "20Mbps".
                         int speed = (int)((filesize) / downloadTime);
                     
                         
                         bandwidthText.text = speed.ToString() + "Mbps";
                         int level = 0;
                         // At or above thresholdNormal is level 0 and above thresholdLow is level
                         // 1. Anything else, including a speed exactly equal to thresholdLow, is
                         // level 2.
                         if(speed >= ServerSelection.thresholdNormal)
                         {
                             bandwidthCheckImage.color = green;
                             level = 0;
                         }
                         else if(speed > ServerSelection.thresholdLow)
                         {
                             bandwidthCheckImage.color = yellow;
                             level = 1;
                         }
                         else
                         {
                             bandwidthCheckImage.color = red;
                             level = 2;
                         }

                         BandwidthCheckEvent?.Invoke(level);
                     }
                 }
                
                 UIEnable(true);;
                 bandwidthLoading.SetActive(false);

                 
                 // Saves whatever value VideoQuality holds at this point.
                 PlayerPrefs.SetInt("VideoQuality", VideoQuality.instance.value);
                 PlayerPrefs.Save();
             }
        }
       
        
    }
    
    
}
