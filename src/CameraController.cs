/*
 * Drives a free-flying camera from the keyboard, mouse wheel and mouse buttons, and reads one
 * saved integer at startup. Update runs each frame: Shift picks the slow or fast speed, keyboard
 * movement and wheel zoom run only while ModeToggle is off, mouse look runs while Nav is set, and
 * dragging with the middle button pans. Holding the right button sets Nav and locks the cursor,
 * and releasing it clears Nav and frees the cursor; disabling the component does the same. Start
 * loads an int array from a binary file under persistentDataPath, using a binder that admits only
 * int arrays. ShowMessage is a coroutine that writes text into a named child label of a given
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System;
using System.IO; // Для FileStream
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Holds the first element of the int array read in Start, and stays 0 when the save file does
    /// not exist.
    /// </summary>
    int savedNumber;

    /// <summary>
    /// Speeds are in units per second because movement multiplies them by Time.deltaTime; the fast
    /// values apply while either Shift key is held.
    /// </summary>
    public float movementSpeed = 10f;
    public float fastMovementSpeed = 100f;
    public float freeLookSensitivity = 3f;
    /// <summary>
    /// Wheel zoom distance per unit of scroll axis; unlike movement, it is not scaled by frame
    /// time.
    /// </summary>
    public float zoomSensitivity = 10f;
    public float fastZoomSensitivity = 50f;

    public Transform endMarker;
    public Toggle ModeToggle;

    public GameObject CentrView;

    public GameObject name;
    public GameObject InfoPanel;
    public Material MatHiden;
    public Material MatBase;
    /// <summary>
    /// Set by the free-look methods and read by Update to decide whether mouse motion rotates the
    /// camera.
    /// </summary>
    private bool Nav = false;

    // Обновляем движение камеры
    void Update()
    {
        bool isFastMovement = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        float speed = isFastMovement ? fastMovementSpeed : movementSpeed;

        // Движение
        if (!ModeToggle.isOn)
        {
            if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            {
                transform.position -= transform.right * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            {
                transform.position += transform.right * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            {
                transform.position += transform.forward * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            {
                transform.position -= transform.forward * speed * Time.deltaTime;
            }
            // Q and E move along the camera's own up axis, so they tilt with it, while R and F
            // below use world up and change only height.
            if (Input.GetKey(KeyCode.Q))
            {
                transform.position += transform.up * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.E))
            {
                transform.position -= transform.up * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.R) || Input.GetKey(KeyCode.PageUp))
            {
                transform.position += Vector3.up * speed * Time.deltaTime;
            }
            if (Input.GetKey(KeyCode.F) || Input.GetKey(KeyCode.PageDown))
            {
                transform.position -= Vector3.up * speed * Time.deltaTime;
            }
        }

        // Обзор с использованием мыши
        if (Nav)
        {
            // Mouse deltas are added to the current Euler angles, and roll is forced to 0 so the
            // view never banks.
            float mouseX = transform.localEulerAngles.y + Input.GetAxis("Mouse X") * freeLookSensitivity;
            float mouseY = transform.localEulerAngles.x - Input.GetAxis("Mouse Y") * freeLookSensitivity;
            transform.localEulerAngles = new Vector3(mouseY, mouseX, 0);
        }

        // Колесо мыши для изменения масштаба
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (!ModeToggle.isOn) // mouse
        {
            if (scroll != 0.0f)
            {
                float zoomSpeed = isFastMovement ? fastZoomSensitivity : zoomSensitivity;
                transform.position += transform.forward * scroll * zoomSpeed;
            }
        }

        if (Input.GetMouseButton(2))
        {
            // Pan speed grows with height: at a y position of 55, y is 50 and the pan factor is
            // 50. Below height 11 the factor is fixed at 10, which also covers negative heights.
            var y = transform.position.y / 1.1f;
            if (y >= 10f)
            {
                // Translate works in local space by default, and the negation moves the camera
                // opposite to the mouse motion.
                this.transform.Translate(-Input.GetAxisRaw("Mouse X") * Time.deltaTime * y, -Input.GetAxisRaw("Mouse Y") * Time.deltaTime * y, 0f);
            }
            if (y < 10f)
            {
                this.transform.Translate(-Input.GetAxisRaw("Mouse X") * Time.deltaTime * 10f, -Input.GetAxisRaw("Mouse Y") * Time.deltaTime * 10f, 0f);
            }

        }

        // Нажатие клавиш
        if (Input.GetKeyDown(KeyCode.Mouse1))
        {
            BeginFreeLook();
            // Returning here skips the button-release check for this frame.
            return; // навигация на одну кнопку
        }
        if (Input.GetKeyUp(KeyCode.Mouse1))
        {
            EndFreeLook();
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine. It searches the exact child path Canvas, Name Panel, Panel,
    /// Text (TMP) name, and on each match activates target, sets the text, then waits duration
    /// seconds before continuing the search. If no such path exists, nothing happens.
    /// </summary>
    public IEnumerator ShowMessage(GameObject target, string message, float duration)
    {
        foreach (Transform t in target.transform)
        {
            if (t.name == "Canvas")
            foreach (Transform g in t.transform)
            {

                if (g.name == "Name Panel")
                    foreach (Transform p in g.transform)
                    {

                        if (p.name == "Panel")
                            foreach (Transform k in p.transform)
                            {

                                if (k.name == "Text (TMP) name")
                                {
                                    target.SetActive(true);
                                    k.GetComponent<TextMeshProUGUI>().text = message;
                                    yield return new WaitForSeconds(duration);
                                }

                            }
                    }
            }
        }

    }

    /// <summary>
    /// EnableFreeLook, LockCursorAndLook, BeginFreeLook and ResumeFreeLook set identical state, as
    /// do EndFreeLook and ReleaseCursor, so either name of a pair has the same effect.
    /// </summary>
    public void EnableFreeLook()
    {
        Nav = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked; // Зафиксировать курсор в центре
    }



    public void LockCursorAndLook()
    {
        Nav = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked; // Зафиксировать курсор в центре

    } 

    public void BeginFreeLook()
    {
        Nav = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked; // Зафиксировать курсор в центре
    }

    public void EndFreeLook()
    {
        Nav = false;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void ResumeFreeLook()
    {
        Nav = true;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void ReleaseCursor()
    {
        Nav = false;
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }


    private void OnDisable()
    {
        EndFreeLook(); // Восстановить курсор при выключении скрипта
    }



    private void Start()
    {
        // глобальный отсчет

        int[] case2 = new int[1];

        // Открытие бинарного файла

        if (!File.Exists(Application.persistentDataPath + "/" + "date.cc"))
        {
            // Without a save file the method ends here, and savedNumber keeps its default of 0.
            return;
        }

        FileStream fs = new FileStream(Application.persistentDataPath + "/" + "date.cc", FileMode.Open);

        BinaryFormatter deserializer = new BinaryFormatter();
        // The binder is consulted for each type named in the stream, so any type name other than
        // int[] makes Deserialize throw.
        deserializer.Binder = new IntArrayBinder();

        // Чтение данных из файла

        case2 = (int[])deserializer.Deserialize(fs);

        fs.Close();
        // The stored array must hold at least one element; an empty one throws
        // IndexOutOfRangeException here.
        savedNumber = case2[0];




    }

    // Разрешает при чтении файла только массив int
    private sealed class IntArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Compares against the runtime's full name for int[] and ignores the assembly name;
            // every other type raises SerializationException, which aborts the whole Deserialize
            // call.
            if (typeName == typeof(int[]).FullName)
            {
                return typeof(int[]);
            }
            throw new SerializationException("Unexpected type in saved data: " + typeName);
        }
    }
}
