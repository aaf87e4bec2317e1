using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The FE model that NeuralClassifier hands over to once its pilons are placed: bja starts the run
/// on the pilon anchors that CreatePilonAnchors has just placed, and biz finishes it, ten seconds
/// later, with the anchors still standing.
/// </summary>
public class FemModel : MonoBehaviour
{
    private readonly List<GameObject> supports = new List<GameObject>();
    private float startTime;

    public void bja()
    {
        startTime = Time.time;
        supports.Clear();
        foreach (GameObject go in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (go.name == BarKeys.StringTable.dr())
            {
                supports.Add(go);
            }
        }
        Debug.Log(supports.Count);
    }

    public void biz()
    {
        // An anchor removed meanwhile compares equal to null.
        supports.RemoveAll(s => s == null);
        Debug.Log(supports.Count + " " + Mathf.RoundToInt(Time.time - startTime));
    }
}
