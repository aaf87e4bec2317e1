/*
 * Builds a merged mesh of reinforcing bars inside the object named by a UI text field.
 * GreateFonRebar reads the cover heights, bar diameters and spacings from UI fields, divides each
 * by 1000, and passes them to BuildRebarCage along with the BoundBox centre and scale. When Arm1
 * is on, BuildRebarCage lays four bar layers, two near the top and two near the bottom. It finds
 * each bar by raycasting across the box against colliders on the Plane-key layer and pairing the
 * sorted hit coordinates. The temporary bar primitives are then coloured, combined into one object
 * named from per-diameter totals, and destroyed. Every cast writes into the shared hit field.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using TMPro;
using ProceduralPrimitivesUtil;
using Unity.Mathematics;
using UnityEngine.Rendering;
public class RebarGenerator2 : MonoBehaviour
{

public GameObject camera;
public GameObject BoundBox;

/// <summary>
/// Shared by every raycast in BuildRebarCage; each successful cast overwrites it, and the next ray
/// origin is read from it at once.
/// </summary>
RaycastHit hit;
public Material RebarMat;
public Material CombineMat;
/// <summary>
/// Only ArmOptim and Arm1 are read: ArmOptim picks cube or cylinder bars, and Arm1 decides whether
/// any bars are built at all.
/// </summary>
public Toggle ArmOptim, Arm1, Arm2, Arm3, Arm4;
/// <summary>
/// Text fields that must parse as floats; float.Parse throws a FormatException on empty or
/// non-numeric text, which stops GreateFonRebar before anything is built.
/// </summary>
public TMP_InputField Hverh, Hniz, Hbok;
/// <summary>
/// Each dropdown's selected option text is parsed as a number and divided by 1000, giving either a
/// bar diameter or a spacing between bars.
/// </summary>
public TMP_Dropdown ArmVerhDX, ArmVerhShagX, ArmVerhDY, ArmVerhShagY, ArmNizDX, ArmNizShagX, ArmNizDY, ArmNizShagY;
/// <summary>
/// Hides the inherited Object.name; its TextMeshProUGUI text gives the name of the scene object
/// that becomes the parent of the combined mesh.
/// </summary>
public new GameObject name;

/// <summary>
/// Collects every UI value, works out how many bars fit in each direction, and hands everything to
/// BuildRebarCage in one call.
/// </summary>
public void GreateFonRebar()
    {

        // GameObject.Find returns null when no active object has this name, and BuildRebarCage
        // needs a non-null parent for its final SetParent call.
        GameObject PlaneObject = GameObject.Find(name.GetComponent<TextMeshProUGUI>().text);



        // BuildRebarCage treats the BoundBox position as the centre and its scale as the full size
        // along x, y and z.
        var objectTransform = BoundBox.transform.position;
        var scale = BoundBox.transform.localScale;
        var height = Hverh.text;
        // An input of 30 becomes 0.03, which is the unit the ray offsets and scales below work in.
        var newHeight = float.Parse(height) / 1000;
        var height2 = Hniz.text;
        var newHeight2 = float.Parse(height2) / 1000;
        var height3 = Hbok.text;
        var newHeight3 = float.Parse(height3) / 1000;


        var Diameter = ArmVerhDX.options[ArmVerhDX.value].text;
        float NewDiameter = float.Parse(Diameter) / 1000;

        var Step = ArmVerhShagX.options[ArmVerhShagX.value].text;
        float NewStep = float.Parse(Step) / 1000;
        // Bar count for the top layer that runs along z: a box 3 wide in x with a 200 step gives
        // round(3 / 0.2) = 15 bars.
        int aq = ((int)Math.Round(scale.x / NewStep));

        var Diameter2 = ArmVerhDY.options[ArmVerhDY.value].text;
        float NewDiameter2 = float.Parse(Diameter2) / 1000;
        var Step2 = ArmVerhShagY.options[ArmVerhShagY.value].text;
        float NewStep2 = float.Parse(Step2) / 1000;
        // The crossing bars are counted along z, so this uses scale.z rather than scale.x.
        int ar = ((int)Math.Round(scale.z / NewStep2));


        var Diameter1n = ArmNizDX.options[ArmNizDX.value].text;
        float NewDiameter1n = float.Parse(Diameter1n) / 1000;

        var Step1n = ArmNizShagX.options[ArmNizShagX.value].text;
        float NewStep1n = float.Parse(Step1n) / 1000;
        int at = ((int)Math.Round(scale.x / NewStep1n));


        var Diameter2n = ArmNizDY.options[ArmNizDY.value].text;
        float NewDiameter2n = float.Parse(Diameter2n) / 1000;
        var Step2n = ArmNizShagY.options[ArmNizShagY.value].text;
        float NewStep2n = float.Parse(Step2n) / 1000;
        int au = ((int)Math.Round(scale.z / NewStep2n));
        // Argument order must match BuildRebarCage's parameter list exactly: centre, size, the
        // three covers, then diameter, step and count for each of the four layers.
        BuildRebarCage(objectTransform.x, objectTransform.y, objectTransform.z, scale.x, scale.y, scale.z, newHeight, newHeight2, newHeight3, NewDiameter, NewStep, aq, NewDiameter2, NewStep2, ar, NewDiameter1n, NewStep1n, at, NewDiameter2n, NewStep2n, au, ArmOptim, Arm1, Arm2, Arm3, Arm4, CombineMat, PlaneObject);

    }

    /// <summary>
    /// x, y, z is the box centre and length, h, width are its full sizes. BVY and HVY are offsets
    /// from the top and bottom faces, and B1VY is trimmed from both ends of every bar. Each layer's
    /// bars are made as primitives, collected, merged into one mesh under parent, and then
    /// destroyed.
    /// </summary>
    public void BuildRebarCage(float x, float y, float z, float length, float h, float width, float BVY, float HVY, float B1VY, float DVX, float SVX, int nSVX, float DVY, float SVY, int nSVY, float DNX, float SNX, int nSNX, float DNY, float SNY, int nSNY, Toggle ArmOptim, Toggle Arm1, Toggle Arm2, Toggle Arm3, Toggle Arm4, Material PlaneRebarcombineMaterial, GameObject parent)
    {
        // Holds every temporary bar primitive until they are merged and destroyed at the end.
        List<GameObject> PlaneRebarobjList = new List<GameObject>();
        
        // With Arm1 off the list stays empty, yet an empty combined object with the bare RebarName
        // is still created and parented.
        if (Arm1.isOn)
        {
            // First top layer, with bars running along z. Ray origins start 0.05 inside the left x
            // face and 0.05 beyond each z face, so the casts begin outside the box. The bar axis
            // sits BVY plus half a diameter below the top.
            Vector3 PointVerh = new Vector3((x - length / 2) + 0.05f, (y + h / 2) - BVY - DVX / 2, (z - width / 2) - 0.05f);
            Vector3 BackVerh = new Vector3((x - length / 2) + 0.05f, (y + h / 2) - BVY - DVX / 2, (z + width / 2) + 0.05f);

            // Each pass handles one bar line, then shifts both origins by SVX along x.
            for (int i = 0; i < nSVX; i++)
            {
                List<float> Pointlist = new List<float>();

                Ray LeftRay = new Ray(PointVerh, Vector3.forward);
                // Casts only hit colliders on the layer named by the Plane key; any other geometry
                // is ignored.
                int layerMask = LayerMask.GetMask(BarKeys.StringTable.Plane());


                // Walks forward through every surface on the line. After each hit the origin moves
                // 0.05 past it, so the same surface is not hit again. A surface lying within 0.05
                // beyond a hit is stepped over, and 10000 hits is the limit.
                if (Physics.Raycast(LeftRay, out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.z);
                    Vector3 PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z + 0.05f);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.forward);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.z);
                            PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z + 0.05f);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // A second walk from the far side collects hits in the opposite direction; both
                // sets go into the same list before sorting.
                if (Physics.Raycast(new Ray(BackVerh, Vector3.back), out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.z);
                    Vector3 PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z - 0.05f);

                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.back);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.z);
                            PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z - 0.05f);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // Sorted hit coordinates are read as consecutive pairs, each pair giving the two
                // ends of one bar. Hits at 0.1, 2.1, 3.0 and 5.0 make two bars.
                var sortedList = Pointlist.OrderBy(point => point);
                var newList = sortedList.ToList();
                int count = 0;
                if (newList.Count > 1)
                {
                    // Integer division happens before the cast, so an odd count is rounded down: 5
                    // hits give 2 bars and the last hit is left unused.
                    int CountList = ((int)Math.Round((double)(sortedList.Count() / 2)));
                    for (int j = 0; j < CountList; j++)
                    {

                        // Bar centre along z is the midpoint of the pair: (0.1 + 2.1) / 2 = 1.1.
                        var PointCenter = (newList[count] + newList[count + 1]) / 2;

                        // End cover comes off both ends: with B1VY 0.03, the pair 0.1 and 2.1
                        // gives 2.0 - 0.06 = 1.94.
                        var CylinderHeight = Math.Abs(newList[count] - newList[count + 1]) - B1VY * 2;



                        PrimitiveType primitiveType = PrimitiveType.Cylinder;
                        int k = 0;
                        // Unity's built-in cube is 1 unit tall and its cylinder is 2 units tall,
                        // so k makes the y scale equal the bar length in both cases.
                        if (ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cube;
                            k = 1;
                        }

                        if (!ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cylinder;
                            k = 2;
                        }
                        GameObject test = GameObject.CreatePrimitive(primitiveType);
                        // Every bar made here carries the Concrete key as its name; the colouring
                        // step below relies on that name.
                        test.name = BarKeys.StringTable.Concrete();
                        test.transform.position = new Vector3(PointVerh.x, PointVerh.y, PointCenter);
                        test.transform.localScale = new Vector3(DVX, CylinderHeight / k, DVX);
                        // Turns the primitive's long y axis to lie along z, matching the direction
                        // the rays were cast.
                        test.transform.rotation = Quaternion.Euler(0, 90, 90);
                        test.GetComponent<Renderer>().material = RebarMat;
                        PlaneRebarobjList.Add(test);

                        count = count + 2;
                    }
                }

                // Both origins move together, so the forward and backward rays stay on the same
                // bar line.
                PointVerh = new Vector3(PointVerh.x + SVX, PointVerh.y, PointVerh.z);
                BackVerh = new Vector3(BackVerh.x + SVX, BackVerh.y, BackVerh.z);

            }

            // The crossing top layer lies one first-layer diameter lower, so the two layers touch
            // rather than intersect. Its origins start 0.05 m outside each x face and 0.05 m
            // inside the z edge.
            Vector3 LeftPointVerh = new Vector3((x - length / 2) - 0.05f, (y + h / 2) - BVY - DVY / 2 - DVX, (z - width / 2) + 0.05f);
            Vector3 RightLeftVerh = new Vector3((x + length / 2) + 0.05f, (y + h / 2) - BVY - DVY / 2 - DVX, (z - width / 2) + 0.05f);


            // Crossing top layer: rays run along x from beyond both x faces, and each pass shifts
            // both origins by SVY along z.
            for (int i = 0; i < nSVY; i++)
            {
                List<float> Pointlist = new List<float>();

                Ray LeftRay = new Ray(LeftPointVerh, Vector3.right);
                int layerMask = LayerMask.GetMask(BarKeys.StringTable.Plane());
                if (Physics.Raycast(LeftRay, out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.x);
                    Vector3 PointRay = new Vector3(hit.point.x + 0.05f, hit.point.y, hit.point.z);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.right);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.x);
                            PointRay = new Vector3(hit.point.x + 0.05f, hit.point.y, hit.point.z);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (Physics.Raycast(new Ray(RightLeftVerh, Vector3.left), out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.x);
                    Vector3 PointRay = new Vector3(hit.point.x - 0.05f, hit.point.y, hit.point.z);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.left);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.x);
                            PointRay = new Vector3(hit.point.x - 0.05f, hit.point.y, hit.point.z);
                        }
                        else
                        {
                            break;
                        }
                    }
                }





                var sortedList = Pointlist.OrderBy(point => point);
                var newList = sortedList.ToList();
                int count = 0;
                if (newList.Count > 1)
                {
                    int CountList = ((int)Math.Round((double)(sortedList.Count() / 2)));
                    for (int j = 0; j < CountList; j++)

                    {

                        var PointCenter = (newList[count] + newList[count + 1]) / 2;

                        // The end trim reuses B1VY here as well, so all four layers lose the same
                        // amount at each end.
                        var CylinderHeight = Math.Abs(newList[count] - newList[count + 1]) - B1VY * 2;

                        PrimitiveType primitiveType = PrimitiveType.Cylinder;
                        int k = 0;
                        if (ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cube;
                            k = 1;
                        }

                        if (!ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cylinder;
                            k = 2;
                        }
                        GameObject test = GameObject.CreatePrimitive(primitiveType);
                        test.name = BarKeys.StringTable.Concrete();
                        // The bar is centred on its pair midpoint along x and keeps the line's y
                        // and z.
                        test.transform.position = new Vector3(PointCenter, LeftPointVerh.y, LeftPointVerh.z);
                        test.transform.localScale = new Vector3(DVY, CylinderHeight / k, DVY);
                        // A 90 degree turn about z lays the primitive's y axis along x.
                        test.transform.rotation = Quaternion.Euler(0, 0, 90);
                        test.GetComponent<Renderer>().material = RebarMat;
                        PlaneRebarobjList.Add(test);

                        count = count + 2;
                    }
                }

                LeftPointVerh = new Vector3(LeftPointVerh.x, LeftPointVerh.y, LeftPointVerh.z + SVY);
                RightLeftVerh = new Vector3(RightLeftVerh.x, RightLeftVerh.y, RightLeftVerh.z + SVY);

            }

            // First bottom layer, mirroring the first top layer: its axis sits HVY plus half of
            // DNX above the bottom face, and its bars run along z spaced by SNX.
            Vector3 PointLeftVerh = new Vector3((x - length / 2) + 0.05f, (y - h / 2) + HVY + DNX / 2, (z - width / 2) - 0.05f);
            Vector3 BackLeftVerh = new Vector3((x - length / 2) + 0.05f, (y - h / 2) + HVY + DNX / 2, (z + width / 2) + 0.05f);
            for (int i = 0; i < nSNX; i++)
            {
                List<float> Pointlist = new List<float>();

                Ray LeftRay = new Ray(PointLeftVerh, Vector3.forward);
                int layerMask = LayerMask.GetMask(BarKeys.StringTable.Plane());
                if (Physics.Raycast(LeftRay, out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.z);

                    Vector3 PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z + 0.05f);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.forward);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.z);

                            PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z + 0.05f);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (Physics.Raycast(new Ray(BackLeftVerh, Vector3.back), out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.z);

                    Vector3 PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z - 0.05f);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.back);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.z);

                            PointRay = new Vector3(hit.point.x, hit.point.y, hit.point.z - 0.05f);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                var sortedList = Pointlist.OrderBy(point => point);
                var newList = sortedList.ToList();
                int count = 0;
                if (newList.Count > 1)
                {
                    int CountList = ((int)Math.Round((double)(sortedList.Count() / 2)));
                    for (int j = 0; j < CountList; j++)

                    {

                        var PointCenter = (newList[count] + newList[count + 1]) / 2;

                        var CylinderHeight = Math.Abs(newList[count] - newList[count + 1]) - B1VY * 2;

                        PrimitiveType primitiveType = PrimitiveType.Cylinder;
                        int k = 0;
                        if (ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cube;
                            k = 1;
                        }

                        if (!ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cylinder;
                            k = 2;
                        }
                        GameObject test = GameObject.CreatePrimitive(primitiveType);
                        test.name = BarKeys.StringTable.Concrete();
                        test.transform.position = new Vector3(PointLeftVerh.x, PointLeftVerh.y, PointCenter);
                        test.transform.localScale = new Vector3(DNX, CylinderHeight / k, DNX);
                        test.transform.rotation = Quaternion.Euler(0, 90, 90);
                        test.GetComponent<Renderer>().material = RebarMat;
                        PlaneRebarobjList.Add(test);

                        count = count + 2;
                    }
                }

                PointLeftVerh = new Vector3(PointLeftVerh.x + SNX, PointLeftVerh.y, PointLeftVerh.z);
                BackLeftVerh = new Vector3(BackLeftVerh.x + SNX, BackLeftVerh.y, BackLeftVerh.z);

            }



            // Second bottom layer, raised by one full DNX so it rests on the first bottom layer;
            // its bars run along x spaced by SNY along z.
            Vector3 LeftVerh = new Vector3((x - length / 2) - 0.05f, (y - h / 2) + HVY + DNY / 2 + DNX, (z - width / 2) + 0.05f);
            Vector3 RightLeftTopVerh = new Vector3((x + length / 2) + 0.05f, (y - h / 2) + HVY + DNY / 2 + DNX, (z - width / 2) + 0.05f);


            for (int i = 0; i < nSNY; i++)
            {
                List<float> Pointlist = new List<float>();

                Ray LeftRay = new Ray(LeftVerh, Vector3.right);
                int layerMask = LayerMask.GetMask(BarKeys.StringTable.Plane());
                if (Physics.Raycast(LeftRay, out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.x);

                    Vector3 PointRay = new Vector3(hit.point.x + 0.05f, hit.point.y, hit.point.z);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.right);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.x);

                            PointRay = new Vector3(hit.point.x + 0.05f, hit.point.y, hit.point.z);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                if (Physics.Raycast(new Ray(RightLeftTopVerh, Vector3.left), out hit, 1000f, layerMask))
                {
                    Pointlist.Add(hit.point.x);

                    Vector3 PointRay = new Vector3(hit.point.x - 0.05f, hit.point.y, hit.point.z);
                    for (int j = 0; j < 10000; j++)
                    {
                        Ray Ray = new Ray(PointRay, Vector3.left);
                        if (Physics.Raycast(Ray, out hit, 1000f, layerMask))
                        {
                            Pointlist.Add(hit.point.x);

                            PointRay = new Vector3(hit.point.x - 0.05f, hit.point.y, hit.point.z);
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                var sortedList = Pointlist.OrderBy(point => point);
                var newList = sortedList.ToList();
                int count = 0;
                if (newList.Count > 1)
                {
                    int CountList = ((int)Math.Round((double)(sortedList.Count() / 2)));
                    for (int j = 0; j < CountList; j++)

                    {

                        var PointCenter = (newList[count] + newList[count + 1]) / 2;

                        var CylinderHeight = Math.Abs(newList[count] - newList[count + 1]) - B1VY * 2;



                        PrimitiveType primitiveType = PrimitiveType.Cylinder;
                        int k = 0;
                        if (ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cube;
                            k = 1;
                        }

                        if (!ArmOptim.isOn)
                        {
                            primitiveType = PrimitiveType.Cylinder;
                            k = 2;
                        }


                        GameObject test = GameObject.CreatePrimitive(primitiveType);
                        test.name = BarKeys.StringTable.Concrete();
                        test.transform.position = new Vector3(PointCenter, LeftVerh.y, LeftVerh.z);
                        test.transform.localScale = new Vector3(DNY, CylinderHeight / k, DNY);
                        test.transform.rotation = Quaternion.Euler(0, 0, 90);
                        test.GetComponent<Renderer>().material = RebarMat;
                        PlaneRebarobjList.Add(test);

                        count = count + 2;
                    }
                }

                LeftVerh = new Vector3(LeftVerh.x, LeftVerh.y, LeftVerh.z + SNY);
                RightLeftTopVerh = new Vector3(RightLeftTopVerh.x, RightLeftTopVerh.y, RightLeftTopVerh.z + SNY);

            }



        }

        // One CombineInstance per temporary bar, filled in the same order as the list.
        var PlaneRebarcombine = new CombineInstance[PlaneRebarobjList.Count];
        List<Color> colors = new List<Color>();
        colors.Add(new Color(0.3f, 0.3f, 0.9f));//0
        colors.Add(new Color(1, 0f, 0f));
        for (int i = 0; i < PlaneRebarobjList.Count; i++)
        {
            // Reading MeshFilter.mesh gives this object its own mesh instance, so the colours
            // written below do not change the shared primitive mesh.
            MeshFilter cfilter = PlaneRebarobjList[i].GetComponent<MeshFilter>();
            Matrix4x4 matrix3 = PlaneRebarobjList[i].transform.localToWorldMatrix;

            // One colour per vertex, so the combined mesh keeps per-bar colouring in its vertex
            // colour channel.
            Color[] vertexColor = new Color[cfilter.mesh.vertices.Length];
            for (int j = 0; j < cfilter.mesh.vertices.Length; j++)
            {
                if (PlaneRebarobjList[i].name == BarKeys.StringTable.RebarJSONMesh()) {
                    vertexColor[j] = new Color(UnityEngine.Random.Range(0.3f, 0.4f), UnityEngine.Random.Range(0.3f, 0.4f), UnityEngine.Random.Range(0.3f, 0.4f));
                }
                // Bars built in this method all carry the Concrete name, so each of their vertices
                // gets colors[1], which is red.
                if (PlaneRebarobjList[i].name == BarKeys.StringTable.Concrete())
                {
                    vertexColor[j] = colors[1];
                }
                

            }

            PlaneRebarcombine[i].mesh = cfilter.mesh;
            // The world matrix bakes each bar's position, rotation and scale into the combined
            // vertices; the combined object itself stays at the origin.
            PlaneRebarcombine[i].transform = cfilter.transform.localToWorldMatrix;
            
            PlaneRebarcombine[i].mesh.colors = vertexColor;

        }




        List<List<float>> RebarFace = new List<List<float>>();

        List<float> planesVol = new List<float>();

        // Builds a diameter and length record for each bar, used to name the combined object.
        for (int i = 0; i < PlaneRebarobjList.Count; i++)
        {
            // Any exception while reading a bar's mesh or transform is swallowed, and that bar is
            // simply left out of the totals.
            try
            {
                int cgg = 1;
                // The length checks keep Substring from throwing on short mesh names; a mesh whose
                // name starts with the MeshDigitalReinforcement key doubles its length value.
                if (PlaneRebarobjList[i].GetComponent<MeshFilter>().sharedMesh.name.Length > 7 && PlaneRebarobjList[i].GetComponent<MeshFilter>().sharedMesh.name.Substring(0, 8) == BarKeys.StringTable.MeshDigitalReinforcement())
                {
                    cgg = 2;
                }

                // Checked second, so a name matching the WRECTANGLEL key leaves the factor at 1
                // even if the first check also matched.
                if (PlaneRebarobjList[i].GetComponent<MeshFilter>().sharedMesh.name.Length > 3 && PlaneRebarobjList[i].GetComponent<MeshFilter>().sharedMesh.name.Substring(0, 4) == BarKeys.StringTable.WRECTANGLEL())
                {
                    cgg = 1;
                }

                float xHet = PlaneRebarobjList[i].transform.localScale.x;
                float yHet = PlaneRebarobjList[i].transform.localScale.y;
                float zHet = PlaneRebarobjList[i].transform.localScale.z;

                // Record layout: index 0 is the x scale, treated as the diameter, and index 1 is
                // the y scale times cgg, treated as the length.
                List<float> SechenieFase = new List<float>();
                SechenieFase.Add(xHet);
                SechenieFase.Add(yHet * cgg);
                RebarFace.Add(SechenieFase);
                planesVol.Add(xHet);
            }
            catch
            {


            }
        }
        // Distinct diameters decide how many segments the name gets; two diameters give two
        // segments.
        var newitem = planesVol.Distinct();
        var distincList = newitem.ToList();


        List<float> Colums = new List<float>();
        string Namingrebar = BarKeys.StringTable.RebarName();
        // The name collects one segment per distinct diameter, after the default name it keeps
        // when there are no bars.
        foreach (var Colum in distincList)
        {
            List<float> Temp = new List<float>();

            // Sums the length values of every bar whose diameter exactly equals this one, so float
            // values must match exactly to be grouped.
            foreach (var xy in RebarFace)
            {
                if (Colum == xy[0])
                {
                    Temp.Add(xy[1]);
                }
            }

            // For two bars of diameter 0.012 with length values 1.5 and 2, the segment is 0.012,
            // RebarText, 3.5 and RebarTextMM in that order.
            Namingrebar += Colum.ToString() +  BarKeys.StringTable.RebarText() + Temp.Sum().ToString() + BarKeys.StringTable.RebarTextMM();

        }






        // A new GameObject starts at the origin, which matches the world-space vertices produced
        // by the combine.
        GameObject PlaneRebar = new GameObject(Namingrebar);
        _ = PlaneRebar.isStatic;
        PlaneRebar.AddComponent<MeshRenderer>().material = PlaneRebarcombineMaterial;
        PlaneRebar.GetComponent<Renderer>();
        MeshFilter filter = PlaneRebar.AddComponent(typeof(MeshFilter)) as MeshFilter;
        filter.mesh = new Mesh();
        // 32-bit indices let the merged mesh exceed the 65535-vertex limit of the default 16-bit
        // format.
        filter.mesh.indexFormat = IndexFormat.UInt32;
        // Merges every bar into the new mesh using the world matrices stored above.
        PlaneRebar.GetComponent<MeshFilter>().mesh.CombineMeshes(PlaneRebarcombine);
        // Placed on layer 14, so the combined rebar sits apart from the Plane-key layer that the
        // raycasts target.
        PlaneRebar.layer = 14;

        // A BoxCollider added after the mesh is assigned is sized to the combined mesh's bounds.
        PlaneRebar.AddComponent<BoxCollider>();
        // Forces the height to 0; the object was created at the origin, so it stays there and the
        // baked vertices keep their world positions.
        PlaneRebar.transform.position = new Vector3(PlaneRebar.transform.position.x, 0, PlaneRebar.transform.position.z);
        // SetParent keeps the world position by default, so the bars stay where they were built
        // under the named object.
        PlaneRebar.transform.SetParent(parent.transform);


        // The temporary primitives are removed only after the combine, because CombineMeshes reads
        // their meshes.
        foreach (GameObject Part in PlaneRebarobjList)
        {
            // Destroys the per-object mesh copy made when MeshFilter.mesh was read, then the
            // object itself; Unity carries out both at the end of the frame.
            Destroy(Part.GetComponent<MeshFilter>().sharedMesh);
            Destroy(Part);
        }


    }

    /// <summary>
    /// Makes a procedural cylinder with the given radius, height and number of sides, places it at
    /// meshPosition with meshRotation, and returns it with its name set from the WMPStack key.
    /// </summary>
    GameObject CreateCylinder(float cylinderRadius, float cylinderHeight, int cylinderSides, Vector3 meshPosition, Quaternion meshRotation)
    {
        GameObject Cylinder = ProceduralPrimitiveFactory.CreatePrimitive(ProceduralPrimitiveType.Cylinder);
        Cylinder.name = BarKeys.StringTable.WMPStack();
        Cylinder.GetComponent<Cylinder>().radius = cylinderRadius;
        Cylinder.GetComponent<Cylinder>().height = cylinderHeight;
        Cylinder.GetComponent<Cylinder>().sides = cylinderSides;
        Cylinder.GetComponent<Cylinder>().transform.position = meshPosition;
        Cylinder.GetComponent<Cylinder>().transform.rotation = meshRotation;
        return Cylinder;
    }


}
