/*
 * Measures how long the player is actively using the app and counts button clicks, then posts
 * these with hardware and account details as JSON to functionUrl. Update adds frame time only
 * while isEnabled is true. CheckUserActivity clears isEnabled after five idle seconds, and any key
 * or mouse movement sets it again. The first quit request is cancelled so the upload coroutine can
 * start, and two seconds later the app quits for real, which the flags then let through.
 */
using UnityEngine.UI;
using UnityEngine;

public class AnalyticsManager : MonoBehaviour
{
    private float lastInteractionTime;
    /// <summary>
    /// Seconds counted only while isEnabled is true, so idle time past the five-second cutoff is
    /// left out.
    /// </summary>
    private float sessionDuration;
    private float activityTimer;
    private int buttonClicks;
    private bool isQuitting;
    private bool isEnabled;
    /// <summary>
    /// Set when QuitRoutine starts, so any later wantsToQuit call is allowed instead of starting
    /// another upload.
    /// </summary>
    private bool quitRequested;

    [SerializeField] private string functionUrl = "https://telemetry.example/api/save_data";

    [System.Serializable]
    public class AnalyticsData
    {
        public string user_id;
        public string username;
        public int session_duration;
        public int button_clicks;
        public string gpu_name;
        public int gpu_memory_gb;
        public string gpu_type;
        public int ram_size_gb;
        public string cpu;
        public string os;
    }

    void Start()
    {
        lastInteractionTime = Time.time;
        activityTimer = Time.time;
        sessionDuration = 0f;
        buttonClicks = 0;
        isEnabled = true;
        isQuitting = false;
        quitRequested = false;

        Application.wantsToQuit += OnQuitRequested;
        // Polls for idleness ten times a second, so counting stops about 5 to 5.1 s after the last
        // input.
        InvokeRepeating(nameof(CheckUserActivity), 0.1f, 0.1f);
    }

    void Update()
    {
        if (Input.anyKeyDown ||
            Mathf.Abs(Input.GetAxis("Mouse X")) > 0f ||
            Mathf.Abs(Input.GetAxis("Mouse Y")) > 0f
        )
        {
            lastInteractionTime = Time.time;
            if (!isEnabled)
            {
                isEnabled = true;
            }
        }
        if (isEnabled)
        {
            sessionDuration += Time.deltaTime;
        }
    }
    public void OnButtonClick()
    {
        // Only increments; the total is read once, when SendData starts the upload.
        buttonClicks++;
    }

    private bool OnQuitRequested()
    {
        // A request that arrives while QuitRoutine is still waiting finds quitRequested set and is
        // allowed at once, cutting the two-second wait short.
        if (!isQuitting && !quitRequested)
        {
            StartCoroutine(QuitRoutine());
            return false; // Отменяем выход, чтобы дождаться отправки данных
        }
        return true;
    }

    System.Collections.IEnumerator QuitRoutine()
    {
        quitRequested = true;
        SendData();
        // Ждем немного, чтобы данные успели отправиться
        yield return new WaitForSeconds(2f);
        // Makes any later SendData call return without uploading; the quit below is let through
        // because quitRequested is already true.
        isQuitting = true;
        Application.Quit();
    }

    void OnDestroy()
    {
        // Unsubscribes so a destroyed manager is no longer consulted on quit.
        Application.wantsToQuit -= OnQuitRequested;
    }

    void SendData()
    {
        if (isQuitting) return;

        // Floors whole seconds: 125.7 becomes 125.
        int sessionMinutes = Mathf.FloorToInt(sessionDuration);
        StartCoroutine(UploadRoutine(sessionMinutes, buttonClicks));
    }

    System.Collections.IEnumerator UploadRoutine(int sessionDuration, int buttonClicks)
    {
        // GPU info
        string gpuName = SystemInfo.graphicsDeviceName;
        // The megabyte figures are converted to whole gigabytes, e.g. 6144 becomes 6 and 8000
        // rounds to 8.
        int gpuMemoryGB = Mathf.RoundToInt(SystemInfo.graphicsMemorySize / 1024f);

        string gpuType = GetGpuType(gpuName, SystemInfo.graphicsDeviceVendor);

        // RAM info
        int ramSizeGB = Mathf.RoundToInt(SystemInfo.systemMemorySize / 1024f);

        // CPU info
        string cpu = SystemInfo.processorType;

        // OS info
        string os = SystemInfo.operatingSystem;

        AnalyticsData data = new AnalyticsData
        {
            user_id = SystemInfo.deviceUniqueIdentifier,
            username = System.Environment.UserName,
            session_duration = sessionDuration,
            button_clicks = buttonClicks,
            gpu_name = gpuName,
            gpu_memory_gb = gpuMemoryGB,
            gpu_type = gpuType,
            ram_size_gb = ramSizeGB,
            cpu = cpu,
            os = os
        };

        byte[] jsonData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));

        // The post-decrement runs the body with attemptsLeft at 2, 1 and 0, so there are three
        // tries and the logged attempt number counts down.
        int attemptsLeft = 3;
        while (attemptsLeft-- > 0)
        {
            var request = new UnityEngine.Networking.UnityWebRequest(functionUrl, "POST");
            request.uploadHandler = new UnityEngine.Networking.UploadHandlerRaw(jsonData);
            request.downloadHandler = new UnityEngine.Networking.DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            // Таймаут, чтобы запрос не завис
            bool timeout = false;
            float elapsedTime = 0f;
            var asyncOperation = request.SendWebRequest();

            while (!asyncOperation.isDone)
            {
                // Time is summed from frame times, so a request still pending after about ten
                // seconds is abandoned and counted as a failed try.
                if (elapsedTime > 10f)
                {
                    timeout = true;
                    break;
                }
                elapsedTime += Time.deltaTime;
                yield return null;
            }

            if (timeout || request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                Debug.LogWarning($"Failed to send data (attempt {attemptsLeft}). Error: {(timeout ? "Timeout" : request.error)}");
                // Only the third failure reaches zero here; a success breaks out before any
                // further try.
                if (attemptsLeft <= 0)
                {
                    Debug.LogError("Failed to send data after maximum attempts.");
                }
            }
            else
            {
                Debug.Log("Data sent successfully.");
                break;
            }
        }
        yield break; // Даже если все запросы провалены, выходим
    }

    static string GetGpuType(string deviceName, string vendor)
    {
        // Name and vendor are joined and lowercased, so a match in either string counts; "intel"
        // and "arc" must both appear.
        string check = (deviceName + vendor).ToLowerInvariant();

        if (check.Contains("nvidia") || check.Contains("geforce") || (check.Contains("intel") && check.Contains("arc")) ||
            check.Contains("amd") || check.Contains("radeon"))
        {
            // NVIDIA, GeForce, AMD, Radeon or Intel Arc matches get this label, an "iris" match
            // the next one, and everything else the last.
            return "Дискретная";
        }
        else if (check.Contains("iris"))
        {
            return "Встроенная";
        }
        else
        {
            return "Интегрированная";
        }
    }

    void CheckUserActivity()
    {
        // isEnabled is cleared only here and set again only by Update on new input.
        if (isEnabled && Time.time - lastInteractionTime > 5f)
        {
            isEnabled = false;
        }
    }
}
