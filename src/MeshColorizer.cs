/*
 * Colors blue each active scene object whose name starts with the BarKeys.StringTable.i() prefix
 * and whose first three mesh vertices, averaged in y and offset by the parent's world y, exceed
 * 0.5.
 */
using UnityEngine;

public class MeshColorizer : MonoBehaviour
{

    public void RecolorElevatedMeshesI()
    {
        GameObject[] candidates = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in candidates)
        {
            if (obj.name.StartsWith(BarKeys.StringTable.i()))
            {
                Mesh msh = obj.GetComponent<MeshFilter>().mesh;
                Vector3 parentPosition = obj.transform.parent.position;
                Vector3[] vertices = msh.vertices;

                float avgX = (vertices[0].x + vertices[1].x + vertices[2].x) / 3;
                // Vertex y is local to the mesh and only the parent's world y is added, so a
                // vertex average of 0.2 under a parent at 0.4 gives 0.6, which passes the check.
                float avgY = (vertices[0].y + vertices[1].y + vertices[2].y) / 3 + parentPosition.y;
                if (avgY > 0.5f)
                {
                    obj.GetComponent<Renderer>().material.color = new Color(0f, 0f, 1f, 1f);
                }
            }
        }
    }
}
