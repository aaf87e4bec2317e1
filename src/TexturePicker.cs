/*
 * Each frame, this casts a ray from the camera through the mouse and checks the hits nearest
 * first. For each hit whose renderer has a Texture2D main texture, it samples the texel under the
 * hit and turns that colour into a number, using a "min;max" range parsed from the object's name.
 * The colour picks the nearest of twenty palette entries (index 0–19), and that index is scaled
 * linearly into the range. The value is written to a text element placed near the mouse; otherwise
 * a fixed string is shown. Start fills the palette, and until it does every colour maps to index
 * 0.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TexturePicker : MonoBehaviour
{
    public Camera mainCamera;              // Assign the main camera in the inspector
    public int textureWidth = 512;         // Width of the object texture
    public int textureHeight = 512;        // Height of the object texture
    public Color textColor = Color.white;  // Text color
    public int textSize = 14;              // Text size
    public Vector3 textOffset = new Vector3(20, -20, 0); // Offset from mouse position
    public LayerMask layerMask;          // Layer mask to specify which layers to detect
    public GameObject infoPanel;           // Panel to show/hide text
    public TMP_Text infoText;              // Text to display value
    public RectTransform infoTextTransform;   // Custom text transform
    /// <summary>
    /// Maps a palette colour to its index; it stays empty until InitializeColorMappings runs.
    /// </summary>
    private Dictionary<Color, float> colorMappings = new Dictionary<Color, float>();
    private Dictionary<Vector2, float> textCache = new Dictionary<Vector2, float>();

    void Update()
    {
        // A hidden panel resets the text and skips the raycast, but a missing panel does not stop
        // the lookup.
        if (infoPanel != null)
        {
            if (!infoPanel.activeSelf)
            {
                infoText.text = BarKeys.StringTable.hh();
                return;
            }
        }

        if (mainCamera == null || infoText == null || infoTextTransform == null)
        {
            if (infoText != null)
            {
                infoText.text = BarKeys.StringTable.hh();
            }
            return;
        }

        // Perform the raycast from the camera through the mouse position
        Ray ray = mainCamera.ScreenPointToRay(Input.mousePosition);
        // RaycastAll returns hits in no guaranteed order, so the sort below lets the nearest
        // qualifying surface win.
        RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity, layerMask);

        // Check for collision
        bool hitDetected = hits.Length > 0;

        System.Array.Sort(hits, delegate (RaycastHit hit1, RaycastHit hit2)
        {
            return hit1.distance.CompareTo(hit2.distance);
        });

        foreach (RaycastHit hit in hits)
        {
            Renderer renderer = hit.collider.GetComponent<Renderer>();
            if (renderer == null)
            {
                continue;
            }

            Texture2D texture = renderer.material.mainTexture as Texture2D;
            if (texture == null)
            {
                continue;
            }

            // textureCoord is in 0–1 UV space, so scaling gives texel indices; for example (0.5,
            // 0.25) on a 512×512 texture gives (256, 128).
            Vector2 pixelPosition = hit.textureCoord;
            pixelPosition.x *= texture.width;
            pixelPosition.y *= texture.height;

            Color pixelColor = texture.GetPixel((int)pixelPosition.x, (int)pixelPosition.y);

            // Partly transparent texels are skipped, so the search continues to surfaces behind
            // them.
            if (pixelColor.a < 1f)
            {
                continue;
            }

            string objectName = hit.collider.gameObject.name;
            float value;

            // Objects whose names don't parse as a range are passed over in favour of farther
            // hits.
            if (TryParseName(objectName, pixelColor, out value))
            {
                infoText.text = string.Format(BarKeys.StringTable.fzm(), value);
                infoTextTransform.position = Input.mousePosition + textOffset;
                return;
            }
        }

        // Reached when no hit produced a value, including when there were no hits at all.
        infoText.text = BarKeys.StringTable.hh();
    }

    /// <summary>
    /// The twenty indices 0–19 match the divisor 20 - 1 in TryParseName, so index 19 lands exactly
    /// on max.
    /// </summary>
    private void InitializeColorMappings()
    {
        colorMappings = new Dictionary<Color, float>
        {
            { new Color(0.00f, 0.05f, 1.00f), 0 },
            { new Color(0.00f, 0.25f, 1.00f), 1 },
            { new Color(0.00f, 0.47f, 1.00f), 2 },
            { new Color(0.00f, 0.67f, 1.00f), 3 },
            { new Color(0.00f, 0.88f, 1.00f), 4 },
            { new Color(0.00f, 1.00f, 0.92f), 5 },
            { new Color(0.00f, 1.00f, 0.70f), 6 },
            { new Color(0.00f, 1.00f, 0.50f), 7 },
            { new Color(0.00f, 1.00f, 0.28f), 8 },
            { new Color(0.00f, 1.00f, 0.08f), 9 },
            { new Color(0.13f, 1.00f, 0.00f), 10 },
            { new Color(0.33f, 1.00f, 0.00f), 11 },
            { new Color(0.55f, 1.00f, 0.00f), 12 },
            { new Color(0.75f, 1.00f, 0.00f), 13 },
            { new Color(0.97f, 1.00f, 0.00f), 14 },
            { new Color(1.00f, 0.83f, 0.00f), 15 },
            { new Color(1.00f, 0.61f, 0.00f), 16 },
            { new Color(1.00f, 0.42f, 0.00f), 17 },
            { new Color(1.00f, 0.20f, 0.00f), 18 },
            { new Color(1.00f, 0.00f, 0.00f), 19 }
        };
    }

    /// <summary>
    /// Finds the entry nearest in RGB space, ignoring alpha. Because the test is a strict
    /// less-than, a tie keeps the entry found first. An empty palette returns 0.
    /// </summary>
    float ClosestColorMapping(Color color)
    {
        float minDistance = float.MaxValue;
        float bestValue = 0f;

        foreach (var mapping in colorMappings)
        {
            float distance = Vector3.Distance(new Vector3(mapping.Key.r, mapping.Key.g, mapping.Key.b), new Vector3(color.r, color.g, color.b));
            if (distance < minDistance)
            {
                minDistance = distance;
                bestValue = mapping.Value;
            }
        }

        return bestValue;
    }

    private bool TryParseName(string objectName, Color pixelColor, out float value)
    {
        value = 0;
        // A name must have exactly one ';', so "a;b;c" or a plain name is rejected.
        string[] parts = objectName.Split(';');
        if (parts.Length != 2)
        {
            return false;
        }

        float min, max;
        // This overload of float.TryParse uses the current culture's number format.
        if (!float.TryParse(parts[0], out min) || !float.TryParse(parts[1], out max))
        {
            return false;
        }

        // For example, the name "10;48" gives step = 38 / 19 = 2, so palette index 5 yields 10 + 2
        // × 5 = 20.
        float step = (max - min) / (20 - 1);
        float intValue = ClosestColorMapping(pixelColor);
        value = min + step * intValue;
        return true;
    }

    /// <summary>
    /// Missing references are only logged. Update checks them again each frame and shows the
    /// fallback text.
    /// </summary>
    void Start()
    {
        if (mainCamera == null)
        {
            Debug.LogError(BarKeys.StringTable.fzv());
        }
        if (infoText == null)
        {
            Debug.LogError(BarKeys.StringTable.fzw());
        }

        if (infoTextTransform == null)
        {
            Debug.LogError(BarKeys.StringTable.fzx());
        }

        if (infoPanel == null)
        {
            Debug.LogError(BarKeys.StringTable.fzy());
        }
        InitializeColorMappings();
        if (infoText != null)
        {
            // Styling is applied once here, so later changes to textColor or textSize have no
            // effect.
            infoText.color = textColor;
            infoText.fontSize = textSize;
        }
    }
}
