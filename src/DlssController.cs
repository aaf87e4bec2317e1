/*
 * Connects two inspector switches to a native upscaling and frame-generation library loaded as
 * sl.interposer. OnEnable initializes the library once, OnDisable shuts it down, and
 * _isSLInitialized records the outcome; Start only logs hardware details. Every frame while
 * initialized, Update compares the two flags with the last values it sent and calls the native
 * setter only for a flag that changed. A native return of zero counts as success, and any other
 * value is logged as an error.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class DlssController : MonoBehaviour
{
    public bool enableUpscaling;
    public bool enableFrameGeneration;

    [DllImport(DLL_NAME, EntryPoint = "SL_Shutdown")]
    private static extern int SL_Shutdown();

    [Tooltip("Выбор режима качества DLSS")]
    public DLSSQuality dlssQuality = DLSSQuality.Quality;

    public enum DLSSQuality
    {
        UltraPerformance,
        Performance,
        Balanced,
        Quality
    }

    private const string DLL_NAME = "sl.interposer";

    private bool _isSLInitialized = false;
    /// <summary>
    /// Both start false, so a flag that is already true when initialization succeeds is sent on the
    /// first Update, while a false flag is not sent.
    /// </summary>
    private bool _previousUpscalingState = false;
    private bool _previousFrameGenState = false;

    [DllImport(DLL_NAME, EntryPoint = "SL_Initialize")]
    private static extern int SL_Initialize();

    [DllImport(DLL_NAME, EntryPoint = "SL_SetFrameGenerationMode")]
    private static extern int SL_SetFrameGenerationMode(bool enable);

    [DllImport(DLL_NAME, EntryPoint = "SL_SetDLSSMode")]
    private static extern int SL_SetDLSSMode(bool enable, int qualityMode);

    private void InitializeDLSS()
    {
        if (_isSLInitialized)
        {
            return;
        }

        // The check only logs; SL_Initialize is called whether or not the module was found.
        if (!IsModuleLoaded(BarKeys.StringTable.ebh()))
        {
            Debug.LogError(BarKeys.StringTable.ebi());
        }

        int result = SL_Initialize();
        Debug.Log(string.Format(BarKeys.StringTable.ebj(), result));

        if (result == 0)
        {
            _isSLInitialized = true;
            Debug.Log(BarKeys.StringTable.ebk());
        }
        else
        {
            _isSLInitialized = false;
            Debug.LogError(string.Format(BarKeys.StringTable.ebl(), result) + BarKeys.StringTable.ebm());
        }
    }

    private void ShutdownDLSS()
    {
        if (!_isSLInitialized)
        {
            return;
        }

        int result = SL_Shutdown();
        Debug.Log(string.Format(BarKeys.StringTable.dzx(), result));

        if (result == 0)
        {
            // Clearing the sent states means a later re-enable resends every flag that is true.
            _isSLInitialized = false;
            _previousUpscalingState = false;
            _previousFrameGenState = false;
            Debug.Log(BarKeys.StringTable.dzy());
        }
        else
        {
            // After a failed shutdown the component stays marked as initialized, so Update keeps
            // forwarding flag changes.
            Debug.LogWarning(string.Format(BarKeys.StringTable.dzz(), result) + BarKeys.StringTable.eaa());
        }
    }

    private bool IsModuleLoaded(string dllName)
    {
        // A nonzero handle means the library, with the suffix from the string table added to its
        // name, is already loaded in the process.
        return NativeLibrary.GetModuleHandle(dllName + BarKeys.StringTable.ebg()) != System.IntPtr.Zero;
    }

    private void OnEnable()
    {
        InitializeDLSS();
    }

    private void SetDLSSMode(bool enable)
    {
        int result = SL_SetDLSSMode(enable, (int)dlssQuality);
        Debug.Log(string.Format(BarKeys.StringTable.eat(), enable, dlssQuality, result));

        if (result == 0)
        {
            Debug.Log(string.Format(BarKeys.StringTable.eau(), enable ? BarKeys.StringTable.eaw() : BarKeys.StringTable.eav(), dlssQuality));
        }
        else
        {
            Debug.LogError(string.Format(BarKeys.StringTable.eax(), result) + string.Format(BarKeys.StringTable.eay(), enable, dlssQuality));
        }
    }

    private void LogSystemInfo()
    {
        Debug.Log(BarKeys.StringTable.eaz() + SystemInfo.operatingSystem);
        Debug.Log(BarKeys.StringTable.eba() + SystemInfo.graphicsDeviceName);
        Debug.Log(BarKeys.StringTable.ebb() + SystemInfo.graphicsDeviceType.ToString());
        Debug.Log(BarKeys.StringTable.ebc() + SystemInfo.graphicsDeviceVersion);

        // The match only chooses which message is logged; nothing is switched off.
        if (SystemInfo.graphicsDeviceName.Contains(BarKeys.StringTable.ebd()))
        {
            Debug.Log(BarKeys.StringTable.ebe());
        }
        else
        {
            Debug.LogWarning(BarKeys.StringTable.ebf());
        }
    }

    private void SetFrameGenerationMode(bool enable)
    {
        int result = SL_SetFrameGenerationMode(enable);
        Debug.Log(string.Format(BarKeys.StringTable.ebn(), enable, result));

        if (result == 0)
        {
            Debug.Log(BarKeys.StringTable.ebo() + (enable ? BarKeys.StringTable.ebq() : BarKeys.StringTable.ebp()));
        }
        else
        {
            Debug.LogError(string.Format(BarKeys.StringTable.ebr(), result) + string.Format(BarKeys.StringTable.ebs(), enable));
        }
    }

    private void OnDisable()
    {
        ShutdownDLSS();
    }

    private void Start()
    {
        LogSystemInfo();
    }

    void Update()
    {
        if (_isSLInitialized)
        {
            if (_previousUpscalingState != enableUpscaling)
            {
                SetDLSSMode(enableUpscaling);
                // The sent state is recorded even when the native call fails, so a failed change
                // is not retried until the flag changes again.
                _previousUpscalingState = enableUpscaling;
            }

            if (_previousFrameGenState != enableFrameGeneration)
            {
                SetFrameGenerationMode(enableFrameGeneration);
                _previousFrameGenState = enableFrameGeneration;
            }
        }
    }

}
