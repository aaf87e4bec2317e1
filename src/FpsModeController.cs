/// <summary>
/// The slow-motion controller of the impact demo, which ImpactCube restarts after every hit.
/// </summary>
public class FpsModeController : SlowMotionController
{
    public static FpsModeController instance;

    void OnEnable()
    {
        instance = this;
    }
}
