/*
 * Adds a point light in Start and fades only its intensity linearly to zero over fadeDuration,
 * then destroys its own object. BoxShatter sets the fields right after AddComponent, before Start
 * reads them.
 */
using UnityEngine;

public class FlashFader : MonoBehaviour
{
    public float fadeDuration = 2f;
    public float startIntensity = 8f;
    public float startRange = 5f;
    public Color startColor = Color.white;
    
    private Light myLight;
    private float elapsedTime = 0f;

    void Start()
    {
        myLight = gameObject.AddComponent<Light>();
        myLight.type = LightType.Point;
        myLight.intensity = startIntensity;
        myLight.range = startRange;
        myLight.color = startColor;
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
        if (elapsedTime < fadeDuration)
        {
            // With fadeDuration 2 and 0.5 s elapsed, t is 0.25, so intensity 8 drops to 6.
            float t = elapsedTime / fadeDuration;
            myLight.intensity = Mathf.Lerp(startIntensity, 0f, t);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
