using UnityEngine;

public class SlowMotionController : MonoBehaviour
{
    // The target time scale after slow motion has fully ramped in.
    public float targetTimeScale = 0.3f;
    
    // How many seconds to wait before starting the slow motion.
    public float delayBeforeSlowdown = 2f;
    
    // How many seconds the transition from full speed to slow motion should take.
    public float slowdownDuration = 3f;
    
    // Variables to track progression
    private float initialFixedDeltaTime;
    private float elapsedTime = 0f;
    private bool slowdownStarted = false;

    // FPS counter variables
    public bool showFPS = true;
    public float fpsUpdateInterval = 0.5f; // update FPS display every 0.5 seconds
    private float fpsTimer = 0f;
    private int frameCount = 0;
    private int currentFPS = 0;

    /// <summary>
    /// Captured before any change, so the physics step always scales from the project's own value.
    /// </summary>
    void Awake()
    {
        // Store the original fixed delta time.
        initialFixedDeltaTime = Time.fixedDeltaTime;
        
        // Ensure we start at normal game speed.
        Time.timeScale = 1f;
        Time.fixedDeltaTime = initialFixedDeltaTime;
    }

    void Update()
    {
        // Always count unscaled time so that our delay and transition aren’t influenced by Time.timeScale.
        elapsedTime += Time.unscaledDeltaTime;
        
        // Wait for the delay period.
        if (!slowdownStarted && elapsedTime >= delayBeforeSlowdown)
        {
            // The clock restarts to time the ramp. With the defaults, the scale starts falling at
            // 2 real seconds and reaches 0.3 at 5.
            slowdownStarted = true;
            // Reset elapsedTime to measure the transition.
            elapsedTime = 0f;
        }

        // Once the delay has finished, begin the slow motion transition.
        if (slowdownStarted && elapsedTime <= slowdownDuration)
        {
            // Calculate how far along we are (0 to 1) during the transition.
            float t = elapsedTime / slowdownDuration;
            // Smoothly interpolate between 1 (normal speed) and our target time scale.
            float currentTimeScale = Mathf.Lerp(1f, targetTimeScale, t);
            Time.timeScale = currentTimeScale;
            // Shrinking the physics step with the time scale keeps steps per real second constant,
            // e.g. a 0.02 s step at scale 0.3 becomes 0.006 s.
            Time.fixedDeltaTime = initialFixedDeltaTime * currentTimeScale;
        }
        else if (slowdownStarted && elapsedTime > slowdownDuration)
        {
            // Once the transition is finished, set the final slow speed.
            Time.timeScale = targetTimeScale;
            // Pins the exact target, since the ramp may end with t just under 1.
            Time.fixedDeltaTime = initialFixedDeltaTime * targetTimeScale;
        }

        // --- FPS Calculation ---
        fpsTimer += Time.unscaledDeltaTime;
        frameCount++;
        if (fpsTimer >= fpsUpdateInterval)
        {
            // Frames over measured real time, truncated: 31 frames in 0.52 s show 59.
            currentFPS = (int)(frameCount / fpsTimer);
            frameCount = 0;
            fpsTimer = 0f;
        }
    }

    /// <summary>
    /// Starts the delay and the ramp again from normal speed, as after Awake.
    /// </summary>
    public void RestartSlowMotion()
    {
        elapsedTime = 0f;
        slowdownStarted = false;
        Time.timeScale = 1f;
        Time.fixedDeltaTime = initialFixedDeltaTime;
    }

    void OnGUI()
    {
        // Display the FPS counter if enabled.
        if (!showFPS)
            return;

        GUIStyle fpsStyle = new GUIStyle(GUI.skin.label);
        fpsStyle.fontSize = 12;
        fpsStyle.normal.textColor = Color.green;
        GUI.Label(new Rect(10, 10, 150, 30), $"FPS: {currentFPS}", fpsStyle);
    }
}
