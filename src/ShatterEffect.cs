/*
 * Breaks a rendered object into a grid of prefab cubes that fly away from a hit point.
 * ShatterFromHit reads the renderer's bounds and divides them into cells of cubeSize. It fills a
 * CubeData array with each cell's center and impulse, on the CPU or through kernel 0 of the
 * compute shader. It then destroys its own GameObject and spawns one prefab per entry, applying
 * the impulse and a randomized lifetime when the matching components exist.
 */
using UnityEngine;

public class ShatterEffect : MonoBehaviour
{
    [Tooltip("Prefab of the small cubes (each should have Rigidbody + Collider + ParticleCube script).")]
    public GameObject particleCubePrefab;

    [Tooltip("Compute shader for calculating sub-cube positions/impulses. Optional.")]
    public ComputeShader subdivideShader;

    [Tooltip("Size of each subdivided cube (in meters).")]
    public float cubeSize = 0.1f;

    [Tooltip("Force (impulse) applied to each small cube away from the hit point.")]
    public float impulseStrength = 5f;

    [Tooltip("Base lifetime for the small cubes.")]
    public float baseLifetime = 5f;

    [Tooltip("Random +/- variation around the baseLifetime.")]
    public float lifetimeVariation = 1f;

    public void ShatterFromHit(Vector3 hitPoint)
    {
        // 1) Grab bounds
        Renderer rend = GetComponent<Renderer>();
        // Without a Renderer the method only logs a warning and returns, so the object is left
        // intact.
        if (rend == null)
        {
            Debug.LogWarning(
                BarKeys.StringTable.egc() + gameObject.name + BarKeys.StringTable.egd()
            );
            return;
        }

        // Renderer.bounds is a world-space box, so every cube center computed below is a world
        // position.
        Bounds localBounds = rend.bounds;
        Vector3 min = localBounds.min;
        Vector3 max = localBounds.max;
        Vector3 size = localBounds.size;

        // 2) Determine how many sub-cubes
        int cubesX = Mathf.CeilToInt(size.x / cubeSize);
        int cubesY = Mathf.CeilToInt(size.y / cubeSize);
        int cubesZ = Mathf.CeilToInt(size.z / cubeSize);
        int totalCount = cubesX * cubesY * cubesZ;

        // This check runs before any array, buffer or destruction, so a missing prefab leaves the
        // object whole.
        if (particleCubePrefab == null)
        {
            Debug.LogError(BarKeys.StringTable.ege());
            return;
        }

        CubeData[] results = new CubeData[totalCount];

        // 3) Compute positions & impulses (CPU or GPU)
        if (subdivideShader == null)
        {
            // CPU approach
            int index = 0;
            for (int ix = 0; ix < cubesX; ix++)
            {
                for (int iy = 0; iy < cubesY; iy++)
                {
                    for (int iz = 0; iz < cubesZ; iz++)
                    {
                        // Cell (1,0,0) with cubeSize 0.1 sits at min + (0.15, 0.05, 0.05).
                        Vector3 cubeCenter = min + new Vector3(ix + 0.5f, iy + 0.5f, iz + 0.5f) * cubeSize;

                        // A center that coincides with hitPoint normalizes to a zero vector, so
                        // that cube gets no push.
                        Vector3 dir = (cubeCenter - hitPoint).normalized;
                        results[index] = new CubeData
                        {
                            position = cubeCenter,
                            impulse = dir * impulseStrength
                        };
                        // With z innermost, the index equals (ix * cubesY + iy) * cubesZ + iz.
                        index++;
                    }
                }
            }
        }
        else
        {
            // GPU approach
            ComputeBuffer buffer = new ComputeBuffer(totalCount, 6 * sizeof(float));

            subdivideShader.SetVector(BarKeys.StringTable.egf(), min);
            subdivideShader.SetVector(BarKeys.StringTable.egg(), max);
            subdivideShader.SetFloat(BarKeys.StringTable.egh(), cubeSize);
            subdivideShader.SetVector(BarKeys.StringTable.egi(), hitPoint);
            subdivideShader.SetFloat(BarKeys.StringTable.egj(), impulseStrength);
            subdivideShader.SetInt(BarKeys.StringTable.egk(), cubesX);
            subdivideShader.SetInt(BarKeys.StringTable.egl(), cubesY);
            subdivideShader.SetInt(BarKeys.StringTable.egm(), cubesZ);
            subdivideShader.SetBuffer(0, BarKeys.StringTable.egn(), buffer);

            // Eight threads per group on each axis, so cubesX = 10 needs 2 groups.
            int groupX = Mathf.CeilToInt(cubesX / 8.0f);
            int groupY = Mathf.CeilToInt(cubesY / 8.0f);
            int groupZ = Mathf.CeilToInt(cubesZ / 8.0f);
            subdivideShader.Dispatch(0, groupX, groupY, groupZ);

            // GetData waits for the dispatch to finish before copying into results, and the buffer
            // is released right after.
            buffer.GetData(results);
            buffer.Release();
        }

        // 4) Destroy the original whole object
        Destroy(gameObject);

        // 5) Spawn the smaller cubes & apply force
        for (int i = 0; i < results.Length; i++)
        {
            // Destroy only takes effect at the end of the frame, so this spawning loop still runs.
            CubeData cData = results[i];
            GameObject newCube = Instantiate(particleCubePrefab, cData.position, Quaternion.identity);

            // Apply the calculated impulse
            Rigidbody rb = newCube.GetComponent<Rigidbody>();
            if (rb != null)
            {
                rb.AddForce(cData.impulse, ForceMode.Impulse);
            }

            // Existing lifetime logic
            DelayedDestroyer particleScr = newCube.GetComponent<DelayedDestroyer>();
            if (particleScr != null)
            {
                // With base 5 and variation 1, a cube lives between 4 and 6 seconds. The clamp
                // keeps the lifetime at no less than 0.1.
                float assignedDeathTime = baseLifetime + Random.Range(-lifetimeVariation, lifetimeVariation);
                if (assignedDeathTime < 0.1f)
                {
                    assignedDeathTime = 0.1f;
                }
                // Cubes whose prefab lacks DelayedDestroyer get no lifetime here.
                particleScr.DestroyAfterMinDelay(assignedDeathTime);
            }
        }
    }
}
