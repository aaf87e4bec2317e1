using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.ProBuilder;
using UnityEngine.ProBuilder.MeshOperations;

/// <summary>
/// Builds the model's slabs, walls and pylons from stored records, and writes the records of the
/// built model to a save file. The callers add the record child to what is returned here.
/// </summary>
public class ModelManager : MonoBehaviour
{
    public Material PlaneMat;//Материал плиты
    public Material CombineMat;//Материал комбинированный
    public Material WallMat;//Материал стены
    public Material WallArchMat;//Материал архитектурной стены

    // The label that shows the name of the loaded model.
    public GameObject NameModel;

    /// <summary>
    /// Builds a slab under the given name, as PlaneHoleEditor.BuildHolePlaneFromPoints does: the
    /// outline through the points, rounded to the centimetre, extruded down by thickness.
    /// </summary>
    public GameObject CreateFloorPolygonFromObjects(List<GameObject> points, float thickness, string name)
    {
        GameObject parentMesh = new GameObject(name);

        List<Vector3> planeFaceVector3s = new List<Vector3>();
        foreach (GameObject go in points)
        {
            planeFaceVector3s.Add(new Vector3((float)Math.Round((double)go.transform.position.x, 2), (float)Math.Round((double)go.transform.position.y, 2), (float)Math.Round((double)go.transform.position.z, 2)));
        }

        ProBuilderMesh planeMesh = parentMesh.AddComponent<ProBuilderMesh>();
        planeMesh.CreateShapeFromPolygon(planeFaceVector3s, -thickness, false);
        parentMesh.AddComponent<MeshCollider>();
        parentMesh.GetComponent<MeshRenderer>().material = PlaneMat;
        // Finished slabs go on layer 11, as in PlaneHoleEditor.
        parentMesh.layer = 11;
        return parentMesh;
    }

    /// <summary>
    /// Builds a wall between two points at the given level, as WallPlacer does: a cube whose x
    /// scale runs along the wall, y is the height and z the thickness, its base on the level.
    /// </summary>
    public GameObject CreateWallBetween(Vector3 start, Vector3 end, float level, float height, float thickness, string name, Material material)
    {
        float a = Vector3.Distance(start, end);
        Vector3 middle = Vector3.Lerp(start, end, 0.5f);
        GameObject prim = GameObject.CreatePrimitive(PrimitiveType.Cube);
        prim.name = name;
        prim.transform.position = new Vector3(middle.x, level + height / 2, middle.z);
        prim.transform.localScale = new Vector3(a, height, thickness);
        prim.GetComponent<Renderer>().material = material;
        prim.layer = 14;
        Vector3 direction = end - start;
        Vector3 rotation = Quaternion.FromToRotation(Vector3.left, direction).eulerAngles;
        prim.transform.rotation = Quaternion.Euler(new Vector3(rotation.x, rotation.y, rotation.z));
        return prim;
    }

    /// <summary>
    /// Builds a reinforced pylon from the fields of its record (name;x;z;y;length;thickness;
    /// height;cover;rotation;bar count;bar diameter;tie diameter;tie step;force, see
    /// PilonPlacer2.SpawnPilonForPosition and PylonBuilder.RenameAndRefreshElements): the merged
    /// body and bars as child 0 and the record as child 1.
    /// </summary>
    public void CreateBeamWithRebar(string name, float x, float z, float y, float length, float thickness, float height, float cover, float rotation, float barCount, float barDiameter, float tieDiameter, float tieStep, float force)
    {
        // The parts are laid out about the root's origin, as PylonBuilder.BuildPylon lays them
        // about the pylon point: the concrete block, the vertical bars inside the cover and the
        // tie rings, cylinders of the built-in primitive (two units tall).
        List<GameObject> parts = new List<GameObject>();
        GameObject body = GameObject.CreatePrimitive(PrimitiveType.Cube);
        body.transform.position = new Vector3(0, height / 2, 0);
        body.transform.localScale = new Vector3(length, height, thickness);
        parts.Add(body);

        // The record's count of bars on each long face, as PylonBuilder.BuildPylonAt lays them, corners
        // included, evenly spaced between the corners.
        float bx = length / 2 - cover - barDiameter / 2;
        float bz = thickness / 2 - cover - barDiameter / 2;
        int perFace = Math.Max(2, (int)barCount);
        for (int i = 0; i < perFace; i++)
        {
            float px = -bx + 2 * bx * i / (perFace - 1);
            foreach (float pz in new[] { -bz, bz })
            {
                GameObject bar = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                bar.transform.position = new Vector3(px, height / 2, pz);
                bar.transform.localScale = new Vector3(barDiameter, height / 2, barDiameter);
                parts.Add(bar);
            }
        }

        // A ring of four ties every tieStep up the height, just outside the bars.
        float tx = bx + barDiameter / 2 + tieDiameter / 2;
        float tz = bz + barDiameter / 2 + tieDiameter / 2;
        for (float ty = tieStep; tieStep > 0 && ty < height; ty += tieStep)
        {
            foreach (float pz in new[] { -tz, tz })
            {
                GameObject tie = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                tie.transform.position = new Vector3(0, ty, pz);
                tie.transform.rotation = Quaternion.Euler(0, 0, 90);
                tie.transform.localScale = new Vector3(tieDiameter, tx, tieDiameter);
                parts.Add(tie);
            }
            foreach (float px in new[] { -tx, tx })
            {
                GameObject tie = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                tie.transform.position = new Vector3(px, ty, 0);
                tie.transform.rotation = Quaternion.Euler(90, 0, 0);
                tie.transform.localScale = new Vector3(tieDiameter, tz, tieDiameter);
                parts.Add(tie);
            }
        }

        CombineInstance[] combine = new CombineInstance[parts.Count];
        for (int i = 0; i < parts.Count; i++)
        {
            combine[i].mesh = parts[i].GetComponent<MeshFilter>().sharedMesh;
            combine[i].transform = parts[i].transform.localToWorldMatrix;
            DestroyImmediate(parts[i]);
        }
        GameObject merged = new GameObject(BarKeys.StringTable.eis());
        Mesh mesh = new Mesh();
        mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        mesh.CombineMeshes(combine);
        merged.AddComponent<MeshFilter>().mesh = mesh;
        merged.AddComponent<MeshRenderer>().material = CombineMat;

        GameObject pylon = new GameObject(name);
        merged.transform.parent = pylon.transform;
        BoxCollider collider = pylon.AddComponent<BoxCollider>();
        collider.center = new Vector3(0, height / 2, 0);
        collider.size = new Vector3(length, height, thickness);
        pylon.transform.position = new Vector3(x, y, z);
        pylon.transform.rotation = Quaternion.Euler(0, rotation, 0);
        // The layer PylonBuilder.Update's click masks by dxk(), as PylonBuilder.BuildPylonAt's pylons (root
        // and merged mesh, so that a selection box takes the root).
        pylon.layer = LayerMask.NameToLayer(BarKeys.StringTable.dxk());
        merged.layer = pylon.layer;

        // The record, in millimetres where the readers divide by 1000 (FemNetController.FemPlot,
        // PylonBuilder.RenameAndRefreshElements, CityBuilder's loader).
        GameObject record = new GameObject();
        record.transform.parent = pylon.transform;
        string s = BarKeys.StringTable.qr();
        record.name = name + s + Math.Round(x * 1000) + s + Math.Round(z * 1000) + s + Math.Round(y * 1000)
            + s + Math.Round(length * 1000) + s + Math.Round(thickness * 1000) + s + Math.Round(height * 1000) + s + Math.Round(cover * 1000)
            + s + rotation + s + barCount + s + Math.Round(barDiameter * 1000) + s + Math.Round(tieDiameter * 1000) + s + Math.Round(tieStep * 1000) + s + force;
    }

    /// <summary>
    /// The records of the model, in the layout CityBuilder reads back: slabs at index 0, walls at
    /// 1, pylons at 2 and architectural walls at 3.
    /// </summary>
    public List<List<string>> CollectPartNames()
    {
        List<List<string>> parts = new List<List<string>> { new List<string>(), new List<string>(), new List<string>(), new List<string>() };
        foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Slabs and walls keep their record in child 0, pylons in child 1 after the merged mesh.
            if (go.name.StartsWith(BarKeys.StringTable.pm()) && go.transform.childCount > 0)
            {
                parts[0].Add(go.transform.GetChild(0).name);
            }
            else if (go.name.StartsWith(BarKeys.StringTable.qb()) && go.transform.childCount > 0)
            {
                parts[1].Add(go.transform.GetChild(0).name);
            }
            else if (go.name.StartsWith(BarKeys.StringTable.pz()) && go.transform.childCount > 1)
            {
                parts[2].Add(go.transform.GetChild(1).name);
            }
            else if (go.name.StartsWith(BarKeys.StringTable.dzq()) && go.transform.childCount > 0)
            {
                parts[3].Add(go.transform.GetChild(0).name);
            }
        }
        return parts;
    }

    /// <summary>
    /// Writes the records with BinaryFormatter to the named file in the folder, the form that
    /// CityBuilder's loaders read.
    /// </summary>
    public void WriteSerializedFileNamed(string folder, string fileName, List<List<string>> parts)
    {
        using (FileStream fileStream = new FileStream(Path.Combine(folder, fileName), FileMode.Create))
        {
            new BinaryFormatter().Serialize(fileStream, parts);
        }
    }

    /// <summary>
    /// Run once the generator has written all its save files to the folder (PylonController):
    /// removes the saves of passes that gave no result, so the folder's loaders read only results.
    /// </summary>
    public void PruneDatedArchives(string folder, string fileName)
    {
        // Each pass saved "<total deflection><dyv()><fileName>" (PylonController.Generator). A pass
        // whose analysis gave no number (NaN, infinity) or never ran (FemNetController.Summary
        // left at 0: FEMnetData1 refused) left a variant with no result: drop those.
        string tail = BarKeys.StringTable.dyv() + fileName;
        foreach (string path in Directory.GetFiles(folder))
        {
            string file = Path.GetFileName(path);
            if (!file.EndsWith(tail)) continue;
            float summary;
            if (!float.TryParse(file.Substring(0, file.Length - tail.Length), out summary) || float.IsNaN(summary) || float.IsInfinity(summary) || summary == 0)
            {
                File.Delete(path);
            }
        }
    }
}
