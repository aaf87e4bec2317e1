/*
 * Gathers the ground-plane positions of active scene objects whose names start with given prefixes
 * into four pairs of lists, one holding positions and one holding the matching objects. Each
 * Collect method rebuilds only its own pair by scanning all active objects twice, once per prefix,
 * so every entry for the first prefix comes before every entry for the second. Within a pair,
 * index i of the position list and index i of the object list describe the same object. The four
 * methods share no state and may be called in any order, and each call replaces the results of its
 * previous call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PositionCollector : MonoBehaviour
{
    /// <summary>
    /// Positions here line up by index with the objects in spline_zaitou_name, and the other three
    /// pairs below follow the same rule.
    /// </summary>
    public List<Vector2f> spline_zaitou = new List<Vector2f>();
    public List<GameObject> spline_zaitou_name = new List<GameObject>();
    public List<Vector2f> spline_JYS = new List<Vector2f>();
    public List<GameObject> spline_JYS_name = new List<GameObject>();
    public List<Vector2f> spline_Joint = new List<Vector2f>();
    public List<GameObject> spline_Joint_name = new List<GameObject>();
    public List<Vector2f> spline_WireRope = new List<Vector2f>();
    public List<GameObject> spline_WireRope_name = new List<GameObject>();

    public void CollectFirstPositions()
    {
        // Fresh lists are assigned rather than cleared, so a caller still holding the old list
        // keeps the previous call's results unchanged.
        spline_zaitou = new List<Vector2f>();
        spline_zaitou_name = new List<GameObject>();

        // Only active objects are returned, sorted by instance ID, so entries follow that ID order
        // and not the hierarchy.
        GameObject[] activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.Symbole_Zaitou_detailed))
            {
                spline_zaitou_name.Add(gameObject);

                // Keeps the world x and z coordinates and drops the height y, so two objects
                // stacked vertically get the same position.
                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_zaitou.Add(loc);
            }
        }

        // A second full scan for the other prefix. An object whose name starts with both prefixes
        // is added once in each pass and so appears twice.
        activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.Symbole_Zaitou_abstract))
            {
                spline_zaitou_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_zaitou.Add(loc);
            }
        }
    }

    public void CollectSecondPositions()
    {
        // Same two-pass pattern as CollectFirstPositions, filling spline_JYS with objects of the
        // first prefix followed by those of the second.
        spline_JYS = new List<Vector2f>();
        spline_JYS_name = new List<GameObject>();

        GameObject[] activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_MemberZ))
            {
                spline_JYS_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_JYS.Add(loc);
            }
        }

        activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_BeamX))
            {
                spline_JYS_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_JYS.Add(loc);
            }
        }
    }

    public void CollectThirdPositions()
    {
        // Same two-pass pattern, filling spline_Joint with joint-line objects before connect-line
        // objects.
        spline_Joint = new List<Vector2f>();
        spline_Joint_name = new List<GameObject>();

        GameObject[] activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_JointLine))
            {
                spline_Joint_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_Joint.Add(loc);
            }
        }

        activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_ConnectLine))
            {
                spline_Joint_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_Joint.Add(loc);
            }
        }
    }

    public void CollectFourthPositions()
    {
        // Same two-pass pattern, filling spline_WireRope with upper entries before lower ones.
        spline_WireRope = new List<Vector2f>();
        spline_WireRope_name = new List<GameObject>();

        GameObject[] activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_WireRope_Upper))
            {
                spline_WireRope_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_WireRope.Add(loc);
            }
        }
        activeObjects = UnityEngine.Object.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject gameObject in activeObjects)
        {
            if (gameObject.name.StartsWith(Global.PrefixOf_WireRope_Lower))
            {
                spline_WireRope_name.Add(gameObject);

                var loc = new Vector2f(gameObject.transform.position.x, gameObject.transform.position.z);
                spline_WireRope.Add(loc);
            }
        }
    }
}
