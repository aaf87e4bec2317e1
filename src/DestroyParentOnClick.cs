/*
 * Clicking this object's collider destroys its parent object, and this object along with it.
 */
using UnityEngine;

public class DestroyParentOnClick : MonoBehaviour
{
    private float zCoord;

    private void OnMouseDown()
    {

        zCoord = Camera.main.WorldToScreenPoint(gameObject.transform.position).z;
        Destroy(gameObject.transform.parent.gameObject);

    }

}
