using UnityEngine;

/// <summary>
/// Double middle-click glides the main camera to a straight-down view over every root object on
/// layersToConsider.
/// </summary>
public class CameraFrameController : MonoBehaviour
{
    private float lastClickTime;
    public float doubleClickDelay = 0.25f;

    public LayerMask layersToConsider;

    public float smoothTime = 0.5f; // Transition smoothing time
    private Vector3 velocity = Vector3.zero; // Reference velocity for SmoothDamp

    public float heightMultiplier = 1.5f; // Multiplier to increase the camera height
    public float minimumHeightOffset = 10f; // Minimum height above the highest object
    
    /// <summary>
    /// Stays true for the whole glide, and presses are ignored meanwhile, so only one move
    /// coroutine runs at a time.
    /// </summary>
    private bool isMoving = false;

    private void Update()
    {
        if (Input.GetMouseButtonDown(2))
        {
            if (!isMoving)
            {
                // A second press within doubleClickDelay of the previous one counts as a double
                // click.
                if (Time.time - lastClickTime <= doubleClickDelay)
                {
                    FocusTopDownView();
                }
                lastClickTime = Time.time;
            }

        }
    }

    private System.Collections.IEnumerator MoveCameraSmoothly(Vector3 targetPosition, Vector3 targetRotation)
    {
        isMoving = true;
        // Runs until within 0.01 units and 0.01 degrees of the target, then snaps exactly onto it.
        while (Vector3.Distance(Camera.main.transform.position, targetPosition) > 0.01f 
               || Quaternion.Angle(Camera.main.transform.rotation, Quaternion.Euler(targetRotation)) > 0.01f)
        {
            Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, targetPosition, ref velocity, smoothTime);
            // The blend factor is smoothTime itself, so with 0.5 each frame closes half of the
            // remaining angle.
            Camera.main.transform.rotation = Quaternion.Lerp(Camera.main.transform.rotation, Quaternion.Euler(targetRotation), smoothTime);

            yield return null;
        }

        Camera.main.transform.position = targetPosition;
        Camera.main.transform.rotation = Quaternion.Euler(targetRotation);
        isMoving = false;
    }
    
    public void FocusTopDownView()
    {
        GameObject[] objects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minZ = float.MaxValue;
        float maxZ = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;

        // Find the bounding box of the model and max height
        foreach (GameObject obj in objects)
        {
            // Tests the object's layer bit in the mask. Children are skipped, so only root pivots
            // shape the box, not mesh extents.
            if ((layersToConsider.value & 1 << obj.layer) != 0 && obj.transform.parent == null)
            {
                Vector3 position = obj.transform.position;
                if (position.x < minX) minX = position.x;
                if (position.x > maxX) maxX = position.x;
                if (position.z < minZ) minZ = position.z;
                if (position.z > maxZ) maxZ = position.z;
                if (position.y < minY) minY = position.y;
                if (position.y > maxY) maxY = position.y;
            }
        }
        
        // If no objects found, exit
        if (minX == float.MaxValue || minZ == float.MaxValue)
            return;
        
        // Calculate the center and size of the bounding box
        Vector3 center = new Vector3(
            (minX + maxX) / 2f,
            (minY + maxY) / 2f, // Average of the Y coords to find the vertical center
            (minZ + maxZ) / 2f
        );
        
        // Calculate the radius to fit the object in view
        float sizeX = maxX - minX;
        float sizeZ = maxZ - minZ;
        // The result is an absolute Y. Example: sizeX 10, sizeZ 8 and multiplier 1.5 give max(10,
        // 12) * 1.5 = 18; with maxY 3 and offset 10 the floor is 13, so Y stays 18.
        float height = Mathf.Max(sizeX, sizeZ * 1.5f) * heightMultiplier; // Adjust the radius based on the height multiplier
        
        // Ensure the camera height is at least the minimum offset above the highest object
        height = Mathf.Max(height, maxY + minimumHeightOffset);
        
        // Set the camera position above the model
        Vector3 cameraPosition = new Vector3(center.x, height, center.z);
        
        // Start the coroutine to smoothly move the camera
        StartCoroutine(MoveCameraSmoothly(cameraPosition, new Vector3(90f, 0f, 0f))); // Rotate the camera to look down
    }
}
