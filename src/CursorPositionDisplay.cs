/*
 * Shows the world X and Z of whatever collider is under the mouse, raycasting from the main camera
 * each frame and rewriting the label only after the cursor moves more than threshold on either
 * axis, so small jitter leaves the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CursorPositionDisplay : MonoBehaviour
{
    public TextMeshProUGUI cursorPositionText;
    private Vector3 lastPosition = Vector3.zero;
    public float threshold = 0.01f;

    private Vector3 GetCursorWorldPosition()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit)) {
            return hit.point;
        }

        // A miss returns the origin, so pointing at empty space shows "0.00, 0.00".
        return Vector3.zero;
    }

    private void Update()
    {
        Vector3 currentPosition = GetCursorWorldPosition();

        // Calculate the difference between the current and last positions
        float deltaX = Mathf.Abs(currentPosition.x - lastPosition.x);
        float deltaZ = Mathf.Abs(currentPosition.z - lastPosition.z);

        // If the difference is greater than the threshold, update the text
        if (deltaX > threshold || deltaZ > threshold) {
            lastPosition = currentPosition;
            cursorPositionText.text = $"{currentPosition.x:F2}, {currentPosition.z:F2}";
        }
    }

    void Start() {
        // Seeding from the current spot means the label stays unset until the cursor first moves
        // past threshold.
        lastPosition = GetCursorWorldPosition();
    }
}
