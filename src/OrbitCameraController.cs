using System.Linq;
using UnityEngine;

/// <summary>
/// Moves the camera from its current pose to the orbit start, then circles the model centre.
/// StartOrbit begins a flight and Update advances it. At most one of _isTransitioning and
/// _isOrbiting is ever true.
/// </summary>
public class OrbitCameraController : MonoBehaviour
{
    [Tooltip("Если true – ищем все объекты, чье имя начинается на 'CombinePlane' и берем их MeshCollider.bounds\n" +
             "Если false – парсим дочерний объект (child(0)) и читаем координаты из его имени.")]
    public bool useMeshColliderBounds = true;

    [Tooltip("Число полных оборотов камеры вокруг модели")]
    public float revolutionsCount = 1f;

    [Tooltip("Сколько секунд уходит на один полный оборот")]
    public float secondsPerRevolution = 10f;

    [Tooltip("Минимальный угол возвышения (градусы)")]
    public float minElevationAngle = 30f;

    [Tooltip("Максимальный угол возвышения (градусы)")]
    public float maxElevationAngle = 40f;

    [Tooltip("Насколько 'дышит' радиус во время облёта (доля от основного)")]
    public float radiusVariation = 0.2f;

    [Tooltip("Скорость колебаний радиуса")]
    public float radiusOscillationSpeed = 1f;

    [Tooltip("Если Bounding Box нулевой или не найден, камера будет вращаться вокруг (0,0,0) с этим радиусом")]
    public float fallbackRadius = 10f;

    [Tooltip("Умножаем радиус, чтобы камера не была слишком близко (1.2 = на 20% дальше)")]
    public float cameraDistanceFactor = 1.2f;

    [Tooltip("За сколько секунд камера переедет из текущей позиции к стартовой позиции облёта")]
    public float transitionDuration = 2f;


    // === Новые поля для рандомизации угла и дистанции ===
    [Tooltip("Включить случайное смещение угла и дистанции?")]
    public bool useRandomization = false;

    [Tooltip("Максимальное отклонение угла возвышения от среднего (в градусах)")]
    public float randomElevationRange = 5f;

    [Tooltip("Максимальное отклонение радиуса (в долях)")]
    public float randomRadiusFactorRange = 0.2f;

    [Tooltip("Если включено, пользовательское движение мыши во время облёта отменит анимацию.")]
    public bool cancelOnMouseMove = false;

    // === Внутренние переменные ===
    private Bounds _bounds;
    private Vector3 _orbitCenter;        // Центр моделей
    private float _baseRadius;          // Радиус для камеры
    private float _randomAngleOffset = 0f;   // Смещение угла
    private float _randomRadiusFactor = 1f;  // Множитель радиуса

    // Переход к орбите
    private bool _isTransitioning = false;
    private bool _isOrbiting = false;
    private float _transitionStartTime;
    private Vector3 _transitionStartPos;
    private Quaternion _transitionStartRot;
    private Vector3 _transitionTargetPos;
    private Quaternion _transitionTargetRot;

    // Вращение
    private float _orbitStartTime;
    private float _totalOrbitTime;


    /// <summary>
    /// Рисуем bounding box (для отладки в редакторе).
    /// </summary>
    void OnDrawGizmos()
    {
        // Bounds stay zero-sized until StartOrbit finds geometry, so nothing is drawn before that
        // or after a fallback.
        if (_bounds.size.magnitude > 0.001f)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(_bounds.center, _bounds.size);
        }
    }

    void Update()
    {
        // Проверяем, нужно ли прервать анимацию из-за движения мыши
        if ((_isTransitioning || _isOrbiting) && cancelOnMouseMove)
        {
            // Если user перемещает мышь => прерываем анимацию
            float mouseX = Input.GetAxis(BarKeys.StringTable.oa());
            float mouseY = Input.GetAxis(BarKeys.StringTable.ob());
            if (Mathf.Abs(mouseX) > 0.001f || Mathf.Abs(mouseY) > 0.001f)
            {
                _isTransitioning = false;
                _isOrbiting = false;
                return;
            }
        }



        // 1) Если в процессе перехода
        if (_isTransitioning)
        {
            // Fraction of transitionDuration elapsed; 1 s into a 2 s transition gives 0.5.
            float t = (Time.time - _transitionStartTime) / transitionDuration;
            if (t >= 1f)
            {
                // Clamped so the last transition frame lands exactly on the orbit start pose.
                // Orbiting begins on the next frame, because this branch returns.
                t = 1f;
                _isTransitioning = false;
                BeginOrbitRotation();
            }

            // Линейно перемещаемся от _transitionStartPos к _transitionTargetPos
            Vector3 newPos = Vector3.Lerp(_transitionStartPos, _transitionTargetPos, t);
            // Плавно интерполируем вращение
            Quaternion newRot = Quaternion.Slerp(_transitionStartRot, _transitionTargetRot, t);

            transform.position = newPos;
            transform.rotation = newRot;
            return;
        }

        if (_isOrbiting)
        {
            // The flight ends after revolutionsCount × secondsPerRevolution seconds, e.g. 1 × 10 =
            // 10 s, and the camera keeps its last pose.
            float elapsed = Time.time - _orbitStartTime;
            if (elapsed > _totalOrbitTime)
            {
                _isOrbiting = false;
                return;
            }

            // progressZeroToOne: 0..1 – фаза облёта
            float progressZeroToOne = elapsed / _totalOrbitTime;

            // Горизонтальный угол (вокруг вертикальной оси), радианы
            float totalAngle = 360f * revolutionsCount;
            // The angle grows linearly; 2 revolutions over 20 s give 720°, i.e. 36° per second.
            float currentHorizontalAngleRad = Mathf.Lerp(0f, totalAngle, progressZeroToOne) * Mathf.Deg2Rad;

            // Амплитуда угла возвышения
            float elevationRange = (maxElevationAngle - minElevationAngle);

            // Базовая точка угла возвышения
            float meanElevation = 0.5f * (minElevationAngle + maxElevationAngle) + _randomAngleOffset;

            // Плавная "волна"
            float offsetFactor = Mathf.Sin(progressZeroToOne * Mathf.PI * 2f);
            // Elevation swings once over the whole flight, not once per revolution. With 30..40 it
            // runs 35 → 40 → 35 → 30 → 35.
            float currentElevationAngle = (meanElevation + offsetFactor * (elevationRange * 0.5f)) * Mathf.Deg2Rad;

            // Радиус пульсирует со временем
            float dynamicRadiusVariation = Mathf.Sin(elapsed * radiusOscillationSpeed) * (radiusVariation * _baseRadius);

            // Итоговая дистанция:
            float finalDistanceFromCenter = _baseRadius + dynamicRadiusVariation;

            // Сферические координаты: x = d*cos(e)*sin(h), z = d*cos(e)*cos(h), y = d*sin(e)
            float dXZ = finalDistanceFromCenter * Mathf.Cos(currentElevationAngle);
            // The radius oscillates with elapsed seconds rather than progress. With speed 1 the
            // period is about 6.28 s and the amplitude is radiusVariation × _baseRadius, e.g. 0.2
            // × 3.6 = 0.72.
            float x = Mathf.Sin(currentHorizontalAngleRad) * dXZ;
            float z = Mathf.Cos(currentHorizontalAngleRad) * dXZ;
            float y = finalDistanceFromCenter * Mathf.Sin(currentElevationAngle);

            // Центр + смещение => позиция камеры
            Vector3 cameraPos = _orbitCenter + new Vector3(x, y, z);
            // At elapsed 0 all sine terms are 0 and the horizontal angle is 0, so the first orbit
            // frame equals the start pose computed in StartOrbit.
            transform.position = cameraPos;
            // Uses world up, like the LookRotation of the transition target, so the rotation does
            // not jump at the handover.
            transform.LookAt(_orbitCenter);
        }
    }

    /// <summary>
    /// Получаем коллизионные меши объектов, находим их bounding box
    /// </summary>
    Bounds GetBoundsFromAllMeshColliders()
    {
        // Only active objects are searched. Each collider's bounds are its world-space
        // axis-aligned box.
        MeshCollider[] colliders = FindObjectsByType<MeshCollider>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        bool boundsInitialized = false;
        Bounds combinedBounds = new Bounds();

        foreach (MeshCollider collider in colliders)
        {
            if (collider.gameObject.name.StartsWith(BarKeys.StringTable.pm()))
            {
                Bounds colliderBounds = collider.bounds;
                // The first match seeds the result. Encapsulating into a default Bounds would pull
                // the origin into the box.
                if (!boundsInitialized)
                {
                    combinedBounds = colliderBounds;
                    boundsInitialized = true;
                }
                else
                {
                    combinedBounds.Encapsulate(colliderBounds);
                }
            }
        }

        // With no matching collider a zero-size box is returned, which StartOrbit treats as the
        // fallback case.
        if (!boundsInitialized)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return combinedBounds;
    }

    /// <summary>
    /// Возвращает объединённый Bounds всех подходящих объектов,
    /// читая координаты из имени их первого дочернего объекта.
    /// - Имя делится по ';'.
    /// - Проверка минимального количества сегментов.
    /// - Второй параметр – вертикальная координата (мм).
    /// - Далее пары (x, y), пока не дойдём до последнего параметра.
    /// - Пары, которые не удаётся распознать, пропускаем.
    /// - Координаты в мм, переводим в метры.
    /// </summary>
    Bounds GetBoundsFromParsingNameOfFirstChildObject()
    {
        // Each matching object must have a child whose name carries the data.
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)
                                    .Where(obj => obj.name.StartsWith(BarKeys.StringTable.pm()))
                                    .ToArray();

        float minX = float.MaxValue, maxX = float.MinValue;
        float minY = float.MaxValue, maxY = float.MinValue;
        float minZ = float.MaxValue, maxZ = float.MinValue;
        bool found = false;

        foreach (GameObject obj in allObjects)
        {
            if (obj.transform.childCount == 0) continue;

            string objName = obj.transform.GetChild(0).gameObject.name;
            var segments = objName.Split(';').Select(s => s.Trim()).ToList();
            // Fewer than five segments cannot hold a height plus one pair, so the object is
            // skipped.
            if (segments.Count < 5) continue;

            // Попытаемся распарсить первую координату (zTmp)
            if (!float.TryParse(segments[1], out float zTmpParsed)) continue;

            // Millimetres to metres, e.g. 2500 → 2.5. float.TryParse follows the current culture's
            // number format.
            float parsedZ = zTmpParsed / 1000f;
            // Далее пара (x, y) считается до конца строки (кроме последнего параметра).
            for (int i = 3; i < segments.Count - 1; i += 2)
            {
                // Pairs are read at (i, i+1) for i = 3, 5, …. With 5 segments the pair uses
                // indices 3 and 4; with 6, index 5 is left unread. An unreadable value drops only
                // its own pair.
                if (!float.TryParse(segments[i], out float xParsed) ||
                    !float.TryParse(segments[i + 1], out float yParsed))
                {
                    // Если не получилось – пропускаем пару
                    continue;
                }

                float parsedX = xParsed / 1000f;
                float parsedY = yParsed / 1000f;

                // Обновляем минимумы/максимумы
                if (parsedX < minX) minX = parsedX;
                if (parsedX > maxX) maxX = parsedX;

                // The height counts only once a pair from the same name parses, so a name without
                // a valid pair adds nothing.
                if (parsedZ < minZ) minZ = parsedZ;
                if (parsedZ > maxZ) maxZ = parsedZ;

                if (parsedY < minY) minY = parsedY;
                if (parsedY > maxY) maxY = parsedY;

                found = true;
            }
        }

        if (!found)
        {
            // Нет найденных объектов => Zero bounding box
            return new Bounds(Vector3.zero, Vector3.zero);
        }

        // Вычисляем центр (zTmp идёт по вертикальной оси)
        Vector3 center = new Vector3(
            0.5f * (minX + maxX),
            0.5f * (minZ + maxZ),
            0.5f * (minY + maxY)
        );

        // Размер по X, Y, Z
        Vector3 size = new Vector3(
            maxX - minX,
            maxZ - minZ,
            maxY - minY
        );

        // Pair x maps to world X, the height to world Y and pair y to world Z. A single point
        // gives zero size, so StartOrbit falls back to the origin.
        return new Bounds(center, size);
    }

    /// <summary>
    /// Запускаем сам облёт камеры.
    /// Сначала "переезжаем" с текущей позиции к стартовой точке орбиты,
    /// затем запускаем само вращение.
    /// </summary>
    public void StartOrbit()
    {
        // 1) Получаем bounding box - либо из CombinePlane, либо из children(0).
        if (useMeshColliderBounds)
        {
            // Recomputed on every call, so each flight sees the current matching objects.
            _bounds = GetBoundsFromAllMeshColliders();
        }
        else
        {
            _bounds = GetBoundsFromParsingNameOfFirstChildObject();
        }

        // 2) Если bounding box нулевой => fallback
        if (_bounds.size.magnitude < 0.001f)
        {
            // Below 1 mm of diagonal the orbit centres on the world origin, even when a single
            // parsed point lies elsewhere.
            _orbitCenter = Vector3.zero;
            _baseRadius = fallbackRadius;
        }
        else
        {
            _orbitCenter = _bounds.center;
            // Half the box diagonal; a 4 × 2 × 4 box gives 3, and with the factor 1.2 the radius
            // becomes 3.6.
            float radius = _bounds.extents.magnitude;
            _baseRadius = radius * cameraDistanceFactor;
        }

        // ---- [НОВОЕ] Рандомизация ----
        if (useRandomization)
        {
            // Случайное смещение угла
            _randomAngleOffset = Random.Range(-randomElevationRange, randomElevationRange);
            // Случайная дистанция
            float randMinus1ToPlus1 = Random.Range(-randomRadiusFactorRange, randomRadiusFactorRange);
            _randomRadiusFactor = 1f + randMinus1ToPlus1; // например, может стать 0.8..1.2
            // Applied after cameraDistanceFactor. It also scales the oscillation amplitude, which
            // is a fraction of _baseRadius.
            _baseRadius *= _randomRadiusFactor;
        }
        else
        {
            // Без рандомизации
            _randomAngleOffset = 0f;
            // Also clears values left by an earlier randomized call.
            _randomRadiusFactor = 1f;
        }
        // ------------------------------

        // 4) Рассчитываем стартовую точку орбиты
        //    (например, "вперёд + лёгкий подъём" от центра)
        //    Начнём со среднего угла возвышения = (min+max)/2 + offset
        float meanElevation = 0.5f * (minElevationAngle + maxElevationAngle) + _randomAngleOffset;
        // The start pose must match the orbit formula at progress 0, otherwise the camera jumps
        // when BeginOrbitRotation takes over.
        float meanElevationRad = meanElevation * Mathf.Deg2Rad;

        // Пускай isStart = (0 оборотов, x=0, z=d), y !=0
        // d = _baseRadius * cos(elevation), y = _baseRadius * sin(elevation)
        float dInitXZ = _baseRadius * Mathf.Cos(meanElevationRad);
        float initX = 0f * dInitXZ;
        // Horizontal angle 0 puts the start on the +Z side of the centre.
        float initZ = 1f * dInitXZ;
        float initY = _baseRadius * Mathf.Sin(meanElevationRad);

        Vector3 orbitStartPos = _orbitCenter + new Vector3(initX, initY, initZ);

        // При старте облёта камера будет смотреть на центр
        Quaternion orbitStartRot = Quaternion.LookRotation(_orbitCenter - orbitStartPos, Vector3.up);

        // 5) Переход начнётся из текущей позиции/ротации камеры
        _transitionTargetPos = orbitStartPos;
        _transitionTargetRot = orbitStartRot;

        // Запоминаем исходные
        _transitionStartPos = transform.position;
        // Starting from the current pose lets StartOrbit be called mid-flight without a jump.
        _transitionStartRot = transform.rotation;
        _transitionStartTime = Time.time;

        // 6) Включаем флаг переходa
        _isTransitioning = true;
        _isOrbiting = false; // пока не вращаемся, сначала переходим
    }

    /// <summary>
    /// Запускаем вращение по орбите.
    /// </summary>
    void BeginOrbitRotation()
    {
        // Снова засекаем время для фазы вращения
        _orbitStartTime = Time.time;
        // Timed from the end of the transition, so transitionDuration is not part of the orbit
        // time.
        _totalOrbitTime = revolutionsCount * secondsPerRevolution;

        _isTransitioning = false;
        _isOrbiting = true;
    }
}
