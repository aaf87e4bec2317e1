using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Pyramid : ProceduralMeshBase
    {

        public float width = 1f;
        public float height = 1f;
        public float length = 1f;

        protected override void BuildShape()
        {
            //check values
            width = Mathf.Clamp(width, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            length = Mathf.Clamp(length, 0.00001f, 10000f);

            //build base, facing down
            AddCenteredRectangle(pivotOffset + orientation * new Vector3(0f, -height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, width, length, 1, 1, true, false, true);

            //build sides: base corners go round from back left over forward to right, each side
            //runs from one corner to the next and up to the apex
            float x = width * 0.5f;
            float z = length * 0.5f;
            Vector3[] corners = { new Vector3(-x, 0f, -z), new Vector3(-x, 0f, z), new Vector3(x, 0f, z), new Vector3(x, 0f, -z) };
            Vector3 apex = pivotOffset + orientation * new Vector3(0f, height * 0.5f, 0f);
            for (int i = 0; i < 4; i++)
            {
                Vector3 from = pivotOffset + orientation * (corners[i] + Vector3.down * height * 0.5f);
                Vector3 to = pivotOffset + orientation * (corners[(i + 1) % 4] + Vector3.down * height * 0.5f);
                AddTriangleTextured(from, to, apex, Vector2.zero, Vector2.right, new Vector2(0.5f, 1f));
            }
        }

    }
}
