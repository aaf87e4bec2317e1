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
        throw new NotImplementedException();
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
    /// Run once the generator has written all its save files to the folder (PylonController).
    /// </summary>
    public void PruneDatedArchives(string folder, string fileName)
    {
        throw new NotImplementedException();
    }
}
