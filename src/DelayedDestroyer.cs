using UnityEngine;

/// <summary>
/// Sits on a shatter particle; ShatterEffect gives each particle its lifetime.
/// </summary>
public class DelayedDestroyer : MonoBehaviour
{
    public void DestroyAfterMinDelay(float delay)
    {
        Destroy(gameObject, delay);
    }
}
