/*
 * Empty MonoBehaviour: it declares no fields or methods and adds no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PlaceholderBehaviour4 : MonoBehaviour {
}
