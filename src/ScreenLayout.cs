/*
 * Holds how one texture source is placed on screen: position, size, scale, offset, crop, rotation
 * and alpha. Scale starts at 1, and all instances share a reference size of 1280 by 720.
 */
using UnityEngine;

public class ScreenLayout
{
    public es source;
    public Texture texture;
    public Texture secondaryTexture;
    public double x;
    public double y;
    public double width;
    public double height;
    public double scaleX = 1d;
    public double scaleY = 1d;
    public double offsetX;
    public double offsetY;
    public double cropX;
    public double cropY;
    public double cropWidth;
    public double cropHeight;
    public static double referenceWidth = 1280d;
    public static double referenceHeight = 720d;
    public double rotation;
    public double alpha;
}
