/*
 * Declares a serializable Unity event whose listeners receive one Color value.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangedEvent : UnityEvent<Color> {};
