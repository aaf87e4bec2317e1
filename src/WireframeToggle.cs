/*
 * Turns Unity's global GL.wireframe flag on before this camera renders and off afterwards, so only
 * that camera draws in wireframe; the public methods set the same flag directly.
 */
using UnityEngine;

public class WireframeToggle : MonoBehaviour
{
    public void OnPostRender()
    {
        // Clearing the flag here stops later cameras from drawing in wireframe too.
        GL.wireframe = false;
    }
    public void EnableWireframeMode()
    {
        GL.wireframe = true;
    }
    public void EnableWireframeRender()
    {
        GL.wireframe = true;
    }
    public void OnPreRender()
    {
        GL.wireframe = true;
    }
    public void DisableWireframe()
    {
        GL.wireframe = false;
    }
    public void EnableWireframeDraw()
    {
        GL.wireframe = true;
    }
    public void EnableWireframeView()
    {
        GL.wireframe = true;
    }
}
