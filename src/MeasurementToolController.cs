/*
 * Forwards UI button clicks to a MeasurementTool: the toggle methods switch its measuring mode and
 * the clear methods delete all its measurements.
 */
using TMPro;
using UnityEngine;

// 测量管理器类，继承自 MonoBehaviour
public class MeasurementToolController : MonoBehaviour
{
    // 引用测量工具脚本实例
    public MeasurementTool measurementTool;

    // 当开始测量按钮被点击时调用的方法
    public void OnToggleTool()
    {
        // 切换测量工具的测量状态
        measurementTool.ToggleTool();
    }

    public void OnClearButtonClick()
    {
        // 调用测量工具脚本中的清除测量结果方法
        measurementTool.ClearMeasurements();
    }

    /// <summary>
    /// Performs the same call as OnToggleTool.
    /// </summary>
    public void OnToggleMeasureButtonClick()
    {
        // 切换测量工具的测量状态
        measurementTool.ToggleTool();
    }

    // 当清除按钮被点击时调用的方法
    public void OnRemoveAllClick()
    {
        // 调用测量工具脚本中的清除测量结果方法
        measurementTool.ClearMeasurements();
    }
}
