/*
 * An empty behaviour with no members, so attaching it adds no logic to an object.
 */
using UnityEngine;

public class PlaceholderBehaviour2 : MonoBehaviour
{
}
