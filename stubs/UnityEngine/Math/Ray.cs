// Stand-in for the Unity engine: Ray (origin and unit direction) and Plane (unit normal and distance).
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_origin, m_direction;

        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin => m_origin;
        public Vector3 direction => m_direction;

        public Vector3 GetPoint(float distance) => m_origin + m_direction * distance;
    }

    // The plane holds the points p with Dot(normal, p) + distance == 0.
    public struct Plane
    {
        Vector3 m_normal;
        float m_distance;

        public Plane(Vector3 inNormal, float d) { m_normal = inNormal.normalized; m_distance = d; }
        public Plane(Vector3 inNormal, Vector3 inPoint) { m_normal = inNormal.normalized; m_distance = -Vector3.Dot(m_normal, inPoint); }

        // enter is the distance along the ray; it is negative (and false is returned) when the
        // plane lies behind the origin, and 0 when the ray runs parallel to the plane.
        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, m_normal);
            float toPlane = -Vector3.Dot(ray.origin, m_normal) - m_distance;
            if (Mathf.Approximately(along, 0f)) { enter = 0f; return false; }
            enter = toPlane / along;
            return enter > 0f;
        }
    }
}
