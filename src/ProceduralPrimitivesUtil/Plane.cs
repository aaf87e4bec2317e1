using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Plane : ProceduralMeshBase
    {

        public float width = 1f;
        public float length = 1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);

            //build plane: width runs along right, length along forward, facing up
            AddCenteredRectangle(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, width, length, 1, 1, true, false, false);
        }

    }
}
