using UnityEngine;

namespace ProceduralPrimitivesUtil
{
    public class Torus : ProceduralMeshBase
    {

        public float radius1 = 0.5f;
        public float radius2 = 0.1f;
        public int segments = 24;
        public int sides = 12;
        public bool sliceOn = false;
        public float sliceFrom = 0f;
        public float sliceTo = 360f;
        public bool smooth = true;

        protected override void BuildShape()
        {
            //check values
            radius1 = Mathf.Clamp(radius1, 0.00001f, 10000f);
            radius2 = Mathf.Clamp(radius2, 0.00001f, 10000f);
            segments = Mathf.Clamp(segments, 3, 100);
            sides = Mathf.Clamp(sides, 3, 100);
            sliceFrom = Mathf.Clamp(sliceFrom, 0f, 360f);
            sliceTo = Mathf.Clamp(sliceTo, sliceFrom, 360f);

            //build torus: radius1 is the ring, radius2 the tube, segments go round the ring and
            //sides round the tube
            AddTorus(pivotOffset + Vector3.zero, orientation * Vector3.forward, orientation * Vector3.right, radius1, radius2, segments, sides, sliceOn, sliceFrom, sliceTo, true, false, Vector2.zero, Vector2.one, false, smooth, 0f, 360f);

            //build slices
            if (sliceOn)
            {
                Vector3 sliceFromDir = orientation * (Vector3.forward * Mathf.Cos(sliceFrom * Mathf.Deg2Rad) + Vector3.right * Mathf.Sin(sliceFrom * Mathf.Deg2Rad));
                Vector3 sliceToDir = orientation * (Vector3.forward * Mathf.Cos(sliceTo * Mathf.Deg2Rad) + Vector3.right * Mathf.Sin(sliceTo * Mathf.Deg2Rad));

                // The caps start at -dir and turn toward -up, as AddTorus's tube circle does, so
                // their rims meet the tube's last ring point for point. The cap at sliceFrom faces
                // back along the ring and the one at sliceTo forward.
                AddDisc(pivotOffset + sliceFromDir * radius1, -sliceFromDir, orientation * Vector3.down, radius2, sides, 1, true, false, false);
                AddDisc(pivotOffset + sliceToDir * radius1, -sliceToDir, orientation * Vector3.down, radius2, sides, 1, true, false, true);
            }
        }

    }
}
