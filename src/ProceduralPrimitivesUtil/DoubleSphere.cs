/*
 * Builds two equal spheres side by side, with their centres placed symmetrically about pivotOffset
 * along the orientation's right axis, distance apart.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class DoubleSphere : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public float distance = 1.5f;
        public int segments = 24;

        protected override void BuildShape()
        {
            //check values: distance is between the two centres, along right
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            distance = Mathf.Clamp(distance, 0f, 10000f);
            // The segments / 2 passed below is integer division, so 25 gives 12.
            segments = Mathf.Clamp(segments, 4, 100);

            // Each centre sits half the distance from the pivot, so 1.5 puts them 0.75 either
            // side, and a distance of 0 puts both spheres on the same centre.
            Vector3 offset = orientation * Vector3.right * distance * 0.5f;

            //build spheres, as Sphere does with no slice or cut
            AddRevolvedSurface(pivotOffset - offset, orientation * Vector3.forward, orientation * Vector3.right, radius, segments, segments / 2, false, 0f, 360f, false, 0f, 0f, true, false, Vector2.zero, Vector2.one, false, true);
            AddRevolvedSurface(pivotOffset + offset, orientation * Vector3.forward, orientation * Vector3.right, radius, segments, segments / 2, false, 0f, 360f, false, 0f, 0f, true, false, Vector2.zero, Vector2.one, false, true);
        }

    }
}
