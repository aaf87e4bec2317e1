/*
 * Lets the user draw walls as boxes by clicking two points on the ground while the wall panel is
 * visible and wall mode is on. Each frame DrawWallSegments reads the size inputs, casts the mouse
 * ray onto the plane at y 0, stores a click as a point raised to the chosen level, and shows a
 * short-lived preview from the first point to the cursor. The second click creates a permanent box
 * and a child whose name records the wall's parameters. The toggle methods flip WallOnOff, and
 * holding Return leaves wall mode.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WallPlacer : MonoBehaviour
{
    public GameObject WallPanel; //Панель для создания стен ;
    public Toggle WallOnOff; //Переключатель вкл./выкл. для опций создания стен;
    public Toggle WallType;
    public TMP_InputField Hlevel;
    public TMP_InputField WidthInput;
    public TMP_InputField HeightInput;
    public Material WallMat; //Материал будущих стен;
    public Material WallArchMat;
    public Material WallMatTime; //Материал временных стен;
    /// <summary>
    /// Holds the first clicked point; it has at most two entries during a frame and none or one
    /// between frames.
    /// </summary>
    List<Vector3> points = new List<Vector3>();
    public TMP_Dropdown HeightDropdown;

    public TMP_InputField OffsetXInput;
    public TMP_InputField CountXInput;
    public TMP_InputField OffsetYInput;
    public TMP_InputField CountYInput;
    public TMP_InputField NumberInput;

    private void Start()
    {
        points = new List<Vector3>();

    }



    public void ToggleWallOnOff() //Кнопка переключающая опции создания стен;
    {
        // Exactly one of the branches below runs, so each call inverts WallOnOff.
        int id = 0;
        if (WallOnOff.isOn)
        {
            id = 1;
        }
        if (!WallOnOff.isOn)
        {
            id = 2;
        }
        if (id == 1)
        {
            WallOnOff.isOn = false;
        }

        if (id == 2)
        {

            WallOnOff.isOn = true;
        }
    }
    public void OnEditWall()
    {
        int id = 0;
        if (WallOnOff.isOn)
        {
            id = 1;
        }
        if (!WallOnOff.isOn)
        {
            id = 2;
        }
        if (id == 1)
        {
            WallOnOff.isOn = false;
        }

        if (id == 2)
        {

            WallOnOff.isOn = true;
        }
    }
    public void FlipWallOnOff() //Кнопка переключающая опции создания стен;
    {
        int id = 0;
        if (WallOnOff.isOn)
        {
            id = 1;
        }
        if (!WallOnOff.isOn)
        {
            id = 2;
        }
        if (id == 1)
        {
            WallOnOff.isOn = false;
        }

        if (id == 2)
        {

            WallOnOff.isOn = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        DrawWallSegments();
    }

    public void SwitchWallOnOff() //Кнопка переключающая опции создания стен;
    {
        int id = 0;
        if (WallOnOff.isOn)
        {
            id = 1;
        }
        if (!WallOnOff.isOn)
        {
            id = 2;
        }
        if (id == 1)
        {
            WallOnOff.isOn = false;
        }

        if (id == 2)
        {

            WallOnOff.isOn = true;
        }
    }
    public void InvertWallOnOff() //Кнопка переключающая опции создания стен;
    {
        int id = 0;
        if (WallOnOff.isOn)
        {
            id = 1;
        }
        if (!WallOnOff.isOn)
        {
            id = 2;
        }
        if (id == 1)
        {
            WallOnOff.isOn = false;
        }

        if (id == 2)
        {

            WallOnOff.isOn = true;
        }
    }

    public void DrawWallSegments() //Основной метод cоздания стен;
    {
        // WallType on gives the WallMat material and one name prefix; off gives WallArchMat and
        // the other prefix. The prefix starts every wall's name.
        string PP = BarKeys.StringTable.qb();
        Material MM = WallMat;
        if (WallType.isOn)
        {
            PP = BarKeys.StringTable.qb();
            MM = WallMat;
        }
        else
        {
            PP = BarKeys.StringTable.dzq();
            MM = WallArchMat;
        }
        // With the panel hidden nothing runs, including the Return exit.
        if (WallPanel.activeInHierarchy)
        {
            if (WallOnOff.isOn)
            {

                // A ground plane at y 0 facing up; the hit gives only X and Z, and the height
                // comes from the level value.
                Plane SP = new Plane(Vector3.up, 0);
                float distance;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Inputs are in millimetres and divided by 1000 into scene units, e.g. "3000"
                // gives 3. They are parsed every frame with the current culture, so an empty or
                // non-numeric field skips this frame's placement and preview.
                float hf, AF, BF, dx, dy, gg;
                int nx, ny;
                if (!float.TryParse(HeightDropdown.options[HeightDropdown.value].text.Trim(), out hf)
                    || !float.TryParse(WidthInput.text.Trim(), out AF)
                    || !float.TryParse(HeightInput.text.Trim(), out BF)
                    || !float.TryParse(OffsetXInput.text.Trim(), out dx)
                    || !int.TryParse(CountXInput.text.Trim(), out nx)
                    || !float.TryParse(OffsetYInput.text.Trim(), out dy)
                    || !int.TryParse(CountYInput.text.Trim(), out ny)
                    || !float.TryParse(NumberInput.text.Trim(), out gg))
                {
                    // Return still leaves wall mode when the inputs cannot be read.
                    if (Input.GetKey(KeyCode.Return))
                    {
                        WallOnOff.isOn = false;
                        points.Clear();
                        Resources.UnloadUnusedAssets();
                    }
                    return;
                }
                // gg is left unscaled and appears only in the data name.
                hf /= 1000;
                AF /= 1000;
                BF /= 1000;
                dx /= 1000;
                dy /= 1000;

                // GetMouseButtonDown is true only in the frame of the press, so one click adds one
                // point; clicks over UI elements are ignored.
                if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
                {
                    if (SP.Raycast(ray, out distance))
                    {
                        Vector3 it = ray.GetPoint(distance);
                        // Y is replaced by the level height, so both ends of the wall sit on the
                        // same level.
                        Vector3 varw = new Vector3(it.x, hf, it.z);
                        points.Add(varw);
                    }

                }

                if (SP.Raycast(ray, out distance))
                {
                    Vector3 hit = ray.GetPoint(distance);

                    if (points.Count == 1)
                    {
                        Vector3 start = points[0];
                        // The hit's Y is 0, so the end point's Y equals hf, the same height as the
                        // stored start.
                        Vector3 end = new Vector3(ray.GetPoint(distance).x, ray.GetPoint(distance).y + hf,
         ray.GetPoint(distance).z);
                        float a = Vector3.Distance(start, end);
                        Vector3 middle = Vector3.Lerp(start, end, 0.5f);
                        GameObject prim = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        prim.name = PP;
                        // The box is raised by half its height so its bottom rests on the level:
                        // hf 3 and BF 2.8 give a centre at 4.4 and a span from 3 to 5.8.
                        prim.transform.position = new Vector3(middle.x, hf + BF / 2, middle.z);
                        // X scale is the wall length, Y is the height input, and Z is the width
                        // input used as thickness.
                        prim.transform.localScale = new Vector3(a, BF, AF);
                        prim.GetComponent<Renderer>().material = WallMatTime;
                        prim.layer = 9;
                        Vector3 direction = end - start;
                        // The rotation turns the box's local X axis onto the segment, so the
                        // length scale lies along the wall.
                        Vector3 rotation = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                        prim.transform.rotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y, rotation.z));
                        // A new preview is made every frame and removed after 0.03 s, so at 60
                        // frames per second about two overlap.
                        Destroy(prim, 0.03f);
                    }
                    if (points.Count == 2)
                    {
                        Vector3 start = points[0];
                        Vector3 end = new Vector3(ray.GetPoint(distance).x, ray.GetPoint(distance).y + hf,
            ray.GetPoint(distance).z);
                        float a = Vector3.Distance(start, end);
                        Vector3 middle = Vector3.Lerp(start, end, 0.5f);
                        GameObject prim = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        // The name is the prefix, the current time in the string table's format,
                        // and a random number from 1 to 9998, because Range's integer upper bound
                        // is exclusive.
                        prim.name = PP + DateTime.Now.ToString(BarKeys.StringTable.nj()) + UnityEngine.Random.Range(1, 9999).ToString();
                        prim.transform.position = new Vector3(middle.x, hf + BF / 2, middle.z);
                        prim.transform.localScale = new Vector3(a, BF, AF);
                        prim.GetComponent<Renderer>().material = MM;
                        // Finished walls go on layer 14, previews on layer 9.
                        prim.layer = 14;
                        Vector3 direction = end - start;
                        Vector3 rotation = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
                        prim.transform.rotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y, rotation.z));
                        // An empty child carries the wall's data in its name, with fields joined
                        // by one separator: level, width and height in millimetres, then start and
                        // end X and Z, then the X and Y offset and count texts as typed, then gg.
                        GameObject dd = new GameObject();
                        dd.transform.parent = prim.transform;
                        dd.name = prim.name + BarKeys.StringTable.qr() + Math.Round(hf * 1000) + BarKeys.StringTable.qr() + (AF * 1000) + BarKeys.StringTable.qr() + (BF * 1000) + BarKeys.StringTable.qr();

                        // The end point comes from the current cursor hit, which is not stored in
                        // points.
                        dd.name = dd.name + (points[0].x * 1000).ToString() + BarKeys.StringTable.qr() + (points[0].z * 1000).ToString() + BarKeys.StringTable.qr() + (ray.GetPoint(distance).x * 1000).ToString() + BarKeys.StringTable.qr() + (ray.GetPoint(distance).z * 1000).ToString() + BarKeys.StringTable.qr() + OffsetXInput.text + BarKeys.StringTable.qr() + CountXInput.text + BarKeys.StringTable.qr() + OffsetYInput.text + BarKeys.StringTable.qr() + CountYInput.text + BarKeys.StringTable.qr() + gg.ToString();
                        // Clearing here makes the next click start a separate wall instead of
                        // continuing from this end.
                        points.Clear();
                    }
                }
                // GetKey is true on every frame the key is held; leaving wall mode drops any
                // unfinished start point.
                if (Input.GetKey(KeyCode.Return))
                {
                    WallOnOff.isOn = false;
                    points.Clear();
                    Resources.UnloadUnusedAssets();
                }
            }

        }
    }

}
