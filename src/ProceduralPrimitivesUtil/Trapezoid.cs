using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Trapezoid : ProceduralMeshBase
    {

        public float bottomWidth = 1f;
        public float topWidth = 0.5f;
        public float length = 1f;

        protected override void BuildShape()
        {
            //check values
            bottomWidth = Mathf.Clamp(bottomWidth, 0f, 10000f);
            topWidth = Mathf.Clamp(topWidth, 0f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);

            //build trapezoid: the bottom edge lies back and the top edge ahead along forward, facing up
            AddRoundedSlab(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, bottomWidth, topWidth, length, 0f, 1, 1, true, false, Vector2.zero, Vector2.one, false);
        }

    }
}
