/*
 * Lets the user measure straight distances on a horizontal plane by clicking two points with the
 * mouse. While the tool is switched on, Update drives the work. The first click records a start
 * point and creates a paired line and text object, every following frame stretches that line to
 * the cursor, and the second click fixes it. Cursor positions come from a ray cast onto a plane
 * whose height is read from the dropdown. The line and text lists grow together, so index n of
 * each belongs to the same measurement.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class MeasurementTool : MonoBehaviour
{
    public TMP_Dropdown heightDropdown;
    /// <summary>
    /// Kept parallel to texts: each measurement adds one entry to both, and the last entries are
    /// the segment currently being drawn.
    /// </summary>
    List<LineRenderer> lines = new List<LineRenderer>();
    List<TextMesh> texts = new List<TextMesh>();
    float currentHeight;  // 用来存储当前的高度值
    /// <summary>
    /// True between the first and second click of a segment; measuring below is the on/off switch
    /// for the whole tool.
    /// </summary>
    private bool isMeasuring = false;
    private Vector3 startPoint;
    private Vector3 endPoint;

    private bool measuring = false;

    private void displayDistance(TextMesh textMesh, Vector3 start, Vector3 end)
    {
        // 计算两点之间的距离（mm单位）
        float distance = Mathf.Round(Vector3.Distance(start, end)*1000/10)*10;
        textMesh.text = distance.ToString("F2") + " mm";  // 显示为毫米单位

        // 将文本位置放在线段的一侧，避免遮挡线段，并且加大偏移量
        Vector3 midPoint = (start + end) / 2;  // 线段中点
        // Crossing the segment direction with up gives a horizontal vector perpendicular to the
        // segment, so the label sits 0.1 units to one side of the midpoint; for a zero-length
        // segment the direction is zero and the label stays on the midpoint.
        Vector3 offset = Vector3.Cross((end - start).normalized, Vector3.up) * 0.1f;  // 设置偏移量为0.1

        // 将文本位置放在线段的一侧
        midPoint += offset;

        textMesh.transform.position = midPoint;

        // 使文本沿线段方向水平显示
        Quaternion lookRotation = Quaternion.LookRotation(end - start, Vector3.up);
        textMesh.transform.rotation = lookRotation * Quaternion.Euler(90, 0, 90);  // 确保文本水平
    }

    public void ResetMeasurements()
    {
        ClearMeasurements();
    }

    /// <summary>
    /// Creates an unpositioned line and label and appends them as the newest pair;
    /// PlaceNewMeasurement gives them their positions afterwards.
    /// </summary>
    private void NewLine()
    {
        // 创建一根新的线段用于测量
        GameObject lineObj1 = new GameObject("MeasureLine");
        LineRenderer newLine = lineObj1.AddComponent<LineRenderer>();
        newLine.startWidth = 0.02f;
        newLine.endWidth = 0.02f;
        newLine.positionCount = 2;
        newLine.material = new Material(Shader.Find("UnlitColor"));
        newLine.startColor = Color.blue;
        newLine.endColor = Color.blue;
        lines.Add(newLine);
        // 创建一个新的文本对象来显示距离
        GameObject textObj1 = new GameObject("DistanceText");
        TextMesh newTextMesh = textObj1.AddComponent<TextMesh>();
        newTextMesh.fontSize = 128;
        newTextMesh.color = Color.blue;
        newTextMesh.anchor = TextAnchor.MiddleCenter;
        newTextMesh.alignment = TextAlignment.Center;
        newTextMesh.characterSize = 0.1f;
        newTextMesh.transform.localScale = new Vector3(1f, 1f, 1f) * 0.1f;
        texts.Add(newTextMesh);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the objects can exist briefly after the
    /// lists are emptied; with empty lists nothing happens.
    /// </summary>
    public void ClearMeasurements()
    {
        foreach (var line in lines)
        {
            Destroy(line.gameObject);
        }
        lines.Clear();
        foreach (var text in texts)
        {
            Destroy(text.gameObject);
        }
        texts.Clear();
    }

    private void CancelMeasurement()
    {
        // Only acts on a segment in progress, so completed measurements are never removed this
        // way.
        if (isMeasuring)
        {
            // 如果正在测量，撤销上一根线段
            if (lines.Count > 0)
            {
                Destroy(lines[lines.Count - 1].gameObject);
                lines.RemoveAt(lines.Count - 1);
            }
            if (texts.Count > 0)
            {
                Destroy(texts[texts.Count - 1].gameObject);
                texts.RemoveAt(texts.Count - 1);
            }
            isMeasuring = false;
        }
    }

    public void ToggleTool()
    {
        measuring = !measuring;
        // Switching off also ends any segment in progress, so the next click after switching back
        // on starts a new one; the partly drawn line keeps its last position.
        if (measuring == false)
        {
            isMeasuring = false;
        }
    }

    public void ToggleToolState()
    {
        measuring = !measuring;
        if (measuring == false)
        {
            isMeasuring = false;
        }
    }

    public void WipeMeasurements()
    {
        foreach (var line in lines)
        {
            Destroy(line.gameObject);
        }
        lines.Clear();
        foreach (var text in texts)
        {
            Destroy(text.gameObject);
        }
        texts.Clear();
    }

    public void ClearAllSegments()
    {
        ClearMeasurements();
    }

    public void EraseMeasurements()
    {
        ClearMeasurements();
    }

    private void PlaceNewMeasurement()
    {
        // Nothing to update before the first NewLine call.
        if (lines.Count == 0)
        {
            return;
        }
        // 获取上一次的线段并结束它
        LineRenderer lastLine = lines[lines.Count - 1];
        lastLine.SetPosition(0, startPoint);
        lastLine.SetPosition(1, endPoint);

        // 获取上一次的文本对象
        TextMesh lastTextMesh = texts[texts.Count - 1];

        // 显示当前的测量距离
        displayDistance(lastTextMesh, startPoint, endPoint);
    }

    void OnHeightDropdownChange(int index)
    {
        // Option text is parsed as whole millimetres and divided by 1000, so "500" puts the plane
        // at 0.5 units; text that is not an integer makes int.Parse throw.
        UpdateCurrentHeight();  // 更新当前高度
    }

    private void Start()
    {
        // 监听下拉框选项改变
        heightDropdown.onValueChanged.AddListener(OnHeightDropdownChange);
        // Reads the dropdown once at startup so currentHeight is set before the first click, since
        // the listener only reacts to later changes.
        UpdateCurrentHeight();
    }

    // 更新当前高度
    void UpdateCurrentHeight()
    {
        // 获取下拉框中选中的高度值
        currentHeight = int.Parse(heightDropdown.options[heightDropdown.value].text)/1000f;
    }

    private Vector3 GetMouseWorldPosition()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        // 创建一个位于当前高度上的水平平面
        Plane plane = new Plane(Vector3.up, new Vector3(0, currentHeight, 0));
        float distance;

        // 检查射线是否与平面相交
        if (plane.Raycast(ray, out distance))
        {
            Vector3 point = ray.GetPoint(distance);
            return point;  // 如果有交点，返回交点
        }

        // Plane.Raycast fails when the ray is parallel to the plane or the plane lies behind the
        // camera, and then the world origin is used as the point.
        return Vector3.zero;  // 如果没有交点，返回 0
    }


    // Update is called once per frame
    private void Update()
    {
        if (!measuring) return;
        // Escape discards the unfinished segment and switches the tool off, so ToggleTool must be
        // called again to keep measuring.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CancelMeasurement();
            measuring = false;  // 重新开始
            return;
        }
        // 左键点击
        if (Input.GetMouseButtonDown(0) && (EventSystem.current == null || !EventSystem.current.IsPointerOverGameObject()))
        {
            // Clicks over UI elements are ignored so pressing a button does not also place a
            // point; the first click starts a segment and the second finishes it.
            if (!isMeasuring)
            {
                // 开始新的测量
                startPoint = GetMouseWorldPosition();
                isMeasuring = true;
                NewLine();
            }
            else
            {
                // 点击第二次结束测量
                endPoint = GetMouseWorldPosition();
                // Cleared before the per-frame block below, so a finished segment is not moved
                // again in the same frame.
                isMeasuring = false; //结束原线段
                PlaceNewMeasurement();  // 固定当前线段
            }
        }

        // 如果正在测量，每帧更新终点为鼠标位置
        if (isMeasuring)
        {
            // Also runs on the frame of the first click, so the new line starts with zero length
            // at the start point.
            endPoint = GetMouseWorldPosition();//终点为鼠标
            PlaceNewMeasurement();//更新线段
        }
    }
}
