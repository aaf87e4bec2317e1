/*
 * Keeps the attached camera's projection matched to a UI toggle and, while the toggle is on, turns
 * scroll input into zoom: the orthographic size shrinks as scroll rises, or in perspective the
 * camera slides toward or away from the world origin.
 */
using UnityEngine;
using UnityEngine.UI; // Для работы с UI-компонентами

[RequireComponent(typeof(Camera))]
public class OrthographicZoomController : MonoBehaviour
{
    public Toggle Tgl;

    public float zoomSensitivity = 1f;      // обычная чувствительность колеса
    public float fastZoomSensitivity = 5f;  // чувствительность в режиме быстрого зума
    public float minOrthoSize = 1f, maxOrthoSize = 100f;
    public float minDistance = 1f, maxDistance = 1000f;

    Camera cam;
    bool isFastZoom = false;

    void Start()
    {
        cam = GetComponent<Camera>();
        cam.orthographic = Tgl.isOn;
        // The listener keeps the projection in sync with later toggle changes, after Start has set
        // the initial state.
        Tgl.onValueChanged.AddListener(this.SetOrtho);
    }

    void SetOrtho(bool state) => cam.orthographic = state;

    void Update()
    {
        if (!Tgl.isOn) return;

        float scroll = Input.GetAxis(BarKeys.StringTable.pp());
        if (Mathf.Abs(scroll) < 0.0001f) return;

        float sensitivity = isFastZoom ? fastZoomSensitivity : zoomSensitivity;

        if (cam.orthographic)
        {
            // Example: size 10, scroll 0.1 and sensitivity 1 give 9.9, which is then clamped to
            // the min/max range.
            cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - scroll * sensitivity,
                                             minOrthoSize, maxOrthoSize);
        }
        else
        {
            Vector3 dir = transform.forward;
            float newDistance = Mathf.Clamp(
                    Vector3.Distance(transform.position, Vector3.zero) - scroll * sensitivity,
                    minDistance, maxDistance);
            // Placing the camera newDistance behind the origin along its own forward keeps the
            // origin straight ahead.
            transform.position = Vector3.zero - dir * newDistance;
        }
    }
}
