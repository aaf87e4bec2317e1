using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Cylinder : ProceduralMeshBase
    {

        public float radius = 0.5f;
        public float height = 1f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values
            radius = Mathf.Clamp(radius, 0.00001f, 10000f);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            sides = Mathf.Clamp(sides, 3, 100);

            // The wall is centred on the pivot and runs along up, half the height each way.
            BuildTubeSection(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, height, radius, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);

            //build caps: the upper one faces up and the lower one down
            AddDisc(pivotOffset + orientation * new Vector3(0f, height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius, sides, 1, true, false, false);
            AddDisc(pivotOffset + orientation * new Vector3(0f, -height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius, sides, 1, true, false, true);
        }

    }
}
