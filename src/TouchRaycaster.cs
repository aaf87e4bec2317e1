/*
 * Each frame, casts a ray from the main camera through every touch that began this frame, limited
 * by rayLength and layerMask, and logs the hit collider's position and the hit point.
 */
using UnityEngine;

public class TouchRaycaster : MonoBehaviour
{
    public float rayLength;
    public LayerMask layerMask;

    void Update()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                {
                    RaycastHit hit;
                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.GetTouch(i).position), out hit, rayLength, layerMask))
                    {
                        Debug.Log(hit.collider.transform.position);
                        Debug.Log(hit.point);
                    }
                }
            }
        }
    }
}
