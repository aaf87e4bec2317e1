using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Triangle : ProceduralMeshBase
    {

        public float width = 1f;
        public float length = 1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);

            //build triangle: the base runs along right, the apex lies ahead along forward, facing up
            Vector3 left = pivotOffset + orientation * new Vector3(-width * 0.5f, 0f, -length * 0.5f);
            Vector3 apex = pivotOffset + orientation * new Vector3(0f, 0f, length * 0.5f);
            Vector3 right = pivotOffset + orientation * new Vector3(width * 0.5f, 0f, -length * 0.5f);
            AddTriangleTextured(left, apex, right, Vector2.zero, new Vector2(0.5f, 1f), Vector2.right);
        }

    }
}
