/*
 * Every spawnInterval seconds of scaled game time, instantiates bigBoxPrefab at spawnHeight above
 * a random point in the x/z rectangle set by the two ranges.
 */
using UnityEngine;

public class BoxSpawner : MonoBehaviour
{
    public GameObject bigBoxPrefab;

    public float spawnInterval = 1f;
    public float spawnHeight = 10f;
    public float xSpawnRange = 5f;
    public float zSpawnRange = 5f;

    private float timer;

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= spawnInterval)
        {
            // Resetting to zero drops any overshoot: with interval 1 and timer 1.02, the 0.02 is
            // lost.
            timer = 0f;
            SpawnBigBox();
        }
    }

    void SpawnBigBox()
    {
        float x = UnityEngine.Random.Range(-xSpawnRange, xSpawnRange);
        float z = UnityEngine.Random.Range(-zSpawnRange, zSpawnRange);
        Vector3 spawnPosition = new Vector3(x, spawnHeight, z);

        Instantiate(bigBoxPrefab, spawnPosition, Quaternion.identity);
    }
}
