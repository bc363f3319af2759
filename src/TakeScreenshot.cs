/*
 * Saves screenshots in two ways. Pressing F9 writes the full screen to the next unused
 * screenshotN.png in the working directory. A separate coroutine pair renders the main camera into
 * a 600x600 render texture, reads it back and writes it as a PNG.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TakeScreenshot : MonoBehaviour
{

    IEnumerator TakeScreenShots()
    {
        yield return new WaitForEndOfFrame();

        Debug.Log("TakeScreenShots 1");

        yield return StartCoroutine(TakeSnapShot(600, 600, "screentest.png"));
        Debug.Log("TakeScreenShots 2");
    }

    public UnityEngine.UI.CanvasScaler canvasScale;
    public Canvas canvas;
    /// <summary>
    /// Kept across presses, so each search continues from the last number used.
    /// </summary>
    int index = 0;
    RenderTexture rt;

    void Awake()
    {
    }

    void Update()
    {
        if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F9))
        {
            string path;
            // Example: if index is 0 and screenshot1.png and screenshot2.png exist, the loop tries
            // 1 and 2 and settles on screenshot3.png.
            do
            {
                index++;
                path = "screenshot" + index + ".png";
            } while (System.IO.File.Exists(path));

            UnityEngine.ScreenCapture.CaptureScreenshot(path);
        }
    }

    IEnumerator TakeSnapShot(int width, int height, string file)
    {
        rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);
        rt.useMipMap = false;
        rt.antiAliasing = 1;

        // Making rt active means ReadPixels below copies from rt rather than from the screen.
        RenderTexture.active = rt;

        Camera.main.targetTexture = rt;

        // Waiting for the end of the frame lets the camera render into rt before its pixels are
        // read.
        yield return new WaitForEndOfFrame();

        Texture2D snapshot = new Texture2D(width, height, TextureFormat.ARGB32, false);

        snapshot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
        snapshot.Apply();
        var bytes = snapshot.EncodeToPNG();

        System.IO.File.WriteAllBytes(file, bytes);

        // The camera and the active target are released before rt is destroyed.
        Camera.main.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);
        yield return null;
    }

    class ScreenshotData
    {
        public string label;
        public int index;
        public int count;
    }
}
