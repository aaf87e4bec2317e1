/*
 * Lowers the target frame rate while the app is idle: holding any key or mouse button restores the
 * MaxFPS value at once, and after 30 seconds without one the MinFPS value is applied.
 */
using UnityEngine;
using TMPro;

public class FrameRateLimiter : MonoBehaviour
{
    public TMP_InputField MaxFPS, MinFPS;
    private float idleTime;
    private float maxFps;
    private float minFps;

    private void Update()
    {
        if (Input.anyKey)
        {
            idleTime = 0;
            QualitySettings.vSyncCount = 0;
            // The cast truncates, so an entered 59.9 becomes 59.
            Application.targetFrameRate = (int)maxFps;
        }
        else
        {
            idleTime += Time.deltaTime;
            
            // Input.anyKey only sees held keys and buttons, so moving the mouse alone still counts
            // as idle.
            if (idleTime >= 30)
            {
                QualitySettings.vSyncCount = 0;
                Application.targetFrameRate = (int)minFps;
            }
            if (idleTime >= 0.5f)
            {
                // Re-read every idle frame after half a second. Text that is not a number keeps
                // the previous value.
                if (float.TryParse(MaxFPS.text.Trim(), out float parsedMax)) maxFps = parsedMax;
                if (float.TryParse(MinFPS.text.Trim(), out float parsedMin)) minFps = parsedMin;
            }
        }
    }

    void Start() {
        maxFps = float.Parse(MaxFPS.text.Trim());
        minFps = float.Parse(MinFPS.text.Trim());
    }
}
