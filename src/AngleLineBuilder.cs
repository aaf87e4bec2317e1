/*
 * Builds bars and lines between every pair of marker objects that lie between 1 and 2 units apart
 * when the scene starts. Start finds a container and a list of nodes by comparing fixed-length
 * name prefixes with BarKeys.StringTable entries, then walks every ordered pair of nodes. For each
 * pair in range it computes projected angles with AngleAtVertex and logs them, then creates a
 * cylinder and a LineRenderer, both parented under the container. The startPoint and endPoint
 * fields only carry the current pair's positions inside the loop.
 */
using System.Collections.Generic;
using UnityEngine;

public class AngleLineBuilder : MonoBehaviour
{

    private GameObject container;
    public Material MarkerMaterial;
    Vector3 startPoint;
    Vector3 endPoint;
    void Start()
    {
        // The last match in instance-ID order becomes the container. If nothing matches, container
        // stays null and the first bar throws at SetParent.
        foreach (GameObject sork in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // The length guard keeps Substring(0, 10) from throwing on names shorter than ten
            // characters.
            if (sork.name.Length > 9)
            {
                if (sork.name.Substring(0, 10) == BarKeys.StringTable.bpe())
                {
                    container = sork;
                }
            }
        }
        List<GameObject> nodes = new List<GameObject>();
        foreach (GameObject orr in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Nodes are matched on a six-character prefix, with the same guard against short
            // names.
            if (orr.name.Length > 5)
            {
                if (orr.name.Substring(0, 6) == BarKeys.StringTable.bpf())
                {
                    nodes.Add(orr);
                }
            }
        }
        // Both loops run over the full list, so each pair is visited twice with start and end
        // swapped, which gives two cylinders and two lines per pair. A node paired with itself has
        // distance 0 and fails the range test.
        foreach (GameObject wir in nodes)
        {
            foreach (GameObject wirr in nodes)
            {
                startPoint = wir.transform.position;
                endPoint = wirr.transform.position;
                double eet = 0;
                double ert = 0;

                float distance = Vector3.Distance(startPoint, endPoint);

                if (distance > 1 && distance < 2)
                {
                    Vector3 midpoint = Vector3.Lerp(startPoint, endPoint, 0.5f);
                    if (startPoint.y > endPoint.y)
                    {
                        // The points are projected onto the YZ plane, with the right angle at
                        // (endPoint.y, startPoint.z), so the angle at the end point is the one
                        // between the segment and the z direction. Example: start (0,2,0) and end
                        // (0,1,1) give sides √2, 1 and 1, op ≈ -0.707, and 45 degrees.
                        Vector3 vorw = new Vector3(0, startPoint.y, startPoint.z);
                        Vector3 vorr = new Vector3(0, endPoint.y, endPoint.z);
                        Vector3 vore = new Vector3(0, endPoint.y, startPoint.z);
                        eet = AngleAtVertex(vorw, vorr, vore);
                    }
                    // The y tests are exclusive. When the end is not lower, the complement is
                    // taken, so eet is measured from the y direction instead.
                    if (startPoint.y <= endPoint.y)
                    {
                        Vector3 vorew = new Vector3(0, startPoint.y, startPoint.z);
                        Vector3 vorer = new Vector3(0, endPoint.y, endPoint.z);
                        Vector3 vored = new Vector3(0, endPoint.y, startPoint.z);
                        eet = 90 - AngleAtVertex(vorew, vorer, vored);
                    }
                    // ert repeats the same construction in the XZ plane, with x in place of y.
                    if (startPoint.x > endPoint.x)
                    {
                        Vector3 eeffrge = new Vector3(startPoint.x, 0, startPoint.z);
                        Vector3 erffg = new Vector3(endPoint.x, 0, endPoint.z);
                        Vector3 erged = new Vector3(endPoint.x, 0, startPoint.z);
                        ert = AngleAtVertex(eeffrge, erffg, erged);
                    }

                    if (startPoint.x <= endPoint.x)
                    {
                        Vector3 ergse = new Vector3(startPoint.x, 0, startPoint.z);
                        Vector3 ergg = new Vector3(endPoint.x, 0, endPoint.z);
                        Vector3 erga = new Vector3(endPoint.x, 0, startPoint.z);
                        ert = 90 - AngleAtVertex(ergse, ergg, erga);

                    }
                    if (startPoint.z > endPoint.z)
                    {
                        Vector3 ergr = new Vector3(startPoint.x, 0, startPoint.z);
                        Vector3 ergw = new Vector3(endPoint.x, 0, endPoint.z);
                        Vector3 erger = new Vector3(endPoint.x, 0, startPoint.z);
                        double f = AngleAtVertex(ergr, ergw, erger);
                    }
                    if (startPoint.z <= endPoint.z)
                    {
                        Vector3 er = new Vector3(startPoint.x, 0, startPoint.z);
                        Vector3 ea = new Vector3(endPoint.x, 0, endPoint.z);
                        Vector3 ec = new Vector3(endPoint.x, 0, startPoint.z);
                        double eee = AngleAtVertex(er, ea, ec);
                    }




                    Debug.Log(eet);
                    Debug.Log(midpoint);

                    GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                    go.transform.SetParent(container.transform);
                    // Position is set in world space after parenting, so the bar stays on the
                    // midpoint. Scale is local, so it is relative to the
                    // container.
                    go.transform.position = midpoint;
                    // The built-in cylinder is two units tall along its local up axis, so a y
                    // scale of distance / 2 makes it span the pair. The x and z scales only set
                    // its thickness.
                    go.transform.localScale = new Vector3(0.05f, distance / 2, 0.05f);

                    // FromToRotation turns the cylinder's local up axis onto the start-to-end
                    // direction, so the bar lies along the segment.
                    go.transform.rotation = Quaternion.FromToRotation(Vector3.up, endPoint - startPoint);
                    go.GetComponent<MeshRenderer>().material = MarkerMaterial;
                    GameObject line = new GameObject() { name = BarKeys.StringTable.bpg(), transform = { position = startPoint } };
                    line.AddComponent<LineRenderer>();
                    LineRenderer lr = line.GetComponent<LineRenderer>();
                    lr.startWidth = 0.009f;
                    lr.endWidth = 0.009f;
                    lr.material = new Material(Shader.Find(BarKeys.StringTable.y()));
                    lr.material.color = new Color(0.08f, 0.26f, 0.32f, 1f);
                    lr.SetPosition(0, startPoint);
                    lr.SetPosition(1, endPoint);
                    lr.transform.SetParent(container.transform);

                }

            }

        }

    }
    /// <summary>
    /// Returns the interior angle at vertex b of triangle a-b-c, in degrees, by the law of cosines.
    /// op equals -cos(B), so Acos gives 180 - B and the subtraction brings back B. Example: a
    /// (0,0,0), b (1,0,0), c (1,1,0) give ab = 1, bc = 1, ac = √2, op = 0, and the result is 90. If
    /// b coincides with a or c, the division is 0/0 and the result is NaN.
    /// </summary>
    public static double AngleAtVertex(Vector3 a, Vector3 b, Vector3 c)
    {
        double ab = Vector3.Distance(a, b);
        double bc = Vector3.Distance(b, c);
        double ac = Vector3.Distance(a, c);

        double op = (System.Math.Pow(ac, 2) - System.Math.Pow(ab, 2) - System.Math.Pow(bc, 2)) / (2 * ab * bc);

        return 180 - (System.Math.Acos(op) * 180 / System.Math.PI);
    }
}
