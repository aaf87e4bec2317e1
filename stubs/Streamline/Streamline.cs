// Stand-in for NVIDIA Streamline: the bindings of namespace SL that DlssController2 calls. DLSS is
// not available on this machine (no NVIDIA adapter, no Streamline plugins), so slInit answers an
// error, as Streamline does there, and the other calls answer that they can't run.
using System;
using System.Runtime.InteropServices;

namespace SL
{
    public enum SlResult
    {
        eOk,
        eErrorNotInitialized,
        eErrorAdapterNotSupported,
        eErrorFeatureNotSupported,
    }

    [Flags]
    public enum PreferenceFlags : ulong
    {
        eAllowOTA = 1 << 4,
        eLoadDownloadedPlugins = 1 << 5,
    }

    public enum EngineType
    {
        eCustom,
        eUnreal,
        eUnity,
    }

    public enum Feature : uint
    {
        kFeatureDLSS = 0,
        kFeatureDLSS_G = 1000,
    }

    public enum DLSSMode
    {
        eOff,
        eMaxPerformance,
        eBalanced,
        eMaxQuality,
        eUltraPerformance,
        eUltraQuality,
        eDLAA,
    }

    public enum DLSSPreset
    {
        eDefault,
    }

    public enum DLSSGMode
    {
        eOff,
        eOn,
        eAuto,
    }

    /// <summary>
    /// DLSSGFlags has no members in this stub, while Streamline defines several frame generation
    /// flags.
    /// </summary>
    [Flags]
    public enum DLSSGFlags : uint
    {
    }

    public enum DLSSGQueueParallelismMode
    {
        eBlockPresentingClientQueue,
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Preferences
    {
        public uint structVersion;
        public bool showConsole;
        public PreferenceFlags flags;
        public IntPtr logMessageCallback;
        public IntPtr allocateCallback;
        public IntPtr releaseCallback;
        public IntPtr onAPIErrorCallback;
        public EngineType engineType;
        public int engineVersion;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct ViewportHandle
    {
        public uint handle;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DLSSOptions
    {
        public uint structVersion;
        public DLSSMode mode;
        public uint outputWidth;
        public uint outputHeight;
        public float sharpness;
        public float preExposure;
        public float exposureScale;
        public byte colorBuffersHDR;
        public byte indicatorInvertAxisX;
        public byte indicatorInvertAxisY;
        public DLSSPreset dlaaPreset;
        public DLSSPreset qualityPreset;
        public DLSSPreset balancedPreset;
        public DLSSPreset performancePreset;
        public DLSSPreset ultraPerformancePreset;
        public DLSSPreset ultraQualityPreset;
        public byte useAutoExposure;
        public byte alphaUpscalingEnabled;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct DLSSGOptions
    {
        public uint structVersion;
        public DLSSGMode mode;
        public uint numFramesToGenerate;
        public DLSSGFlags flags;
        public uint dynamicResWidth;
        public uint dynamicResHeight;
        public uint numBackBuffers;
        public uint mvecDepthWidth;
        public uint mvecDepthHeight;
        public uint colorWidth;
        public uint colorHeight;
        public uint colorBufferFormat;
        public uint mvecBufferFormat;
        public uint depthBufferFormat;
        public uint hudLessBufferFormat;
        public uint uiBufferFormat;
        public IntPtr onErrorCallback;
        public DLSSGQueueParallelismMode queueParallelismMode;
        public byte bReserved15;
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate SlResult PFun_slDLSSSetOptions(ref ViewportHandle viewport, ref DLSSOptions options);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate SlResult PFun_slDLSSGSetOptions(ref ViewportHandle viewport, ref DLSSGOptions options);

    // The Streamline entry points. Without a supported adapter slInit fails, and every other call
    // answers that Streamline was not initialized.
    public static class ki
    {
        /// <summary>
        /// The preferences and the SDK version are not read, so the answer is the same for any
        /// input, where Streamline's depends on the adapter and plugins it finds.
        /// </summary>
        public static SlResult slInit(ref Preferences pref, ulong sdkVersion)
        {
            return SlResult.eErrorAdapterNotSupported;
        }

        public static SlResult slSetFeatureLoaded(Feature feature, bool loaded)
        {
            return SlResult.eErrorNotInitialized;
        }

        public static SlResult slGetFeatureFunction(Feature feature, string functionName, out IntPtr function)
        {
            // The pointer is always zero here, so no PFun_ delegate can be made from it;
            // Streamline gives the feature's entry point once the feature is loaded.
            function = IntPtr.Zero;
            return SlResult.eErrorNotInitialized;
        }

        public static SlResult slShutdown()
        {
            return SlResult.eErrorNotInitialized;
        }
    }
}
