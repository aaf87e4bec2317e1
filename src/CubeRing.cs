using System.Collections.Generic;
using System.Collections; // Необходимо для работы с корутинами
using UnityEngine;

public class CubeRing : MonoBehaviour
{
    public GameObject cubePrefab; // Префаб куба
    public int cubeCount = 100; // Количество кубов для визуализации
    public float speed = 0.1f; // Скорость движения
    public float radius = 10f; // Радиус
    public float height = 20f; // Высота

    private List<GameObject> cubes = new List<GameObject>();

    void Start()
    {
        // Создаём кубы
        for (int i = 0; i < cubeCount; i++)
        {
            GameObject cube = Instantiate(cubePrefab, transform.position, Quaternion.identity);
            cube.transform.SetParent(transform);
            cubes.Add(cube);
        }

        // Запускаем корутину для движения
        StartCoroutine(MoveCubes());
    }

    IEnumerator MoveCubes()
    {
        while (true)
        {
            CalculatePositions(null); // Расчет новых позиций в основном потоке
            yield return new WaitForSeconds(0.05f); // Пауза перед следующим обновлением позиций
        }
    }

    /// <summary>
    /// Relies on cubes holding exactly cubeCount entries, as created in Start.
    /// </summary>
    void CalculatePositions(object state)
    {
        // The angle step spreads the cubes evenly over one turn; with cubeCount 100 it is about
        // 0.0628 rad.
        float finalAngle = 2 * Mathf.PI / cubeCount;
        for (int i = 0; i < cubeCount; i++)
        {
            float angle = i * finalAngle; // Угол для каждого куба
            float x = Mathf.Cos(angle) * radius;
            // Height rises linearly into a helix: with height 20 and 100 cubes each cube is 0.2
            // higher, and the top one sits at 19.8.
            float y = i * height / cubeCount;
            float z = Mathf.Sin(angle) * radius;
            Vector3 targetPosition = transform.position + new Vector3(x, y, z);

            // Перемещаем кубы плавно к целевой позиции
            cubes[i].transform.position = Vector3.MoveTowards(cubes[i].transform.position, targetPosition, speed);
        }
    }
}
