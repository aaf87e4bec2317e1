using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Ring : ProceduralMeshBase
    {

        public float radius1 = 0.5f;
        public float radius2 = 0.3f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values: radius1 is the outer edge, radius2 the inner one
            radius1 = Mathf.Clamp(radius1, 0.00001f, 10000f);
            radius2 = Mathf.Clamp(radius2, 0f, radius1);
            sides = Mathf.Clamp(sides, 3, 100);

            //build ring, facing up
            AddFullDisc(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, radius1, radius2, sides, 1, true, false, false);
        }

    }
}
