/*
 * Builds one flat disc at pivotOffset, spanned by the orientation's forward and right axes, after
 * clamping radius to a positive size and sides to 3..100.
 */
using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Circle : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            sides = Mathf.Clamp(sides, 3, 100);

            //build disc, facing up as Cylinder's upper cap
            AddDisc(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, radius, sides, 1, true, false, false);
        }

    }
}
