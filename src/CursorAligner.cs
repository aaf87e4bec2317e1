/*
 * Places the Windows cursor on a scene object by projecting the object's position through the main
 * camera and passing the pixel to the SetCursorPos call. The four public methods run the same
 * steps.
 */
using System.Runtime.InteropServices;
using UnityEngine;
public class CursorAligner : MonoBehaviour
{
    [DllImport("user32.dll")]
    public static extern bool SetCursorPos(int X, int Y);

    public GameObject somethingToTest;
    public void CenterCursorOnTarget()
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(somethingToTest.transform.position);
        // Unity screen Y counts up from the bottom, but cursor Y counts down from the top, so Y is
        // flipped: height 1080 and y 300 give row 780.
        SetCursorPos((int)screenPoint.x, Screen.height - (int)screenPoint.y);
    }
    public void RecenterCursor()
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(somethingToTest.transform.position);
        SetCursorPos((int)screenPoint.x, Screen.height - (int)screenPoint.y);
    }
    public void SnapCursorToTarget()
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(somethingToTest.transform.position);
        SetCursorPos((int)screenPoint.x, Screen.height - (int)screenPoint.y);
    }
    public void AlignCursorToTarget()
    {
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(somethingToTest.transform.position);
        SetCursorPos((int)screenPoint.x, Screen.height - (int)screenPoint.y);
    }
}
