using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Tube : ProceduralMeshBase
    {

        public float radius1 = 0.5f;
        public float radius2 = 0.3f;
        public float height = 1f;
        public int sides = 24;

        protected override void BuildShape()
        {
            //check values: radius1 is the outer wall, radius2 the inner one
            radius1 = Mathf.Clamp(radius1, 0.00001f, 10000f);
            radius2 = Mathf.Clamp(radius2, 0.00001f, radius1);
            height = Mathf.Clamp(height, 0.00001f, 10000f);
            sides = Mathf.Clamp(sides, 3, 100);

            //build walls: the outer one faces out, the inner one in
            BuildTubeSection(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, height, radius1, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, false, true);
            BuildTubeSection(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, height, radius2, sides, 1, false, 0f, 360f, true, false, Vector2.zero, Vector2.one, true, true);

            //build rims: the upper one faces up and the lower one down
            AddFullDisc(pivotOffset + orientation * new Vector3(0f, height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius1, radius2, sides, 1, true, false, false);
            AddFullDisc(pivotOffset + orientation * new Vector3(0f, -height * 0.5f, 0f), orientation * Vector3.forward, orientation * Vector3.right, radius1, radius2, sides, 1, true, false, true);
        }

    }
}
