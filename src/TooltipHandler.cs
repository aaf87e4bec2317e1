/*
 * Shows a shared tooltip object after the pointer rests on this UI element. Pointer enter starts a
 * delayed coroutine that sizes the tooltip and its text box, fills in tooltipText, places it at
 * the entry point kept inside the screen, activates it and grows it from zero scale. Pointer exit
 * stops both coroutines and hides the tooltip. Start must have cached the rects and text component
 * before any pointer event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using UnityEngine.EventSystems;

public class TooltipHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject tooltip;
    public string tooltipText;
    public float tooltipDelay = 1f;
    public float animationDuration = 0.5f;
    public float tooltipWidth = 200f;
    public float tooltipHeight = 100f;
    public float textWidth = 180f;
    public float textHeight = 80f;

    private Coroutine showCoroutine;
    private Coroutine scaleCoroutine;
    private RectTransform canvasRect; 
    private RectTransform tooltipRect;
    private TextMeshProUGUI tooltipTextComponent;
    
    void Start()
    {
        // Uses the nearest Canvas on the tooltip or its ancestors.
        canvasRect = tooltip.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        tooltipRect = tooltip.GetComponent<RectTransform>();
        tooltipTextComponent = tooltip.GetComponentInChildren<TextMeshProUGUI>();
        
        tooltip.SetActive(false);
    }

    IEnumerator ShowTooltipAfterDelay(Vector3 screenPosition)
    {
        yield return new WaitForSeconds(tooltipDelay);
        
        SetTooltipSize(tooltipWidth, tooltipHeight);
        SetTextBoxSize(textWidth, textHeight);
        
        tooltipTextComponent.text = tooltipText;
        
        PositionTooltip(screenPosition);
        tooltip.SetActive(true);
        
        scaleCoroutine = StartCoroutine(ScaleTooltip(Vector3.zero, Vector3.one, animationDuration));
    }

    void PositionTooltip(Vector3 screenPosition)
    {
        Vector2 localPoint;
        // A null camera is what this call expects for a Screen Space - Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, new Vector2(screenPosition.x, screenPosition.y), null, out localPoint);
        tooltipRect.localPosition = localPoint;
        
        Vector3[] corners = new Vector3[4];
        // Corners come back bottom-left, top-left, top-right, bottom-right, and are read after the
        // first placement.
        tooltipRect.GetWorldCorners(corners);
        Vector3 topRight = corners[2];
        Vector3 bottomLeft = corners[0];
        
        // With a 1920-pixel screen and a top-right corner at 2000, the tooltip moves 80 left.
        if (topRight.x > Screen.width) {
            localPoint.x -= topRight.x - Screen.width;
        }
        if (bottomLeft.x < 0) {
            localPoint.x -= bottomLeft.x;
        }
        if (topRight.y > Screen.height) {
            localPoint.y -= topRight.y - Screen.height;
        }
        if (bottomLeft.y < 0) {
            localPoint.y -= bottomLeft.y;
        }
        
        tooltipRect.localPosition = localPoint;
    }

    public void OnPointerExit(PointerEventData eventData) {
        // Stopping the delay coroutine keeps a tooltip from appearing after the pointer has
        // already left.
        if (showCoroutine != null) {
            StopCoroutine(showCoroutine);
        }
        if (scaleCoroutine != null) {
            StopCoroutine(scaleCoroutine);
        }
        
        tooltip.SetActive(false);
    }
    
    void SetTooltipSize(float width, float height)
    {
        tooltipRect.sizeDelta = new Vector2(width, height);
    }

    void SetTextBoxSize(float width, float height)
    {
        tooltipTextComponent.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
    }
    
    IEnumerator ScaleTooltip(Vector3 startScale, Vector3 endScale, float duration)
    {
        float elapsed = 0;
        while (elapsed < duration)
        {
            tooltipRect.localScale = Vector3.Lerp(startScale, endScale, elapsed / duration);
            elapsed += Time.deltaTime;
            yield return null;
        }
        tooltipRect.localScale = endScale;
    }

    public void OnPointerEnter(PointerEventData eventData) {
        // The position is taken at entry, so the tooltip appears there rather than where the
        // pointer is after the delay.
        showCoroutine = StartCoroutine(ShowTooltipAfterDelay(eventData.position));
    }
}
