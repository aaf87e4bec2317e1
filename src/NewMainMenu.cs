/*
 * Animates the children of ParentObj: every 1.5 seconds a random child gets HighlightMaterial and
 * is eased toward a point whose z is reduced by a random amount between RandomA and RandomB.
 * Children whose z is 6.9 or less are skipped, so a wall stops being moved once it has passed that
 * value.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using ExcelDataReader;
using System.Linq;
using System.Threading;

public class NewMainMenu : MonoBehaviour
{
    List<GameObject> wall = new List<GameObject>();
    private GameObject wallForMove;
    private Vector3 newWall;
    public GameObject ParentObj;
    public Material HighlightMaterial;
    public float RandomA = 0.5f;

    public float RandomB = 0.5f;
    private float timer;

    private float delayTime = 1.5f;

    /// <summary>
    /// ParentObj needs at least one child; with none, Random.Range(0, 0) returns 0 and wall[0]
    /// throws.
    /// </summary>
    void Start()
    {
        foreach (Transform tr in ParentObj.transform)
        {
            wall.Add(tr.gameObject);
        }
        wallForMove = wall[UnityEngine.Random.Range(0, wall.Count)];
        wallForMove.GetComponent<Renderer>().material = HighlightMaterial;
        newWall = new Vector3(wallForMove.transform.position.x, wallForMove.transform.position.y, wallForMove.transform.position.z - (float)UnityEngine.Random.Range(RandomA, RandomB));
    }

    private void FixedUpdate()
    {
        // timer holds the next allowed time, so the body runs at most once per delayTime although
        // FixedUpdate is called far more often.
        if (Time.time <= timer)
        {
            return;
        }
        timer = Time.time + delayTime;
        wallForMove = wall[UnityEngine.Random.Range(0, wall.Count)];
        if (wallForMove.transform.position.z > 6.9f)
        {
            wallForMove.GetComponent<Renderer>().material = HighlightMaterial;
            newWall = new Vector3(wallForMove.transform.position.x, wallForMove.transform.position.y, wallForMove.transform.position.z - (float)UnityEngine.Random.Range(RandomA, RandomB));
            // The loop starts two Lerp coroutines on the same wall and target; invoking the
            // ThreadStart delegate is a direct call on the main thread, not a new thread.
            for (int i1 = 0; i1 < 2; i1++)
            {
                void StartMove()
                {
                    StartCoroutine(Lerp(wallForMove, newWall));
                }
                ThreadStart action = new ThreadStart(StartMove);

                action.Invoke();
            }
        }
    }

    /// <summary>
    /// Interpolates from the current position with a fraction that grows by deltaTime each frame,
    /// so motion eases out; once the fraction reaches 1, Lerp returns endpos exactly and the loop
    /// ends, about one second after starting.
    /// </summary>
    private IEnumerator Lerp(GameObject wall, Vector3 endpos) 
    {
        float timeToMove = 0;
        while (true)
        {
            timeToMove += Time.deltaTime * 1;
            wall.transform.position = Vector3.Lerp(wall.transform.position, endpos, timeToMove);
            if (wall.transform.position == endpos)
                break;
            yield return null;
        }
    }
}
