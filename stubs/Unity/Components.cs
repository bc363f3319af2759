// Stand-in for the Unity engine: renderers, cameras, lights, audio, physics and animation components and
// their assets. Plain state: nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Gives a new shader for any name, whereas Unity returns null when no shader has that
        /// name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
        public int renderQueue;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Copies only the shader, name and stored properties; offset, scale and render queue start
        /// at defaults, while Unity's copy keeps them.
        /// </summary>
        public Material(Material source) { shader = source.shader; foreach (var p in source.props) props[p.Key] = p.Value; name = source.name; }
        public void SetColor(string n, Color c) => props[n] = c;
        /// <summary>
        /// Setting by ID stores the value under the ID's digits rather than the property name, so
        /// GetColor("_Color") does not see a SetColor by PropertyToID("_Color"); in Unity both
        /// reach the same property.
        /// </summary>
        public void SetColor(int id, Color c) => props[id.ToString()] = c;
        public Color GetColor(string n) => props.TryGetValue(n, out var v) && v is Color c ? c : Color.white;
        public Color GetColor(int id) => GetColor(id.ToString());
        public void SetFloat(string n, float f) => props[n] = f;
        public void SetFloat(int id, float f) => props[id.ToString()] = f;
        public float GetFloat(string n) => props.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInt(string n, int i) => props[n] = (float)i;
        public int GetInt(string n) => (int)GetFloat(n);
        public void SetVector(string n, Vector4 v) => props[n] = v;
        public Vector4 GetVector(string n) => props.TryGetValue(n, out var v) && v is Vector4 x ? x : Vector4.zero;
        public void SetTexture(string n, Texture t) => props[n] = t;
        public void SetTexture(int id, Texture t) => props[id.ToString()] = t;
        public Texture GetTexture(string n) => props.TryGetValue(n, out var v) ? v as Texture : null;
        public bool HasProperty(string n) => true;
        public void EnableKeyword(string k) { }
        public void DisableKeyword(string k) { }
        /// <summary>
        /// The property name is ignored, so any texture's offset or scale lands in the main texture
        /// fields; Unity keeps them per texture property.
        /// </summary>
        public void SetTextureOffset(string n, Vector2 o) => mainTextureOffset = o;
        public void SetTextureScale(string n, Vector2 s) => mainTextureScale = s;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R8 = 63, BGRA32 = 14, RGBAFloat = 20, YUY2 = 21 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, DefaultHDR = 9 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { Reinitialize(width, height, format, mipChain); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain, bool linear) : this(width, height, format, mipChain) { }
        /// <summary>
        /// Both give a 4x4 texture of all-zero pixels, not white or opaque black as in Unity.
        /// </summary>
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        public bool Reinitialize(int w, int h) => Reinitialize(w, h, format, false);
        public bool Reinitialize(int w, int h, TextureFormat f, bool mip) { width = w; height = h; format = f; pixels = new Color32[Math.Max(0, w * h)]; return true; }
        public bool Resize(int w, int h) => Reinitialize(w, h);
        public bool Resize(int w, int h, TextureFormat f, bool mip) => Reinitialize(w, h, f, mip);
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
        /// <summary>
        /// Out-of-range coordinates give Color.clear here; Unity clamps or repeats them according
        /// to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? (Color)pixels[y * width + x] : Color.clear;
        public Color[] GetPixels() => pixels.Select(p => (Color)p).ToArray();
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels(Color[] c) { for (int i = 0; i < Math.Min(c.Length, pixels.Length); i++) pixels[i] = c[i]; }
        public void SetPixels32(Color32[] c) { for (int i = 0; i < Math.Min(c.Length, pixels.Length); i++) pixels[i] = c[i]; }
        public void LoadRawTextureData(byte[] data) { }
        public void LoadRawTextureData(IntPtr data, int size) { }
        /// <summary>
        /// A zero-filled buffer of four bytes per pixel whatever the format, where Unity returns
        /// the texture's data.
        /// </summary>
        public byte[] GetRawTextureData() => new byte[width * height * 4];
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void UpdateExternalTexture(IntPtr p) { }
        public byte[] EncodeToPNG() => ImageConversion.EncodeToPNG(this);
        /// <summary>
        /// Both JPG forms return the bytes EncodeToPNG gives, quality ignored, where Unity writes a
        /// JPEG.
        /// </summary>
        public byte[] EncodeToJPG() => ImageConversion.EncodeToPNG(this);
        public byte[] EncodeToJPG(int quality) => ImageConversion.EncodeToPNG(this);
        public bool LoadImage(byte[] data) => ImageConversion.LoadImage(this, data);
        public bool LoadImage(byte[] data, bool markNonReadable) => ImageConversion.LoadImage(this, data);
    }

    public static class ImageConversion
    {
        /// <summary>Reads the size of a PNG or JPEG; the picture itself stays blank.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50)
            {
                int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19], h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
                return tex.Reinitialize(w, h);
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) return false;
                    int marker = data[i + 1], len = data[i + 2] << 8 | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) return tex.Reinitialize(data[i + 7] << 8 | data[i + 8], data[i + 5] << 8 | data[i + 6]);
                    i += 2 + len;
                }
            }
            return false;
        }
        /// <summary>
        /// Only a 24-byte header carrying width and height, which this stub's LoadImage reads back,
        /// so encoding then loading keeps the size but no pixels; Unity writes the whole image.
        /// </summary>
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            var b = new byte[24];
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52 }.CopyTo(b, 0);
            b[16] = (byte)(tex.width >> 24); b[17] = (byte)(tex.width >> 16); b[18] = (byte)(tex.width >> 8); b[19] = (byte)tex.width;
            b[20] = (byte)(tex.height >> 24); b[21] = (byte)(tex.height >> 16); b[22] = (byte)(tex.height >> 8); b[23] = (byte)tex.height;
            return b;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;
        public bool enableRandomWrite, useMipMap, autoGenerateMips;
        public int antiAliasing = 1;
        public RenderTexture(int w, int h, int depth) { width = w; height = h; this.depth = depth; }
        public RenderTexture(int w, int h, int depth, RenderTextureFormat f) : this(w, h, depth) { format = f; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        public static RenderTexture GetTemporary(int w, int h, int d = 0) => new RenderTexture(w, h, d);
        public static RenderTexture GetTemporary(int w, int h, int d, RenderTextureFormat f) => new RenderTexture(w, h, d, f);
        public static void ReleaseTemporary(RenderTexture t) { }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];
        public string deviceName;
        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame => false;
        public float requestedFPS;
        public int videoRotationAngle => 0;
        public WebCamTexture() { }
        public WebCamTexture(string device) { deviceName = device; }
        public WebCamTexture(string device, int w, int h) { deviceName = device; width = w; height = h; }
        public WebCamTexture(int w, int h) { width = w; height = h; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public Color32[] GetPixels32() => new Color32[width * height];
    }
    public struct WebCamDevice { public string name; public bool isFrontFacing; }

    public enum SpriteMeshType { FullRect, Tight }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>
        /// Measured in pixels, not divided by pixelsPerUnit: a 200x100 rect at 100 gives 200x100
        /// here but 2x1 in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width, rect.height, 0));
        public float pixelsPerUnit { get; private set; } = 100f;
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot) => Create(tex, rect, pivot, 100f);
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot, float ppu) => new Sprite { texture = tex, rect = rect, pivot = pivot, pixelsPerUnit = ppu, name = tex?.name ?? "" };
        public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot, float ppu, uint extrude, SpriteMeshType type) => Create(tex, rect, pivot, ppu);
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These arrays are handed out and kept as they are, so editing an array read from a mesh
        /// changes the mesh; Unity's getters return copies.
        /// </summary>
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public Bounds bounds;
        public int vertexCount => vertices.Length;
        public int subMeshCount = 1;
        public Rendering.IndexFormat indexFormat;
        public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
        public void SetVertices(List<Vector3> v) => vertices = v.ToArray();
        /// <summary>
        /// The submesh index is ignored, so all submeshes share one triangle list; Unity keeps one
        /// list per submesh.
        /// </summary>
        public void SetTriangles(List<int> t, int sub) => triangles = t.ToArray();
        public void SetTriangles(int[] t, int sub) => triangles = t;
        public void SetUVs(int channel, List<Vector2> u) { if (channel == 0) uv = u.ToArray(); else uv2 = u.ToArray(); }
        public void SetNormals(List<Vector3> n) => normals = n.ToArray();
        public void SetColors(List<Color> c) => colors = c.ToArray();
        public int[] GetTriangles(int sub) => triangles;
        /// <summary>
        /// Every normal points up instead of being derived from the triangles as in Unity.
        /// </summary>
        public void RecalculateNormals() { normals = new Vector3[vertices.Length]; for (int i = 0; i < normals.Length; i++) normals[i] = Vector3.up; }
        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (var v in vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateTangents() { }
        public void MarkDynamic() { }
        public void UploadMeshData(bool noLongerReadable) { }
    }

    public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

    public class Renderer : Component
    {
        Material[] mats = { new Material((Shader)null) };
        [NonSerialized] bool instanced;
        public bool enabled = true;
        /// <summary>As in Unity, the first use gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (mats.Length == 0) return null;
                if (!instanced && mats[0] != null) { mats[0] = new Material(mats[0]); instanced = true; }
                return mats[0];
            }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = true; }
        }
        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; instanced = false; } }
        /// <summary>
        /// Both getters return the renderer's own array with no per-renderer copies; Unity's
        /// materials getter returns instantiated copies.
        /// </summary>
        public Material[] materials { get => mats; set => mats = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => mats; set => mats = value ?? new Material[0]; }
        /// <summary>
        /// A unit box at the transform whatever is drawn; Unity's bounds enclose the geometry.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
        public void SetPropertyBlock(MaterialPropertyBlock b) { }
        public void GetPropertyBlock(MaterialPropertyBlock b) { }
    }
    public class MaterialPropertyBlock { public void SetColor(string n, Color c) { } public void SetFloat(string n, float f) { } public void SetTexture(string n, Texture t) { } }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; public Transform[] bones = new Transform[0]; public void SetBlendShapeWeight(int i, float w) { } }
    public class SpriteRenderer : Renderer { public Sprite sprite; public Color color = Color.white; public bool flipX, flipY; public Vector2 size; }
    public class TrailRenderer : Renderer { public float time; public bool emitting = true; public void Clear() { } }
    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };
        public float startWidth, endWidth, widthMultiplier = 1f;
        public Color startColor, endColor;
        public bool useWorldSpace = true, loop;
        public AnimationCurve widthCurve = new AnimationCurve();
        public Gradient colorGradient = new Gradient();
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int i, Vector3 p) => points[i] = p;
        public Vector3 GetPosition(int i) => points[i];
        public void SetPositions(Vector3[] p) { points = (Vector3[])p.Clone(); }
        public int GetPositions(Vector3[] p) { Array.Copy(points, p, Math.Min(p.Length, points.Length)); return points.Length; }
        public void SetVertexCount(int n) => positionCount = n;
        public void SetWidth(float s, float e) { startWidth = s; endWidth = e; }
        public void SetColors(Color s, Color e) { startColor = s; endColor = e; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
        /// <summary>
        /// Alpha keys are ignored: colour keys red at 0 and blue at 1 give 75% red at t 0.25 with
        /// the keys' own alpha, where Unity also blends the alpha keys.
        /// </summary>
        public Color Evaluate(float t)
        {
            if (colorKeys.Length == 0) return Color.white;
            var k = colorKeys.OrderBy(x => x.time).ToArray();
            if (t <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
                if (t <= k[i].time) return Color.Lerp(k[i - 1].color, k[i].color, (t - k[i - 1].time) / (k[i].time - k[i - 1].time));
            return k[k.Length - 1].color;
        }
    }
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color c, float t) { color = c; time = t; } }
    public struct GradientAlphaKey { public float alpha, time; public GradientAlphaKey(float a, float t) { alpha = a; time = t; } }

    public struct Keyframe { public float time, value, inTangent, outTangent; public Keyframe(float t, float v) { time = t; value = v; inTangent = outTangent = 0; } public Keyframe(float t, float v, float i, float o) { time = t; value = v; inTangent = i; outTangent = o; } }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public WrapMode preWrapMode, postWrapMode;
        /// <summary>
        /// Keys keep the given order and Evaluate expects ascending times; Unity sorts them.
        /// </summary>
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        /// <summary>
        /// A key at an existing time is added again; Unity leaves the curve unchanged and returns
        /// -1.
        /// </summary>
        public int AddKey(float time, float value) { var l = keys.ToList(); l.Add(new Keyframe(time, value)); keys = l.OrderBy(k => k.time).ToArray(); return Array.FindIndex(keys, k => k.time == time); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>
        /// Straight lines between keys, ignoring tangents and wrap modes: EaseInOut(0,0,1,1) at
        /// 0.25 gives 0.25 here but about 0.156 in Unity.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (t - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum StereoTargetEyeMask { None, Left, Right, Both }
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera") && c.isActiveAndEnabled);
        /// <summary>
        /// Always the main camera, whereas Unity gives the camera rendering right now, or null.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        public float stereoSeparation = 0.022f;
        public static float HorizontalToVerticalFieldOfView(float h, float aspect) => 2f * Mathf.Atan(Mathf.Tan(h * Mathf.Deg2Rad / 2f) / aspect) * Mathf.Rad2Deg;
        /// <summary>
        /// aspect stays 16/9 while pixelWidth and pixelHeight follow the screen, so they can
        /// disagree; Unity's aspect follows the viewport by default.
        /// </summary>
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth, aspect = 16f / 9f;
        public bool orthographic;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);
        public StereoTargetEyeMask stereoTargetEye = StereoTargetEyeMask.Both;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        /// <summary>
        /// Stays identity whatever the field of view, unlike Unity.
        /// </summary>
        public Matrix4x4 projectionMatrix = Matrix4x4.identity;
        public Matrix4x4 worldToCameraMatrix => transform.worldToLocalMatrix;
        public Matrix4x4 cameraToWorldMatrix => transform.localToWorldMatrix;
        public void Render() { }
        public void ResetProjectionMatrix() { }
        public void ResetAspect() { }
        public void AddCommandBuffer(Rendering.CameraEvent e, Rendering.CommandBuffer b) { }
        public void RemoveCommandBuffer(Rendering.CameraEvent e, Rendering.CommandBuffer b) { }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var local = transform.InverseTransformPoint(p);
            if (orthographic)
                return new Vector3(pixelWidth * (0.5f + local.x / (2f * orthographicSize * aspect)), pixelHeight * (0.5f + local.y / (2f * orthographicSize)), local.z);
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3(pixelWidth * (0.5f + 0.5f * f * local.x / (z * aspect)), pixelHeight * (0.5f + 0.5f * f * local.y / z), local.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { var s = WorldToScreenPoint(p); return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            if (orthographic)
                return transform.TransformPoint(new Vector3((s.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect, (s.y / pixelHeight - 0.5f) * 2f * orthographicSize, s.z));
            float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (s.x / pixelWidth - 0.5f) * 2f * s.z * aspect / f, y = (s.y / pixelHeight - 0.5f) * 2f * s.z / f;
            return transform.TransformPoint(new Vector3(x, y, s.z));
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z));
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        /// <summary>
        /// Starts at the camera position and fans out even when orthographic; Unity starts at the
        /// near plane and keeps orthographic rays parallel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 s) { var far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)); return new Ray(transform.position, far - transform.position); }
        public Ray ViewportPointToRay(Vector3 v) => ScreenPointToRay(ViewportToScreenPoint(v));
    }

    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public class Light : Behaviour { public float intensity = 1f, range = 10f, spotAngle = 30f, shadowStrength = 1f; public Color color = Color.white; public LightType type = LightType.Directional; public LightShadows shadows; }

    public static class RenderSettings
    {
        public static Color ambientLight = Color.gray, fogColor = Color.gray;
        public static float ambientIntensity = 1f, fogDensity;
        public static bool fog;
        public static Material skybox;
        public static Light sun;
    }
    public static class QualitySettings { public static int vSyncCount, antiAliasing; public static int GetQualityLevel() => 0; public static void SetQualityLevel(int l) { } public static string[] names => new[] { "Default" }; }
    public static class Graphics
    {
        public static void Blit(Texture s, RenderTexture d) { }
        public static void Blit(Texture s, RenderTexture d, Material m) { }
        public static void CopyTexture(Texture s, Texture d) { }
        public static void ExecuteCommandBuffer(Rendering.CommandBuffer b) { }
    }
    public static class GL { public static void InvalidateState() { } public static void IssuePluginEvent(IntPtr f, int e) { } public static void Clear(bool d, bool c, Color col) { } }
    public static class Gizmos { public static Color color; public static void DrawLine(Vector3 a, Vector3 b) { } public static void DrawSphere(Vector3 c, float r) { } public static void DrawWireSphere(Vector3 c, float r) { } public static void DrawWireCube(Vector3 c, Vector3 s) { } public static void DrawCube(Vector3 c, Vector3 s) { } public static void DrawRay(Vector3 a, Vector3 d) { } }

    // Audio
    public enum AudioType { UNKNOWN, ACC, AIFF, MPEG = 13, OGGVORBIS = 14, WAV = 20 }
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        /// <summary>
        /// The reader is never called, so the clip stays silent, where Unity calls it for samples.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback reader) => Create(name, lengthSamples, channels, frequency, stream);
        public delegate void PCMReaderCallback(float[] data);
        public bool SetData(float[] d, int offset) { Array.Copy(d, 0, data, offset, Math.Min(d.Length, Math.Max(0, data.Length - offset))); return true; }
        public bool GetData(float[] d, int offset) { Array.Copy(data, offset, d, 0, Math.Min(d.Length, Math.Max(0, data.Length - offset))); return true; }
        public bool LoadAudioData() => true;
    }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public class AudioSource : Behaviour
    {
        bool playing;
        float started;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time, spatialBlend, panStereo, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
        public bool loop, mute, playOnAwake = true, spatialize, bypassEffects;
        public int priority = 128, timeSamples;
        public AudioRolloffMode rolloffMode;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        /// <summary>Playing until Stop or Pause, or until the clip's length has passed since Play unless it loops.</summary>
        public bool isPlaying => playing && enabled && gameObject.activeInHierarchy && clip != null && (loop || Time.time - started < clip.length);
        /// <summary>The clips played through PlayOneShot, oldest first: what a run or test can check.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() { playing = clip != null; time = 0f; started = Time.time; }
        /// <summary>
        /// Both delayed forms start at once, where Unity waits.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float d) => Play();
        public void PlayOneShot(AudioClip c) { if (c != null) oneShots.Add(c); }
        public void PlayOneShot(AudioClip c, float volumeScale) => PlayOneShot(c);
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        /// <summary>
        /// The start time from Play is kept, so paused time counts: a 2 s clip played at 0, paused
        /// at 1, resumed at 3 reports not playing; Unity resumes where it paused.
        /// </summary>
        public void UnPause() { playing = clip != null; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 p, float v) { }
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);
        public void GetSpectrumData(float[] samples, int channel, FFTWindow w) => Array.Clear(samples, 0, samples.Length);
        public void SetSpatializerFloat(int i, float v) { }
    }
    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }
    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }
    public struct AudioConfiguration { public int sampleRate, dspBufferSize; public AudioSpeakerMode speakerMode; }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6 }
    public static class AudioSettings
    {
        public static int outputSampleRate => 48000;
        public static double dspTime => Time.time;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;
        public static AudioConfiguration GetConfiguration() => new AudioConfiguration { sampleRate = 48000, dspBufferSize = 1024, speakerMode = AudioSpeakerMode.Stereo };
        public static bool Reset(AudioConfiguration c) => true;
        public static void GetDSPBufferSize(out int length, out int num) { length = 1024; num = 4; }
    }
    public static class Microphone
    {
        /// <summary>No microphone is attached unless a run lists one.</summary>
        public static string[] devices { get; set; } = new string[0];
        static readonly HashSet<string> recording = new HashSet<string>();
        public static AudioClip Start(string device, bool loop, int seconds, int frequency)
        {
            if (devices.Length == 0) return null;
            recording.Add(device ?? "");
            return AudioClip.Create("Microphone", seconds * frequency, 1, frequency, false);
        }
        public static void End(string device) => recording.Remove(device ?? "");
        public static bool IsRecording(string device) => recording.Contains(device ?? "");
        public static int GetPosition(string device) => 0;
        public static void GetDeviceCaps(string device, out int min, out int max) { min = 0; max = 0; }
    }

    // Physics
    public enum ForceMode { Force, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Only the instant modes act, Impulse adding f/mass (mass 2, impulse 4 adds 2); Force and
        /// Acceleration do nothing and velocity never moves the body, unlike Unity.
        /// </summary>
        public void AddForce(Vector3 f, ForceMode m = ForceMode.Force) { if (m == ForceMode.VelocityChange) velocity += f; else if (m == ForceMode.Impulse) velocity += f / mass; }
        public void AddForce(float x, float y, float z) => AddForce(new Vector3(x, y, z));
        public void AddRelativeForce(Vector3 f, ForceMode m = ForceMode.Force) => AddForce(transform.TransformDirection(f), m);
        public void AddTorque(Vector3 t, ForceMode m = ForceMode.Force) { }
        public void AddRelativeTorque(Vector3 t, ForceMode m = ForceMode.Force) { }
        public void AddExplosionForce(float f, Vector3 p, float r) { }
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;
        public void Sleep() { }
        public void WakeUp() { }
    }
    public class Rigidbody2D : Component { public Vector2 velocity; public float gravityScale = 1f; public bool isKinematic; }
    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public PhysicMaterial material, sharedMaterial;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Vector3 ClosestPoint(Vector3 p) => transform.position;
    }
    public class PhysicMaterial : Object { }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1; }
    public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }
    /// <summary>
    /// Move ignores collisions; SimpleMove keeps y and adds no gravity, where Unity drops y and
    /// applies gravity.
    /// </summary>
    public class CharacterController : Collider { public bool isGrounded; public Vector3 velocity; public CollisionFlags Move(Vector3 m) { transform.position += m; return CollisionFlags.None; } public bool SimpleMove(Vector3 s) { transform.position += s * Time.deltaTime; return true; } }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public class Collider2D : Component { public bool enabled = true, isTrigger; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one, offset; }
    public class Collision { public GameObject gameObject; public Collider collider; public Transform transform => gameObject?.transform; public Rigidbody rigidbody; public ContactPoint[] contacts = new ContactPoint[0]; public Vector3 relativeVelocity; public ContactPoint GetContact(int i) => contacts[i]; public int contactCount => contacts.Length; }
    public struct ContactPoint { public Vector3 point, normal; public Collider thisCollider, otherCollider; }
    public struct RaycastHit { public Vector3 point, normal; public float distance; public Collider collider; public Transform transform => collider?.transform; public Rigidbody rigidbody => collider?.attachedRigidbody; public Vector2 textureCoord; public int triangleIndex; }
    public class Collision2D { public GameObject gameObject; }
    public struct RaycastHit2D { public Collider2D collider; public Vector2 point; public Transform transform => collider?.transform; }
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public static bool queriesHitTriggers = true;
        // No physics world is simulated: casts hit nothing.
        public static bool Raycast(Vector3 origin, Vector3 dir) => false;
        public static bool Raycast(Vector3 origin, Vector3 dir, float max) => false;
        public static bool Raycast(Vector3 origin, Vector3 dir, float max, int mask) => false;
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max, int mask) { hit = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float max, int mask, QueryTriggerInteraction q) { hit = default; return false; }
        public static bool Raycast(Ray ray) => false;
        public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float max) { hit = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hit, float max, int mask) { hit = default; return false; }
        public static bool Raycast(Ray ray, float max, int mask) => false;
        public static RaycastHit[] RaycastAll(Ray ray) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float max) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Vector3 o, Vector3 d, float max) => new RaycastHit[0];
        public static RaycastHit[] RaycastAll(Ray ray, float max, int mask) => new RaycastHit[0];
        public static bool SphereCast(Vector3 o, float r, Vector3 d, out RaycastHit hit, float max) { hit = default; return false; }
        public static bool SphereCast(Ray ray, float r, out RaycastHit hit, float max) { hit = default; return false; }
        public static Collider[] OverlapSphere(Vector3 p, float r) => new Collider[0];
        public static Collider[] OverlapSphere(Vector3 p, float r, int mask) => new Collider[0];
        public static bool Linecast(Vector3 a, Vector3 b) => false;
        public static bool Linecast(Vector3 a, Vector3 b, out RaycastHit hit) { hit = default; return false; }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { }
    }
    public static class Physics2D { public static RaycastHit2D Raycast(Vector2 o, Vector2 d) => default; public static RaycastHit2D Raycast(Vector2 o, Vector2 d, float max) => default; }
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only these built-in names are known; a project-defined layer gives -1 here and GetMask
        /// skips it.
        /// </summary>
        public static int NameToLayer(string n) => Array.IndexOf(layers, n);
        public static string LayerToName(int l) => l >= 0 && l < layers.Length ? layers[l] : "";
        public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }

    // Animation
    public class RuntimeAnimatorController : Object { }
    public class Avatar : Object { }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    /// <summary>
    /// IsName and IsTag always give false; Unity matches the current state.
    /// </summary>
    public struct AnimatorStateInfo { public float normalizedTime, length, speed; public int fullPathHash, shortNameHash; public bool IsName(string n) => false; public bool IsTag(string t) => false; }
    public enum HumanBodyBones { Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head, LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand }
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public Avatar avatar;
        public AnimatorCullingMode cullingMode;
        /// <summary>The last state played or cross-faded, what a run can check.</summary>
        public string currentState;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out var v) && v is bool b && b;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public void SetFloat(string n, float v, float damp, float dt) => parameters[n] = v;
        public float GetFloat(string n) => parameters.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public void SetInteger(string n, int v) => parameters[n] = v;
        public int GetInteger(string n) => parameters.TryGetValue(n, out var v) && v is int i ? i : 0;
        public void SetTrigger(string n) => parameters[n] = true;
        public void ResetTrigger(string n) => parameters.Remove(n);
        public void Play(string state) => currentState = state;
        public void Play(string state, int layer) => currentState = state;
        public void Play(string state, int layer, float t) => currentState = state;
        public void CrossFade(string state, float d) => currentState = state;
        public void CrossFadeInFixedTime(string state, float d) => currentState = state;
        public void Rebind() { }
        public void Update(float dt) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { normalizedTime = 1f };
        public Transform GetBoneTransform(HumanBodyBones b) => null;
        public void SetLayerWeight(int layer, float w) { }
        public static int StringToHash(string n) => n.GetHashCode();
    }
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool isPlaying { get; private set; }
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string n) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
        public void Stop(string n) { isPlaying = false; }
        public bool IsPlaying(string n) => isPlaying;
        /// <summary>
        /// A new state each time, so values set through it are lost, unlike Unity.
        /// </summary>
        public AnimationState this[string n] => new AnimationState();
    }
    public class AnimationState { public float speed = 1f, time, normalizedTime, length; public WrapMode wrapMode; }
    public class AnimationClip : Object { public float length; public bool legacy; public WrapMode wrapMode; }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped => !isPlaying;
        public bool isEmitting => isPlaying;
        public int particleCount => particles.Length;
        public MainModule main => new MainModule(this);
        /// <summary>
        /// Each read builds a new module with its own properties, so settings written through
        /// emission or shape are lost; Unity's modules write through.
        /// </summary>
        public EmissionModule emission => new EmissionModule();
        public ShapeModule shape => new ShapeModule();
        public float duration = 5f, startLifetime = 5f, startSpeed = 5f, startSize = 1f;
        public Color startColor = Color.white;
        public bool loop = true;
        internal MinMaxCurve simulationSpeed = 1f;
        Particle[] particles = new Particle[0];
        public struct Particle { public Vector3 position, velocity, rotation3D; public float startSize, remainingLifetime, startLifetime, rotation; public Color32 startColor; }
        public void SetParticles(Particle[] p, int size) { particles = new Particle[size]; Array.Copy(p, particles, size); }
        public void SetParticles(Particle[] p) => SetParticles(p, p.Length);
        public int GetParticles(Particle[] p) { int n = Math.Min(p.Length, particles.Length); Array.Copy(particles, p, n); return n; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Stop(bool withChildren, ParticleSystemStopBehavior b) { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public void Simulate(float t) { }
        public bool IsAlive() => isPlaying;
        public bool IsAlive(bool withChildren) => isPlaying;
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
            /// <summary>
            /// Only constant is kept: MinMaxCurve(1, 3) stores 3.
            /// </summary>
            public MinMaxCurve startSize { get => ps.startSize; set => ps.startSize = value.constant; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value.constant; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value.constant; }
            public MinMaxCurve simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public bool loop { get => ps.loop; set => ps.loop = value; }
            public ParticleSystemStopAction stopAction { get; set; }
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
            public int maxParticles { get; set; }
            public bool playOnAwake { get; set; }
        }
        public struct EmissionModule { public bool enabled { get; set; } public MinMaxCurve rateOverTime { get; set; } public MinMaxCurve rateOverDistance { get; set; } }
        public struct ShapeModule { public bool enabled { get; set; } public float radius { get; set; } public float angle { get; set; } }
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float c) { constant = c; constantMin = c; constantMax = c; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color c) { color = c; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
    }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public class ParticleSystemRenderer : Renderer { }

    public class LODGroup : Component { }
    public class Terrain : Component { public static Terrain activeTerrain; public float SampleHeight(Vector3 p) => 0f; }
    public class Skybox : Behaviour { public Material material; }
    public class ReflectionProbe : Behaviour { }

    public class TextAsset : Object
    {
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text ?? "");
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>
    /// The copy constructor copies nothing, where Unity copies the source style.
    /// </summary>
    public class GUIStyle { public int fontSize; public Color normalTextColor; public GUIStyleState normal = new GUIStyleState(); public GUIStyle() { } public GUIStyle(GUIStyle o) { } }
    public class GUIStyleState { public Color textColor; }
    public class GUIContent { public string text; public GUIContent(string t) { text = t; } }
    public class GUISkin : Object { public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle(); }
    public static class GUI
    {
        public static Color color = Color.white;
        public static GUISkin skin = new GUISkin();
        public static bool enabled = true;
        public static void Label(Rect r, string t) { }
        public static void Label(Rect r, string t, GUIStyle s) { }
        public static bool Button(Rect r, string t) => false;
        public static void Box(Rect r, string t) { }
        public static void DrawTexture(Rect r, Texture t) { }
        public static string TextField(Rect r, string t) => t;
    }
    public static class GUILayout
    {
        public static void Label(string t, params GUILayoutOption[] o) { }
        public static bool Button(string t, params GUILayoutOption[] o) => false;
        public static void BeginArea(Rect r) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static void Space(float p) { }
        public static GUILayoutOption Width(float w) => new GUILayoutOption();
        public static GUILayoutOption Height(float h) => new GUILayoutOption();
    }
    public sealed class GUILayoutOption { }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum IndexFormat { UInt16, UInt32 }
    public enum CameraEvent { BeforeDepthTexture, AfterDepthTexture, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffects, AfterImageEffects, AfterEverything }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
    public class CommandBuffer
    {
        public string name;
        public void Clear() { }
        public void Blit(Texture s, RenderTargetIdentifier d) { }
        public void IssuePluginEvent(IntPtr f, int e) { }
        public void Release() { }
        public void SetViewMatrix(Matrix4x4 m) { }
        public void SetProjectionMatrix(Matrix4x4 m) { }
        public void SetRenderTarget(RenderTargetIdentifier t) { }
        public void ClearRenderTarget(bool depth, bool color, Color c) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 m, Material mat) { }
        public void DrawRenderer(Renderer r, Material mat) { }
    }
    public struct RenderTargetIdentifier { public static implicit operator RenderTargetIdentifier(Texture t) => new RenderTargetIdentifier(); public RenderTargetIdentifier(BuiltinRenderTextureType t) { } }
    public enum BuiltinRenderTextureType { CameraTarget = -2, CurrentActive = 1 }
    public class Volume : Behaviour { public float weight = 1f; public VolumeProfile profile, sharedProfile; }
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public bool TryGet<T>(out T c) where T : VolumeComponent { c = components.OfType<T>().FirstOrDefault(); return c != null; }
        public T Add<T>(bool overrides = false) where T : VolumeComponent { var c = CreateInstance<T>(); components.Add(c); return c; }
    }
    public class VolumeComponent : ScriptableObject { public bool active = true; }
    public class VolumeParameter<T> { public T value; public bool overrideState; public VolumeParameter() { } public VolumeParameter(T v) { value = v; } public void Override(T v) { value = v; overrideState = true; } }
    public class FloatParameter : VolumeParameter<float> { public FloatParameter(float v) : base(v) { } }
    public class ClampedFloatParameter : VolumeParameter<float> { public ClampedFloatParameter(float v, float min, float max) : base(v) { } }
    public class ColorParameter : VolumeParameter<Color> { public ColorParameter(Color v) : base(v) { } }
    public class BoolParameter : VolumeParameter<bool> { public BoolParameter(bool v) : base(v) { } }
    public static class GraphicsSettings { public static RenderPipelineAsset renderPipelineAsset; }
    public class RenderPipelineAsset : ScriptableObject { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted; Unity returns false for a parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string n, float v) { values[n] = v; return true; }
        public bool GetFloat(string n, out float v) => values.TryGetValue(n, out v);
        public AudioMixerGroup[] FindMatchingGroups(string path) => new AudioMixerGroup[0];
        public AudioMixerSnapshot FindSnapshot(string n) => new AudioMixerSnapshot();
    }
    public class AudioMixerGroup : Object { public AudioMixer audioMixer; }
    public class AudioMixerSnapshot : Object { public void TransitionTo(float t) { } }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType { Base, Overlay }
    public class UniversalAdditionalCameraData : Component
    {
        public List<Camera> cameraStack = new List<Camera>();
        public CameraRenderType renderType;
        public bool renderPostProcessing, renderShadows = true;
    }
    public static class CameraExtensions
    {
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}

namespace UnityEngine
{
    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { }
    }
    public static class ScreenCapture
    {
        /// <summary>Nothing is drawn: the file holds a blank picture of the screen's size.</summary>
        public static void CaptureScreenshot(string path) => System.IO.File.WriteAllBytes(path, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
        public static void CaptureScreenshot(string path, int superSize) => CaptureScreenshot(path);
        public static Texture2D CaptureScreenshotAsTexture() => new Texture2D(Screen.width, Screen.height);
    }
}
