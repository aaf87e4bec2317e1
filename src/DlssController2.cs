/*
 * Sets up the SL upscaling and frame generation features once, when the component starts, and
 * shuts the SL runtime down when the component is destroyed. Start initialises SL and marks each
 * feature as loaded or not from the public flags. For each enabled feature it then looks up the
 * options function, wraps it as a delegate and sends one options struct sized to the screen.
 * slInitialized links the two steps: OnDestroy shuts down only after a successful init.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using SL;
public class DlssController2 : MonoBehaviour {
    PFun_slDLSSSetOptions dlssSetOptions;
    PFun_slDLSSGSetOptions frameGenSetOptions;
    bool slInitialized = false;
    /// <summary>
    /// These public settings are read only in Start, so later changes do not reach SL.
    /// </summary>
    public bool dlssEnabled = true;
    public bool frameGenEnabled = false;
    public DLSSMode dlssMode = DLSSMode.eBalanced;
    public float dlssSharpness = 0.5f;

    void Start() {
        Preferences pref = new Preferences();
        pref.structVersion = 1;
        pref.flags = PreferenceFlags.eAllowOTA | PreferenceFlags.eLoadDownloadedPlugins;
        pref.logMessageCallback = System.IntPtr.Zero;
        pref.allocateCallback = System.IntPtr.Zero;
        pref.releaseCallback = System.IntPtr.Zero;
        pref.onAPIErrorCallback = System.IntPtr.Zero;
        pref.engineType = EngineType.eUnity;
        pref.engineVersion = 2022;
        pref.showConsole = false;

        ulong slVersion = 8590458588ul;
        SL.SlResult slRetResult = ki.slInit(ref pref, slVersion);
        UnityEngine.Debug.Log("slInit result: " + slRetResult);

        slInitialized = (slRetResult == SlResult.eOk);
        // Without a successful init no feature call is made, and OnDestroy will not call
        // slShutdown.
        if(!slInitialized) return;

        SlResult res;
        // Both features are marked loaded or unloaded from the flags before any options are sent;
        // the results are only logged.
        res = ki.slSetFeatureLoaded(Feature.kFeatureDLSS, dlssEnabled);
        Debug.Log(string.Format("slSetFeatureLoaded({0}={1})={2}", Feature.kFeatureDLSS, dlssEnabled, res));
        res = ki.slSetFeatureLoaded(Feature.kFeatureDLSS_G, frameGenEnabled);
        Debug.Log(string.Format("slSetFeatureLoaded({0}={1})={2}", Feature.kFeatureDLSS_G, frameGenEnabled, res));

        if (dlssEnabled)
        {
            IntPtr funPtr;
            // The options function is reached through a native pointer; a failed lookup or a null
            // pointer skips the options call, and only the success log line is missing.
            if (ki.slGetFeatureFunction(Feature.kFeatureDLSS, "slDLSSSetOptions", out funPtr) == SlResult.eOk && funPtr != IntPtr.Zero)
            {
                // Marshal turns the native pointer into a callable delegate with the declared
                // signature, which is kept in a field.
                dlssSetOptions = (PFun_slDLSSSetOptions)Marshal.GetDelegateForFunctionPointer(funPtr, typeof(PFun_slDLSSSetOptions));
                Debug.Log("slGetFeatureFunction(slDLSSSetOptions) succeeded");

                ViewportHandle vp = new ViewportHandle() { handle = 0 };
                // The output size is the screen size at the moment Start runs, and mode is
                // dlssMode because this block runs only when dlssEnabled is true.
                DLSSOptions dlssOptions = new DLSSOptions
                {
                    structVersion = 3,
                    mode = dlssEnabled ? dlssMode : DLSSMode.eOff,
                    outputWidth = (uint)Screen.width,
                    outputHeight = (uint)Screen.height,
                    sharpness = dlssSharpness,
                    preExposure = 1.0f,
                    exposureScale = 1.0f,
                    colorBuffersHDR = ((byte)(0)),
                    indicatorInvertAxisX = ((byte)(0)),
                    indicatorInvertAxisY = ((byte)(0)),
                    dlaaPreset = DLSSPreset.eDefault,
                    qualityPreset = DLSSPreset.eDefault,
                    balancedPreset = DLSSPreset.eDefault,
                    performancePreset = DLSSPreset.eDefault,
                    ultraPerformancePreset = DLSSPreset.eDefault,
                    ultraQualityPreset = DLSSPreset.eDefault,
                    useAutoExposure = ((byte)(0)),
                    alphaUpscalingEnabled = ((byte)(0)),
                };

                SlResult setOptRes = dlssSetOptions(ref vp, ref dlssOptions);
                Debug.Log(string.Format("slDLSSSetOptions result {0}", setOptRes));
            }
        }

        if (frameGenEnabled)
        {
            IntPtr funPtr;
            // Same lookup as for DLSS, using the DLSSG feature and its own options function.
            if (ki.slGetFeatureFunction(Feature.kFeatureDLSS_G, "slDLSSGSetOptions", out funPtr) == SlResult.eOk && funPtr != IntPtr.Zero)
            {
                frameGenSetOptions = (PFun_slDLSSGSetOptions)Marshal.GetDelegateForFunctionPointer(funPtr, typeof(PFun_slDLSSGSetOptions));
                Debug.Log("slGetFeatureFunction(slDLSSGSetOptions) succeeded");

                ViewportHandle vp = new ViewportHandle() { handle = 0 };
                // Asks for one generated frame with two back buffers, and sets the motion vector,
                // depth and colour sizes all equal to the screen size.
                DLSSGOptions gOptions = new DLSSGOptions
                {
                    structVersion = 3,
                    mode = frameGenEnabled ? DLSSGMode.eOn : DLSSGMode.eOff,
                    numFramesToGenerate = 1,
                    flags = (DLSSGFlags)0,
                    numBackBuffers = 2,
                    mvecDepthWidth = (uint)Screen.width,
                    mvecDepthHeight = (uint)Screen.height,
                    colorWidth = (uint)Screen.width,
                    colorHeight = (uint)Screen.height,
                    dynamicResWidth = 0,
                    dynamicResHeight = 0,
                    colorBufferFormat = 0,
                    mvecBufferFormat = 0,
                    depthBufferFormat = 0,
                    hudLessBufferFormat = 0,
                    uiBufferFormat = 0,
                    onErrorCallback = System.IntPtr.Zero,
                    queueParallelismMode = DLSSGQueueParallelismMode.eBlockPresentingClientQueue,
                    bReserved15 = ((byte)(0)),
                };

                SlResult setGRes = frameGenSetOptions(ref vp, ref gOptions);
                Debug.Log(string.Format("slDLSSGSetOptions result {0}", setGRes));
            }
        }
    }

    void OnDestroy() {
        if (slInitialized) {
            // Resetting the flag means shutdown runs at most once for each successful init.
            SlResult result = ki.slShutdown();
            Debug.Log("slShutdown result: " + result);
            slInitialized = false;
        }
    }
}
