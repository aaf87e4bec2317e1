/*
 * UI handlers that flip two display states: the enabled flag of the WireframeToggle component on
 * ViewTarget, and the active state of BasePlane. Several public methods perform identical flips.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ViewToggleController : MonoBehaviour
{

    public GameObject ViewTarget;
    public GameObject BasePlane;//кнопка Вкл/Выкл граней

    /// <summary>
    /// Both ifs read the flag before anything changes, so exactly one of them sets a and the flag
    /// is inverted once.
    /// </summary>
    public void OnOffView()//меняем отображение внутренних перегородок
    {
        int a = 0;
        if (ViewTarget.GetComponent<WireframeToggle>().enabled == true) { a = 1; }
        if (ViewTarget.GetComponent<WireframeToggle>().enabled == false) { a = 2; }

        if (a == 1) { ViewTarget.GetComponent<WireframeToggle>().enabled = false; }
        if (a == 2) { ViewTarget.GetComponent<WireframeToggle>().enabled = true; }

    }
    /// <summary>
    /// Uses activeInHierarchy, so if a parent of BasePlane is inactive, this calls SetActive(true)
    /// even when BasePlane is already active itself.
    /// </summary>
    public void OnOffPlan()//меняем отображение пола
    {
        if (BasePlane.activeInHierarchy == true) { BasePlane.SetActive(false); }
        else { BasePlane.SetActive(true); }
    }

    /// <summary>
    /// Same as OnOffPlan.
    /// </summary>
    public void ToggleBasePlaneA()//меняем отображение пола
    {
        if (BasePlane.activeInHierarchy == true) { BasePlane.SetActive(false); }
        else { BasePlane.SetActive(true); }
    }

    /// <summary>
    /// Same as OnOffView.
    /// </summary>
    public void ToggleViewEnabledB()//меняем отображение внутренних перегородок
    {
        int a = 0;
        if (ViewTarget.GetComponent<WireframeToggle>().enabled == true) { a = 1; }
        if (ViewTarget.GetComponent<WireframeToggle>().enabled == false) { a = 2; }

        if (a == 1) { ViewTarget.GetComponent<WireframeToggle>().enabled = false; }
        if (a == 2) { ViewTarget.GetComponent<WireframeToggle>().enabled = true; }
    }

    /// <summary>
    /// Same as OnOffPlan.
    /// </summary>
    public void ToggleBasePlaneB()//меняем отображение пола
    {
        if (BasePlane.activeInHierarchy == true) { BasePlane.SetActive(false); }
        else { BasePlane.SetActive(true); }
    }

    /// <summary>
    /// Same as OnOffPlan.
    /// </summary>
    public void ToggleBasePlaneC()//меняем отображение пола
    {
        if (BasePlane.activeInHierarchy == true) { BasePlane.SetActive(false); }
        else { BasePlane.SetActive(true); }
    }
    /// <summary>
    /// Same as OnOffPlan.
    /// </summary>
    public void ToggleBasePlaneD()//меняем отображение пола
    {
        if (BasePlane.activeInHierarchy == true) { BasePlane.SetActive(false); }
        else { BasePlane.SetActive(true); }
    }

}
