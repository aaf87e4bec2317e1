using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Capsule : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public float height = 2f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values: height is the whole capsule, ends included
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            height = Mathf.Clamp(height, radius * 2f, 10000f);
            // An even count puts a row of the ends on their equator.
            sides = Mathf.Clamp(sides / 2 * 2, 4, 100);

            Vector3 up = orientation * Vector3.up;
            Vector3 forward = orientation * Vector3.forward;
            Vector3 right = orientation * Vector3.right;
            float half = height * 0.5f - radius;

            //build wall
            BuildTubeSection(pivotOffset + Vector3.zero, forward, right, half * 2f, radius, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);

            //build ends: the lower half of a sphere from its bottom pole to the equator, and the
            //upper half from the equator to the top pole
            AddRevolvedSurface(pivotOffset - up * half, forward, right, radius, sides, sides / 2, false, 0f, 360f, true, 0f, Mathf.PI * 0.5f, true, false, Vector2.zero, Vector2.one, false, true);
            AddRevolvedSurface(pivotOffset + up * half, forward, right, radius, sides, sides / 2, false, 0f, 360f, true, Mathf.PI * 0.5f, Mathf.PI, true, false, Vector2.zero, Vector2.one, false, true);
        }

    }
}
