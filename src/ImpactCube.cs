using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// A projectile that removes itself on its first collision or after lifeTime seconds, whichever
/// comes first.
/// </summary>
public class ImpactCube : MonoBehaviour
{
    public GameObject particleCubePrefab; // Префаб, уже содержащий компонент CubeParticle
    public float lifeTime = 1f;           // Время жизни снаряда
    public bool stopOnCollision = true;   // Останавливать сразу при столкновении?

    // Параметры для кубов-частиц
    public float cubeSize = 0.1f;         // Размер куба
    public float impulseStrength = 5f;    // Базовый импульс «взрыва»
    public float baseLifetime = 5f;       // Базовое время жизни кубов

    // Если хотите, можно открыть доступ к ComputeShader через Inspector:
    public ComputeShader subdivideShader;

    private Rigidbody _rb;

    // Start is called before the first frame update
    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        // Удаляем пулю через lifeTime секунд, даже если столкновения не случилось
        Destroy(gameObject, lifeTime);
    }
    private void OnCollisionEnter(Collision collision)
    {
        // Если нужно, сразу обнуляем скорость
        if (stopOnCollision)
        {
            _rb.linearVelocity = Vector3.zero;
            _rb.angularVelocity = Vector3.zero;
            _rb.isKinematic = true;
        }

        // Only objects whose name starts with "Clip" shatter. Any other hit just destroys the
        // projectile.
        if (collision.collider.gameObject.name.StartsWith("Clip"))
        {
            // Пытаемся получить компонент «ядра» на том объекте, в который мы ударились
            ShatterEffect target = collision.collider.gameObject.GetComponent<ShatterEffect>();

            // Если у целевого объекта нет компонента ShatterEffect — добавляем его
            if (target == null)
            {
                // Settings are copied only onto a newly added ShatterEffect. A component already
                // on the target keeps its own values.
                target = collision.collider.gameObject.AddComponent<ShatterEffect>();
                // Передаём нужные настройки (можно и через Inspector каждого куба быть)
                target.particleCubePrefab = particleCubePrefab;
                target.subdivideShader = subdivideShader;
                target.cubeSize = cubeSize;
                target.impulseStrength = impulseStrength;
                target.baseLifetime = baseLifetime;
            }

            // With no contact point nothing shatters, but slow motion below still restarts.
            if (collision.contacts.Length != 0)
            {
                // Берём координаты точки удара
                Vector3 hitPoint = collision.contacts[0].point;

                // Запускаем «взрыв»
                target.ShatterFromHit(hitPoint);
            }

            // Перезапускаем замедление (проверяем, что есть FpsModeController)
            if (FpsModeController.instance != null)
            {
                FpsModeController.instance.RestartSlowMotion();
            }
        }

        // Уничтожаем пулю после столкновения
        Destroy(gameObject);
    }
}
