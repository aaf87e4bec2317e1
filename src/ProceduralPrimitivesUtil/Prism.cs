using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Prism : ProceduralMeshBase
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

            // The triangle of Triangle, standing height tall: its corners go round from back left
            // over the apex ahead to back right.
            Vector3[] corners = { new Vector3(-width * 0.5f, 0f, -length * 0.5f), new Vector3(0f, 0f, length * 0.5f), new Vector3(width * 0.5f, 0f, -length * 0.5f) };
            Vector3[] bottom = new Vector3[3];
            Vector3[] top = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                bottom[i] = pivotOffset + orientation * (corners[i] + Vector3.down * height * 0.5f);
                top[i] = pivotOffset + orientation * (corners[i] + Vector3.up * height * 0.5f);
            }

            //build ends: the top faces up, the bottom down
            AddTriangleTextured(top[0], top[1], top[2], Vector2.zero, new Vector2(0.5f, 1f), Vector2.right);
            AddTriangleTextured(bottom[0], bottom[2], bottom[1], Vector2.zero, Vector2.right, new Vector2(0.5f, 1f));

            //build sides
            for (int i = 0; i < 3; i++)
                AddQuadUv(bottom[i], bottom[(i + 1) % 3], top[(i + 1) % 3], top[i], Vector2.zero, Vector2.right, Vector2.one, Vector2.up);
        }

    }
}
