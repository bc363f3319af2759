using UnityEngine;
using UnityEngine.Rendering;

public class CommandBuffeTrest : MonoBehaviour
{
    public RenderTexture renderTexture;
    public Mesh mesh;
    public Material material;
    public Color clearColor;
    public Renderer renderer;

    void Start()
    {
        func();

    }

    void Update()
    {
        func();
    }
    public float virtualCameraSize = 5f;
    public Vector3 pos = new  Vector3(0f, 0f, -5f);
    void OnPreRender()
    {
         
    }

    /// <summary>
    /// Runs in both Start and Update. Each call builds a new buffer and executes it immediately.
    /// </summary>
    private void func() 
    {
        // Create a command buffer to set up rendering for the virtual camera
        CommandBuffer commandBuffer = new CommandBuffer();
        // The view matrix uses the same TRS as the mesh. The orthographic volume spans
        // ±virtualCameraSize in x and y, 10 units at the default 5, with depth from 0.1 to 1000.
        commandBuffer.SetViewMatrix(Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one));
        // Set the projection matrix for the virtual camera
        commandBuffer.SetProjectionMatrix(Matrix4x4.Ortho(-virtualCameraSize, virtualCameraSize, -virtualCameraSize, virtualCameraSize, 0.1f, 1000f));
        // Set the render target to the render texture
        commandBuffer.SetRenderTarget(renderTexture);
        // Clear the render target
        commandBuffer.ClearRenderTarget(true, true, clearColor);
        // Draw the mesh with the material
        commandBuffer.DrawMesh(mesh, Matrix4x4.TRS(pos, Quaternion.identity, Vector3.one), material);
        // renderer must be assigned. It is drawn with its shared material into the same render
        // texture.
        commandBuffer.DrawRenderer(renderer, renderer.sharedMaterial);
        // Execute the command buffer
        Graphics.ExecuteCommandBuffer(commandBuffer);
        commandBuffer.Release();
    }
}
