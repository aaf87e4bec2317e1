using System;
using UnityEngine;

/// <summary>
/// Each box breaks once, on first contact, into subdivisions cubed fragments laid out by the
/// compute shader, then destroys itself.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BoxShatter : MonoBehaviour
{
    // Number of subdivisions along each axis of the box.
    public int subdivisions = 5;
    
    // Size of the box in local space.
    public Vector3 boxScale = new Vector3(1f, 1f, 1f);
    
    [Tooltip("Force applied to fragments so they spread out.")]
    public float fragmentImpulse = 10f;
    [Tooltip("Angular force applied to fragments.")]
    public float fragmentTorque = 2f;
    [Tooltip("Time (seconds) before fragments are destroyed.")]
    public float fragmentLifetime = 5f;
    
    // Reference to the Compute Shader.
    public ComputeShader fragmentShader;
    
    // Prefab for the sub box.
    public GameObject subBoxPrefab;
    
    // Determines if fragmentation has happened.
    private bool hasFragmented = false;
    
    // Flash parameters:
    [Tooltip("Time (seconds) for the flash to fade out.")]
    public float flashDuration = 2f;
    public float flashIntensity = 8f;
    public float flashRange = 5f;
    public Color flashColor = Color.white;
    
    // Struct representing the box information sent to the GPU.
    private struct BoxInfo
    {
        /// <summary>
        /// Field order and types must match the shader's struct. The 28-byte buffer stride assumes
        /// two Vector3 fields and one int.
        /// </summary>
        public Vector3 position;
        public Vector3 scale;
        public int subdivisions;
    }
    
    // OutBox is used to read back the computed data from the GPU.
    private struct OutBox
    {
        /// <summary>
        /// Must match the 24-byte stride of OutBoxes (two Vector3 fields) for GetData to read
        /// correctly.
        /// </summary>
        public Vector3 position;
        public Vector3 scale;
    }
    
    /// <summary>
    /// Keeps the rendered size equal to the scale sent to the GPU.
    /// </summary>
    void Start()
    {
        // Apply the scale to this box.
        transform.localScale = boxScale;
    }
    
    void OnCollisionEnter(Collision collision)
    {
        if (!hasFragmented)
        {
            // Set first because Destroy only takes effect at the end of the frame, so further
            // contacts before then must not fragment again.
            hasFragmented = true;
            FragmentBox();
        }
    }

    void CreateFlash()
    {
        // The GUID keeps each flash object's name unique.
        GameObject flashObj = new GameObject("FlashEffect_" + System.Guid.NewGuid().ToString());
        flashObj.transform.position = transform.position;
        FlashFader flashEffect = flashObj.AddComponent<FlashFader>();
        flashEffect.fadeDuration = flashDuration;
        flashEffect.startIntensity = flashIntensity;
        flashEffect.startRange = flashRange;
        flashEffect.startColor = flashColor;
    }

    void FragmentBox()
    {
        // Create a buffer for the box information.
        ComputeBuffer inBoxBuffer = new ComputeBuffer(1, sizeof(float) * 3 * 2 + sizeof(int));
        BoxInfo inBox = new BoxInfo { position = transform.position, scale = boxScale, subdivisions = subdivisions };
        inBoxBuffer.SetData(new BoxInfo[] { inBox });

        // The fragment count grows cubically: 5 subdivisions give 125 fragments.
        int totalSubBoxes = subdivisions * subdivisions * subdivisions;
        // Create a buffer for the output sub boxes.
        ComputeBuffer outBuffer = new ComputeBuffer(totalSubBoxes, sizeof(float) * 3 * 2, ComputeBufferType.Structured);

        // Execute the compute shader.
        int kernel = fragmentShader.FindKernel("CSMain");
        fragmentShader.SetBuffer(kernel, "InBox", inBoxBuffer);
        fragmentShader.SetBuffer(kernel, "OutBoxes", outBuffer);
        fragmentShader.Dispatch(kernel, 1, 1, 1);

        // Read the data back from the GPU.
        OutBox[] outBoxes = new OutBox[totalSubBoxes];
        // GetData waits for the dispatch to finish, so both buffers can be released right after.
        outBuffer.GetData(outBoxes);

        // Release the buffers.
        inBoxBuffer.Release();
        outBuffer.Release();

        // Instantiate a child box for each computed sub box data.
        for (int i = 0; i < totalSubBoxes; i++)
        {
            Vector3 pos = outBoxes[i].position;
            Vector3 subBoxScale = outBoxes[i].scale;
            
            // Raise the fragment slightly to avoid initial overlap.
            pos.y += 0.01f;
            
            // Fragments have no parent, so they survive this box's Destroy.
            GameObject fragment = Instantiate(subBoxPrefab, pos, Quaternion.identity);
            fragment.transform.localScale = subBoxScale;
            
            // Ensure the fragment has a Rigidbody.
            Rigidbody rb = fragment.GetComponent<Rigidbody>();
            // The prefab may lack a Rigidbody, and the impulses below need one.
            if (rb == null)
            {
                rb = fragment.AddComponent<Rigidbody>();
            }
            // Enable continuous dynamic collision detection.
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            
            // Apply an impulse in a random direction.
            Vector3 randomImpulseDirection = UnityEngine.Random.insideUnitSphere.normalized;
            rb.AddForce(randomImpulseDirection * fragmentImpulse, ForceMode.Impulse);
            
            // Add some random torque.
            Vector3 randomTorque = UnityEngine.Random.insideUnitSphere.normalized;
            rb.AddTorque(randomTorque * fragmentTorque, ForceMode.Impulse);
            
            // Destroy the fragment after the specified lifetime.
            Destroy(fragment, fragmentLifetime);
        }

        // Create the flash effect at this box's position.
        CreateFlash();

        // Finally, destroy this box.
        Destroy(gameObject);
    }
}
