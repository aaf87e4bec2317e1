/*
 * Paints a GameObject's material with a new texture of random colours, sized from the object's
 * local scale.
 */
using System;
using UnityEngine;

public class RandomTextureGenerator : MonoBehaviour
{
    public void FillRandomPixels(GameObject target)
    {
        var scale = target.transform.localScale;
        // The scale is truncated to whole pixels, so a scale of 2.7 gives 2 pixels.
        var tex = new Texture2D((int)scale.x, (int)scale.y);
        for (int y = 0; y < tex.width; y++)
        {
            for (int x = 0; x < tex.height; x++)
            {
                var rndColor = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
                tex.SetPixel(y, x, rndColor);
            }
        }
        tex.Apply();
        target.GetComponent<Renderer>().material.mainTexture = tex;
    }
}
