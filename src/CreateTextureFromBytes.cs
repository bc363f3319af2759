/*
 * When the component starts, it builds a 30 by 30 ARGB32 texture without mipmaps and uploads it
 * with Apply.
 */
using UnityEngine;

public class CreateTextureFromBytes : MonoBehaviour
{
    private void Start()
    {
        int width = 30;
        int height = 30;

        // Create a 30x30 texture
        Texture2D texture1 = new Texture2D(width, height, TextureFormat.ARGB32, false);
        
        texture1.Apply();
    }

    private void Update()
    {
        
    }
}
