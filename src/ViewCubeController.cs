/*
 * Drives a navigation cube and the scene camera. Each frame, Update turns CUBE to mirror the main
 * camera's orientation, applies the orthographic toggle to two cameras, and checks left clicks
 * with two raycasts. A click on a model element fits CentrView around that element's collider
 * bounds. A click on a cube face starts coroutines toward a preset view of CentrView, with the
 * distance taken from its scale. Both coroutines step a Lerp factor by speed times frame time,
 * then snap to the target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewCubeController : MonoBehaviour
{
    public GameObject CUBE;
    /// <summary>
    /// Must carry a Camera component. Update uses it for the element raycast, its Euler angles
    /// drive CUBE, and its transform is what the face views rotate.
    /// </summary>
    public GameObject camera;                             // Camera
    /// <summary>
    /// Casts the ray for clicks on the cube faces, separately from the scene camera.
    /// </summary>
    public Camera camera2;                                // Camera2
    public GameObject CentrView;
    public TextMeshProUGUI version;
    public Camera cam;
    public Toggle Orto;
    /// <summary>
    /// Filled by the cube-face raycast and overwritten on each successful cast.
    /// </summary>
    RaycastHit hit;
    /// <summary>
    /// Filled by the element raycast.
    /// </summary>
    RaycastHit hit2;

    // Start is called before the first frame update
    void Start()
    {
        // A string from BarKeys.StringTable followed by Application.version.
        version.text = BarKeys.StringTable.frc() + Application.version;
    }

    // Update is called once per frame
    void Update()
    {
        // Rotate the Cube together with the mainCamera.
        Quaternion _rotation = Quaternion.Euler(90f - camera.transform.eulerAngles.x, 0f, 180 - camera.transform.eulerAngles.y);

        // A new coroutine starts every frame. At 60 fps a speed of 250 steps f from 0 to about
        // 4.2, so CUBE reaches the target rotation on the second frame.
        StartCoroutine(RotationCoroutine(_rotation, CUBE.transform, 250f));

        // Orthographic mode
        if (Orto.isOn)
        {
            // Set every frame rather than on change, so both cameras always follow the toggle.
            Camera.main.orthographic = true;
            cam.orthographic = true;
        }
        else
        {
            Camera.main.orthographic = false;
            cam.orthographic = false;
        }

        // Centre the view on the clicked model element.
        Ray ray = camera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        // The element ray only hits colliders on these two layers, within 1000 units.
        LayerMask mask = LayerMask.GetMask(BarKeys.StringTable.dxk(), BarKeys.StringTable.din());

        // The checks short-circuit left to right, so the name is read only after a hit on a press
        // frame. Length > 11 keeps Substring(0, 7) in range, and only names whose first seven
        // characters match the string qualify.
        if ((Physics.Raycast(ray, out hit2, 1000, (int)mask) && Input.GetMouseButtonDown(0)) && hit2.transform.gameObject.name.Length > 11 && hit2.transform.gameObject.name.Substring(0, 7) == BarKeys.StringTable.fsf())
        {
            // Find the bounding box.
            float xrange= hit2.transform.gameObject.GetComponent<Collider>().bounds.size.x;
            float yrange = hit2.transform.gameObject.GetComponent<Collider>().bounds.size.y -0;
            float zrange = hit2.transform.gameObject.GetComponent<Collider>().bounds.size.z;
              
            float X_CO = hit2.transform.gameObject.GetComponent<Collider>().bounds.center.x;
            float Y_CO = hit2.transform.gameObject.GetComponent<Collider>().bounds.center.y;
            float Z_CO = hit2.transform.gameObject.GetComponent<Collider>().bounds.center.z;

            // Fit the view centre around the bounding box.
            CentrView.transform.position = new Vector3(X_CO, Y_CO, Z_CO);
            // X and Z get 0.4 of padding and Y keeps the bounds height, so bounds of 2×3×1 give a
            // scale of 2.4×3×1.4.
            CentrView.transform.localScale = new Vector3(xrange +0.4f, yrange, zrange + 0.4f);
            CentrView.transform.rotation = hit2.transform.gameObject.transform.rotation;
        }

        // Move the camera to the side of the clicked cube face.

        Ray ray2 = camera2.ScreenPointToRay(Input.mousePosition);
        LayerMask mask2 = LayerMask.GetMask(BarKeys.StringTable.fsg());

        // Only a left-press frame over a collider on this layer continues, and hit.transform.name
        // picks the view.
        if (Physics.Raycast(ray2, out hit, 1000, (int)mask2) && Input.GetMouseButtonDown(0))
        {
            List<float> M = new List<float>();

            float X = CentrView.transform.localScale.x;
            float Y = CentrView.transform.localScale.y;
            float Z = CentrView.transform.localScale.z;

            M.Add(X);
            M.Add(Y);
            M.Add(Z);

            // dist is the largest CentrView scale value; with 2.4×3×1.4, dist is 3.
            float dist = Enumerable.Max(M);
            
            // Each face name is tested separately; a name matching none of the five starts
            // nothing.
            if (hit.transform.name == BarKeys.StringTable.fsh())
            {
                // Camera rotation
                Quaternion _rotation2 = Quaternion.Euler(90f, 0f, 0f);
                // Top view, pitched 90 degrees to look down from dist above the centre without the
                // 1.2 factor, so dist 3 gives 3 units.
                Vector3 _position = new Vector3(CentrView.transform.position.x, CentrView.transform.position.y + dist, 
                    CentrView.transform.position.z);

                StartCoroutine(RotationCoroutine(_rotation2, camera.transform, 3f));
                // The start point is the camera's current position, but this coroutine moves the
                // object this script is on.
                StartCoroutine(TranslationCoroutine(_position, camera.transform.position, 3));
            }

            if (hit.transform.name == BarKeys.StringTable.fsi())
            {
                // Camera rotation
                Quaternion _rotation2 = Quaternion.Euler(0f, 0f, 0f);
                // Offset along -Z by dist*1.2 (3.6 for dist 3), with zero rotation.
                Vector3 _position = new Vector3(CentrView.transform.position.x, 
                                                CentrView.transform.position.y, 
                                                CentrView.transform.position.z - dist*1.2f);

                StartCoroutine(RotationCoroutine(_rotation2, camera.transform, 3));
                StartCoroutine(TranslationCoroutine(_position, camera.transform.position, 3));
            }

            if (hit.transform.name == BarKeys.StringTable.fsj())
            {
                // Camera rotation
                Quaternion _rotation2 = Quaternion.Euler(0f, 90f, 0f);
                // Placed on the -X side with a yaw of 90.
                Vector3 _position = new Vector3(CentrView.transform.position.x - dist * 1.2f, 
                    CentrView.transform.position.y,
                    CentrView.transform.position.z
                    );

                StartCoroutine(RotationCoroutine(_rotation2, camera.transform, 3));
                StartCoroutine(TranslationCoroutine(_position, camera.transform.position, 3));
            }

            if (hit.transform.name == BarKeys.StringTable.fsk())
            {
                // Camera rotation
                Quaternion _rotation2 = Quaternion.Euler(0f, -90f, 0f);
                // Placed on the +X side with a yaw of -90.
                Vector3 _position = new Vector3(CentrView.transform.position.x + dist* 1.2f, 
                                                CentrView.transform.position.y,
                                                CentrView.transform.position.z
                                                );

                StartCoroutine(RotationCoroutine(_rotation2, camera.transform, 3));
                StartCoroutine(TranslationCoroutine(_position, camera.transform.position, 3));
            }

            if (hit.transform.name == BarKeys.StringTable.fsl())
            {
                // Camera rotation
                Quaternion _rotation2 = Quaternion.Euler(0f, 180, 0f);
                // Placed on the +Z side, turned 180 degrees.
                Vector3 _position = new Vector3(CentrView.transform.position.x, 
                                                CentrView.transform.position.y,
                                                CentrView.transform.position.z + dist* 1.2f);

                StartCoroutine(RotationCoroutine(_rotation2, camera.transform, 3));
                StartCoroutine(TranslationCoroutine(_position, camera.transform.position, 3));
            }


        }
    }


    /// <summary>
    /// At speed 3 and 60 fps, f grows by about 0.05 per frame, so the move takes about 20 frames.
    /// If _speed or deltaTime is zero, f never grows and the loop never ends.
    /// </summary>
    IEnumerator TranslationCoroutine(Vector3 _final, Vector3 _current, float _speed) 
    {
        for (float f = 0f; f < 1f; f += _speed * Time.deltaTime)
        {
            transform.position = Vector3.Lerp(_current, _final, f);
            yield return null;
        }
        // The last f inside the loop is below 1, so this lands exactly on _final.
        transform.position = _final;
    }
   
    
    /// <summary>
    /// The parameter shadows the component's own transform, so this rotates the transform passed
    /// in.
    /// </summary>
    IEnumerator RotationCoroutine(Quaternion _final, Transform transform, float _speed)
    {
        // Captured once so the Lerp runs between fixed endpoints.
        Quaternion _current = transform.rotation;

        for (float f = 0f; f < 1f; f += _speed * Time.deltaTime)
        {
            transform.rotation = Quaternion.Lerp(_current, _final, f);
            yield return null;
        }
        transform.rotation = _final;
    }


}
