/*
 * Turns four integer level inputs into a list of level values for a dropdown and moves a ground
 * plane up or down. The list holds the second, first, third and fourth inputs in that order, then
 * continues upward in steps of fourth minus third. Recalculation fills only the list field and the
 * difference labels; the dropdown shows the new values only after one of the reload methods copies
 * the list into it. All values are whole numbers read with int.Parse.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GridLevelSetup : MonoBehaviour
{
    public TMP_InputField FirstInput;
    public TMP_InputField SecondInput;
    public GameObject DifferenceLabel1;

    public TMP_InputField ThirdInput;
    public GameObject DifferenceLabel2;

    public TMP_InputField FourthInput;
    public GameObject DifferenceLabel3;



    public TMP_Dropdown LevelDropdown;
    /// <summary>
    /// Shared state: the recalculation methods refill it, and the reload methods copy it into the
    /// dropdown.
    /// </summary>
    List<string> levels = new List<string>();
    public TMP_InputField OffsetInput;

    public GameObject PlaneGround;

    // Start is called before the first frame update
    void Start()
    {
        levels = new List<string>();
        // An empty or non-numeric field makes int.Parse throw here, so Start stops before the list
        // is complete and before the plane moves.
        int x1 = int.Parse(FirstInput.text);
        int x2 = int.Parse(SecondInput.text);
        int x3 = int.Parse(ThirdInput.text);
        int x4 = int.Parse(FourthInput.text);

        // The step repeats the last storey gap: with third 3000 and fourth 6000, the extra entries
        // are 9000, 12000 and so on.
        int ff = x4 - x3;

        levels.Add(x2.ToString());
        levels.Add(x1.ToString());
        levels.Add(x3.ToString());
        levels.Add(x4.ToString());
        // Nine extra entries, so the list holds 13 values.
        for (int i = 1; i < 10; i++)
        {
            levels.Add((x4 + ff * i).ToString());
        }

        int n = int.Parse(OffsetInput.text);
        // Inputs are treated as millimetres: a second input of -450 with offset 0 puts the plane
        // at y -0.45.
        float h1 = (x2 - n) / 1000f;
        PlaneGround.transform.position = new Vector3(PlaneGround.transform.position.x, h1, PlaneGround.transform.position.z);

    }

    public void Changer1() //Метод счета высоты яруса 1;
    {
        // The list is emptied before parsing, so a parse failure leaves it empty rather than
        // holding old values.
        levels.Clear();
        int x1 = int.Parse(FirstInput.text);
        int x2 = int.Parse(SecondInput.text);
        var p1 = x1 - x2;
        // Labels show absolute gaps, so the order of the inputs does not change their sign.
        DifferenceLabel1.GetComponent<TextMeshProUGUI>().text = Math.Abs(p1).ToString();

        int x3 = int.Parse(ThirdInput.text);
        // The second label measures first to third, not second to third.
        var p2 = x1 - x3;
        DifferenceLabel2.GetComponent<TextMeshProUGUI>().text = Math.Abs(p2).ToString();

        int x4 = int.Parse(FourthInput.text);
        var p3 = x4 - x3;
        DifferenceLabel3.GetComponent<TextMeshProUGUI>().text = Math.Abs(p3).ToString();

        int ff = x4 - x3;

        levels.Add(x2.ToString());
        levels.Add(x1.ToString());
        levels.Add(x3.ToString());
        levels.Add(x4.ToString());
        for (int i = 1; i < 10; i++)
        {
            levels.Add((x4 + ff * i).ToString());
        }

        int n = int.Parse(OffsetInput.text);
        float h1 = (x2 - n) / 1000f;
        PlaneGround.transform.position = new Vector3(PlaneGround.transform.position.x, h1, PlaneGround.transform.position.z);
    }
    public void ReloadListLevel()
    {
        // ClearOptions runs first, so repeated reloads replace the options instead of adding to
        // them.
        LevelDropdown.ClearOptions();
        LevelDropdown.AddOptions(levels);

    }

    public void RefreshLevelDropdown()
    {
        LevelDropdown.ClearOptions();
        LevelDropdown.AddOptions(levels);
    }

    public void RecalculateLevelOptions() //Метод счета высоты яруса 1;
    {
        levels.Clear();
        int x1 = int.Parse(FirstInput.text);
        int x2 = int.Parse(SecondInput.text);
        var p1 = x1 - x2;
        DifferenceLabel1.GetComponent<TextMeshProUGUI>().text = Math.Abs(p1).ToString();

        int x3 = int.Parse(ThirdInput.text);
        var p2 = x1 - x3;
        DifferenceLabel2.GetComponent<TextMeshProUGUI>().text = Math.Abs(p2).ToString();

        int x4 = int.Parse(FourthInput.text);
        var p3 = x4 - x3;
        DifferenceLabel3.GetComponent<TextMeshProUGUI>().text = Math.Abs(p3).ToString();

        int ff = x4 - x3;

        levels.Add(x2.ToString());
        levels.Add(x1.ToString());
        levels.Add(x3.ToString());
        levels.Add(x4.ToString());
        // 32 extra entries give 36 values.
        for (int i = 1; i < 33; i++)
        {
            levels.Add((x4 + ff * i).ToString());
        }

        int n = int.Parse(OffsetInput.text);
        float h1 = (x2 - n) / 1000f;
        PlaneGround.transform.position = new Vector3(PlaneGround.transform.position.x, h1, PlaneGround.transform.position.z);
    }

    public void RebuildLevelDropdown()
    {
        LevelDropdown.ClearOptions();
        LevelDropdown.AddOptions(levels);
    }

    public void UpdateLevelPlane()
    {
        levels.Clear();
        int x1 = int.Parse(FirstInput.text);
        int x2 = int.Parse(SecondInput.text);
        var p1 = x1 - x2;
        DifferenceLabel1.GetComponent<TextMeshProUGUI>().text = Math.Abs(p1).ToString();

        int x3 = int.Parse(ThirdInput.text);
        var p2 = x1 - x3;
        DifferenceLabel2.GetComponent<TextMeshProUGUI>().text = Math.Abs(p2).ToString();

        int x4 = int.Parse(FourthInput.text);
        var p3 = x4 - x3;
        DifferenceLabel3.GetComponent<TextMeshProUGUI>().text = Math.Abs(p3).ToString();

        int ff = x4 - x3;

        levels.Add(x2.ToString());
        levels.Add(x1.ToString());
        levels.Add(x3.ToString());
        levels.Add(x4.ToString());
        // 57 extra entries give 61 values.
        for (int i = 1; i < 58; i++)
        {
            levels.Add((x4 + ff * i).ToString());
        }

        int n = int.Parse(OffsetInput.text);
        float h1 = (x2 - n) / 1000f;
        PlaneGround.transform.position = new Vector3(PlaneGround.transform.position.x, h1, PlaneGround.transform.position.z);
    }

}
