/*
 * Sums concrete volume, rebar mass and a cost estimate for the active scene objects and writes the
 * results into TextMeshPro input fields. CalculateModel is the entry point: it reads the rebar
 * percentage, resets the shared accumulator fields, then runs SumPlateRebar, Betonpylon and
 * Betonwall. Each of these scans every active GameObject, keeps those whose first 12 name
 * characters equal a value from BarKeys.StringTable, reads dimensions and rebar lists from the
 * names of child objects, and stores its concrete and rebar totals in the fields. CalculateModel
 * then adds the percentage to each rebar total, derives ratios and the cost, and fills the summary
 * fields. Parse failures inside a scanned object are caught and ignored, so a malformed object is
 * skipped in whole or in part and the run does not stop.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
/// <summary>
/// Holds references to UI fields assigned in the Inspector. CalculateModel and the three collectors
/// read or write every one of them, so an unassigned reference throws a NullReferenceException when
/// its field is reached.
/// </summary>
public class RebarCalculator : MonoBehaviour
{
    /// <summary>
    /// Read as a percentage: the trimmed text is parsed and divided by 100, so "5" becomes 0.05,
    /// which is added on top of each rebar total.
    /// </summary>
    public TMP_InputField ProcentArm;
    /// <summary>
    /// Receives the summed slab area, which is each slab's volume divided by its thickness, rounded
    /// to one decimal.
    /// </summary>
    public TMP_InputField Sbuilding;
    /// <summary>
    /// Concrete volume outputs, the total and one per element kind, each rounded to one decimal.
    /// </summary>
    public TMP_InputField VbetonaItog;
    public TMP_InputField VbetonaPlit;
    public TMP_InputField VbetonaPylons;
    public TMP_InputField VbetonaWall;
    /// <summary>
    /// Rebar per concrete volume for each kind: the rebar total times 1000 divided by that kind's
    /// concrete volume, computed after the percentage is added.
    /// </summary>
    public TMP_InputField RashodArmPlates;
    public TMP_InputField RashodArmPylons;
    public TMP_InputField RashodArmWall;
    /// <summary>
    /// Same ratio as the per-kind fields, using the summed rebar and summed concrete.
    /// </summary>
    public TMP_InputField RashodItog;
    /// <summary>
    /// Total concrete volume divided by slab area, rounded to three decimals.
    /// </summary>
    public TMP_InputField Effectivnost;
    /// <summary>
    /// Output for the cost estimate; the three fields below are unit prices that are parsed as
    /// inputs.
    /// </summary>
    public TMP_InputField CoastBulding;
    public TMP_InputField CoastBetona;
    public TMP_InputField CoastArm;
    public TMP_InputField CoastRabot;

    /// <summary>
    /// One output per diameter bin for slab rebar, written without rounding. Each suffix number is
    /// the diameter in metres times 1000 that SumPlateRebar compares against, so 6 pairs with
    /// 0.006. The 40more field takes any diameter above 0.04.
    /// </summary>
    public TMP_InputField OsnovPlitArm6;
    public TMP_InputField OsnovPlitArm8;
    public TMP_InputField OsnovPlitArm10;
    public TMP_InputField OsnovPlitArm12;
    public TMP_InputField OsnovPlitArm14;
    public TMP_InputField OsnovPlitArm16;
    public TMP_InputField OsnovPlitArm18;
    public TMP_InputField OsnovPlitArm20;
    public TMP_InputField OsnovPlitArm22;
    public TMP_InputField OsnovPlitArm25;
    public TMP_InputField OsnovPlitArm28;
    public TMP_InputField OsnovPlitArm32;
    public TMP_InputField OsnovPlitArm36;
    public TMP_InputField OsnovPlitArm40;
    public TMP_InputField OsnovPlitArm40more;
    /// <summary>
    /// Pylon bins, filled by Betonpylon with the same diameter-to-suffix pairing as the slab bins.
    /// </summary>
    public TMP_InputField OsnovPylonArm6;
    public TMP_InputField OsnovPylonArm8;
    public TMP_InputField OsnovPylonArm10;
    public TMP_InputField OsnovPylonArm12;
    public TMP_InputField OsnovPylonArm14;
    public TMP_InputField OsnovPylonArm16;
    public TMP_InputField OsnovPylonArm18;
    public TMP_InputField OsnovPylonArm20;
    public TMP_InputField OsnovPylonArm22;
    public TMP_InputField OsnovPylonArm25;
    public TMP_InputField OsnovPylonArm28;
    public TMP_InputField OsnovPylonArm32;
    public TMP_InputField OsnovPylonArm36;
    public TMP_InputField OsnovPylonArm40;
    public TMP_InputField OsnovPylonArm40more;


    /// <summary>
    /// Wall bins, filled by Betonwall with the same diameter-to-suffix pairing.
    /// </summary>
    public TMP_InputField OsnovWallArm6;
    public TMP_InputField OsnovWallArm8;
    public TMP_InputField OsnovWallArm10;
    public TMP_InputField OsnovWallArm12;
    public TMP_InputField OsnovWallArm14;
    public TMP_InputField OsnovWallArm16;
    public TMP_InputField OsnovWallArm18;
    public TMP_InputField OsnovWallArm20;
    public TMP_InputField OsnovWallArm22;
    public TMP_InputField OsnovWallArm25;
    public TMP_InputField OsnovWallArm28;
    public TMP_InputField OsnovWallArm32;
    public TMP_InputField OsnovWallArm36;
    public TMP_InputField OsnovWallArm40;
    public TMP_InputField OsnovWallArm40more;

    /// <summary>
    /// Totals shared by CalculateModel and the collectors. Pylon and wall concrete and
    /// calculatedSumBulding are only added to with +=, so they depend on the reset in
    /// CalculateModel. The three Arm totals and plate concrete are assigned outright at the end of
    /// their collector.
    /// </summary>
    double calculatedSumArmPlate;
    double calculatedSumArmPylon;
    double calculatedSumArmWall;
    double calculatedSumBulding;
    double calculatedSumBétonPlate;
    double calculatedSumBétonPylon;
    double calculatedSumBétonWall;

    /// <summary>
    /// Runs the full calculation and refreshes every output field. Input parsing uses float.Parse
    /// with the current culture, so the decimal separator typed in the fields must match that
    /// culture.
    /// </summary>
    public void CalculateModel()
    {
        // Non-numeric text throws here, before anything is reset or written, so all fields keep
        // their previous contents.
        float procentArm = (float.Parse(ProcentArm.text.Trim())) / 100;
        // The reset is needed because repeated runs would otherwise keep adding to the +=
        // accumulators, such as calculatedSumBulding and the pylon and wall concrete.
        calculatedSumBétonPlate = 0;
        calculatedSumBétonPylon = 0;
        calculatedSumBétonWall = 0;

        calculatedSumArmPlate = 0;
        calculatedSumArmPylon = 0;
        calculatedSumArmWall = 0;
        calculatedSumBulding = 0;
        // The three collectors write to separate fields, so their order does not change the sums.
        // Only SumPlateRebar contributes to the area.
        SumPlateRebar();
        Betonpylon();
        Betonwall();
        // The percentage is applied after the collectors because they assign the Arm totals
        // outright. For example, with 2.0 and 5 percent the total becomes 2.0 + 2.0 × 0.05 = 2.1.
        calculatedSumArmPlate = calculatedSumArmPlate + calculatedSumArmPlate * procentArm;
        calculatedSumArmPylon = calculatedSumArmPylon + calculatedSumArmPylon * procentArm;
        calculatedSumArmWall = calculatedSumArmWall + calculatedSumArmWall * procentArm;
        // Concrete totals carry no percentage; only the rebar totals are raised.
        double calculatedSumBeton = calculatedSumBétonPlate + calculatedSumBétonPylon + calculatedSumBétonWall;
        double calculatedSumArm = calculatedSumArmPlate + calculatedSumArmPylon + calculatedSumArmWall;
        // Math.Round on a double uses banker's rounding at midpoints, and ToString formats with
        // the current culture.
        VbetonaItog.text = System.Math.Round(calculatedSumBeton, 1).ToString();
        VbetonaPlit.text = System.Math.Round(calculatedSumBétonPlate, 1).ToString();
        VbetonaPylons.text = System.Math.Round(calculatedSumBétonPylon, 1).ToString();
        VbetonaWall.text = System.Math.Round(calculatedSumBétonWall, 1).ToString();
        // Example: rebar 2.1 and plate concrete 20 give 2.1 × 1000 / 20 = 105. With no matching
        // objects the divisor is 0, and the double division yields NaN or Infinity, which is
        // written as text.
        RashodArmPlates.text = System.Math.Round(calculatedSumArmPlate * 1000 / calculatedSumBétonPlate, 1).ToString();
        RashodArmPylons.text = System.Math.Round(calculatedSumArmPylon * 1000 / calculatedSumBétonPylon, 1).ToString();
        RashodArmWall.text = System.Math.Round(calculatedSumArmWall * 1000 / calculatedSumBétonWall, 1).ToString();
        Sbuilding.text = System.Math.Round(calculatedSumBulding, 1).ToString();
        // Example: 30 of concrete over an area of 150 gives 0.2. The area is 0 when SumPlateRebar
        // returns early or finds no slabs.
        Effectivnost.text = System.Math.Round(calculatedSumBeton / calculatedSumBulding, 3).ToString();
        RashodItog.text = System.Math.Round(calculatedSumArm * 1000 / calculatedSumBeton, 1).ToString();
        // The prices are parsed only after all quantity fields have been written. A non-numeric
        // price throws here, leaving the quantities updated and the cost field unchanged.
        float CBeton = float.Parse(CoastBetona.text.Trim());
        float Carm = float.Parse(CoastArm.text.Trim());
        float Crab = float.Parse(CoastRabot.text.Trim());

        // The concrete volume is priced twice, once by CBeton and once by Crab, and the rebar by
        // Carm. Example: volume 100, rebar 10, prices 5000, 60000 and 3000 give (500000 + 600000 +
        // 300000) / 1000000 = 1.4.
        CoastBulding.text = System.Math.Round(((CBeton * calculatedSumBeton) + (Carm * calculatedSumArm) + (Crab * calculatedSumBeton)) / 1000000, 3).ToString();
    }


    /// <summary>
    /// Collects wall concrete volume and wall rebar mass per diameter bin from the scene. It sets
    /// calculatedSumArmWall outright, adds to calculatedSumBétonWall, and writes the fifteen
    /// OsnovWallArm fields.
    /// </summary>
    private void Betonwall()
    {
        // Per-diameter accumulators, local to one run, that feed both the total and the bin text
        // fields.
        float calculatedSumArmWall6 = 0;
        float calculatedSumArmWall8 = 0;
        float calculatedSumArmWall10 = 0;
        float calculatedSumArmWall12 = 0;
        float calculatedSumArmWall14 = 0;
        float calculatedSumArmWall16 = 0;
        float calculatedSumArmWall18 = 0;
        float calculatedSumArmWall20 = 0;
        float calculatedSumArmWall22 = 0;
        float calculatedSumArmWall25 = 0;
        float calculatedSumArmWall28 = 0;
        float calculatedSumArmWall32 = 0;
        float calculatedSumArmWall36 = 0;
        float calculatedSumArmWall40 = 0;
        float calculatedSumArmWall40more = 0;
        List<float> OsnovWall = new List<float>();


        // Only active objects are returned, ordered by instance ID. Inactive walls contribute
        // nothing.
        GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in allObjects)
        {

            // The length check of 12 to 33 characters keeps Substring(0, 12) in range. The prefix
            // is compared with the value returned by BarKeys.StringTable.qb().
            bool result1 = ((obj.name.Length < 34) && (obj.name.Length > 11) && ((obj.name.Substring(0, 12))) == (BarKeys.StringTable.qb()));

            if (result1)
            {
                // Any exception in this block, such as a missing child, too few fields or a bad
                // number, skips the rest of this object and moves on to the next one.
                try
                {
                    // The first child's name is a semicolon-separated record. Fields 2 and 3 are
                    // divided by 1000 and multiplied together as the cross-section.
                    List<string> OsnovVeight = obj.transform.GetChild(0).name.Split(';').ToList();
                    float HHagl = float.Parse(OsnovVeight[2].Trim()) / 1000;
                    float HHds = float.Parse(OsnovVeight[3].Trim()) / 1000;
                    // The third factor is the object's local x scale, taken as is with no /1000.
                    // Parent scaling is not included.
                    float HHll = obj.transform.localScale.x;

                    // The volume is added before the rebar list is parsed, so it stays counted
                    // even if that parsing fails.
                    calculatedSumBétonWall += (HHagl) * (HHds) * (HHll);

                    // The second child's name holds slash-separated entries of the form
                    // "diameter-length".
                    List<string> OsnovArmat = obj.transform.GetChild(1).name.Split('/').ToList();
                    // A bad entry stops the remaining entries of this object only. Masses already
                    // added from earlier entries stay in the bins.
                    try
                    {
                        for (int i6 = 0; i6 < OsnovArmat.Count(); i6++)
                        {

                            List<string> OsnovArmatnoD = OsnovArmat[i6].Split('-').ToList();
                            float HHad = float.Parse(OsnovArmatnoD[1].Trim());
                            // Unlike the dimensions, the diameter is not divided by 1000, so the
                            // text must already be in the units of the bin values, such as 0.012.
                            float HHid = float.Parse(OsnovArmatnoD[0].Trim());
                            // Mass is 3.14 × d² / 4 × length × 7.85, rounded to three decimals per
                            // entry. Example: d 0.012 and length 10 give 0.0087736, stored as
                            // 0.009. A short thin bar, such as 0.006 by 1 giving 0.00022, rounds
                            // to 0.
                            float HHoss = (float)System.Math.Round(3.14f * (HHid * HHid) / 4 * (HHad) * 7.85f, 3);
                            // Bins match by exact float equality. A parsed "0.006" equals the
                            // literal 0.006f, but a diameter not listed and not above 0.04, such
                            // as 0.03, lands in no bin and is left out of the total.
                            if (HHid == 0.006f)
                            {
                                calculatedSumArmWall6 = calculatedSumArmWall6 + HHoss;
                            }
                            if (HHid == 0.008f)
                            {
                                calculatedSumArmWall8 = calculatedSumArmWall8 + HHoss;
                            }
                            if (HHid == 0.01f)
                            {
                                calculatedSumArmWall10 = calculatedSumArmWall10 + HHoss;
                            }
                            if (HHid == 0.012f)
                            {
                                calculatedSumArmWall12 = calculatedSumArmWall12 + HHoss;
                            }
                            if (HHid == 0.014f)
                            {
                                calculatedSumArmWall14 = calculatedSumArmWall14 + HHoss;
                            }
                            if (HHid == 0.016f)
                            {
                                calculatedSumArmWall16 = calculatedSumArmWall16 + HHoss;
                            }
                            if (HHid == 0.018f)
                            {
                                calculatedSumArmWall18 = calculatedSumArmWall18 + HHoss;
                            }
                            if (HHid == 0.02f)
                            {
                                calculatedSumArmWall20 = calculatedSumArmWall20 + HHoss;
                            }
                            if (HHid == 0.022f)
                            {
                                calculatedSumArmWall22 = calculatedSumArmWall22 + HHoss;
                            }
                            if (HHid == 0.025f)
                            {
                                calculatedSumArmWall25 = calculatedSumArmWall25 + HHoss;
                            }
                            if (HHid == 0.028f)
                            {
                                calculatedSumArmWall28 = calculatedSumArmWall28 + HHoss;
                            }
                            if (HHid == 0.032f)
                            {
                                calculatedSumArmWall32 = calculatedSumArmWall32 + HHoss;
                            }
                            if (HHid == 0.036f)
                            {
                                calculatedSumArmWall36 = calculatedSumArmWall36 + HHoss;
                            }
                            if (HHid == 0.04f)
                            {
                                calculatedSumArmWall40 = calculatedSumArmWall40 + HHoss;
                            }
                            // Every diameter above 0.04 is pooled into a single bin.
                            if (HHid > 0.04f)
                            {
                                calculatedSumArmWall40more = calculatedSumArmWall40more + HHoss;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                catch
                {

                }
            }
        }
        // The wall rebar total is the sum of the bins, so unbinned entries are excluded.
        calculatedSumArmWall = calculatedSumArmWall6 + calculatedSumArmWall8 + calculatedSumArmWall10 + calculatedSumArmWall12 + calculatedSumArmWall14 + calculatedSumArmWall16 + calculatedSumArmWall18 + calculatedSumArmWall20 + calculatedSumArmWall22 +
            + calculatedSumArmWall25 + calculatedSumArmWall28 + calculatedSumArmWall32 + calculatedSumArmWall36 + calculatedSumArmWall40 + calculatedSumArmWall40more;
        // Bin values are written unrounded with float.ToString.
        OsnovWallArm6.text = calculatedSumArmWall6.ToString();
        OsnovWallArm8.text = calculatedSumArmWall8.ToString();
        OsnovWallArm10.text = calculatedSumArmWall10.ToString();
        OsnovWallArm12.text = calculatedSumArmWall12.ToString();
        OsnovWallArm14.text = calculatedSumArmWall14.ToString();
        OsnovWallArm16.text = calculatedSumArmWall16.ToString();
        OsnovWallArm18.text = calculatedSumArmWall18.ToString();
        OsnovWallArm20.text = calculatedSumArmWall20.ToString();
        OsnovWallArm22.text = calculatedSumArmWall22.ToString();
        OsnovWallArm25.text = calculatedSumArmWall25.ToString();
        OsnovWallArm28.text = calculatedSumArmWall28.ToString();
        OsnovWallArm32.text = calculatedSumArmWall32.ToString();
        OsnovWallArm36.text = calculatedSumArmWall36.ToString();
        OsnovWallArm40.text = calculatedSumArmWall40.ToString();
        OsnovWallArm40more.text = calculatedSumArmWall40more.ToString();

    }

    /// <summary>
    /// Returns the signed volume of the tetrahedron formed by the origin and the three points,
    /// which equals v1 · (v2 × v3) / 6. Example: (1,0,0), (0,1,0), (0,0,1) give 1/6. Reversing the
    /// point order flips the sign.
    /// </summary>
    public float TetraVolume(Vector3 v1, Vector3 v2, Vector3 v3)
    {
        float tetraVolume = (1.0f / 6.0f) * (-v3.x * v2.y * v1.z + v2.x * v3.y * v1.z + v3.x * v1.y * v2.z - v1.x * v3.y * v2.z - v2.x * v1.y * v3.z + v1.x * v2.y * v3.z);
        return tetraVolume;
    }

    /// <summary>
    /// Collects pylon concrete volume and pylon rebar mass. Each matching object adds a single
    /// rebar entry, and the results go to calculatedSumArmPylon, calculatedSumBétonPylon and the
    /// OsnovPylonArm fields.
    /// </summary>
    private void Betonpylon()
    {
        float calculatedSumArmPylon6 = 0;
        float calculatedSumArmPylon8 = 0;
        float calculatedSumArmPylon10 = 0;
        float calculatedSumArmPylon12 = 0;
        float calculatedSumArmPylon14 = 0;
        float calculatedSumArmPylon16 = 0;
        float calculatedSumArmPylon18 = 0;
        float calculatedSumArmPylon20 = 0;
        float calculatedSumArmPylon22 = 0;
        float calculatedSumArmPylon25 = 0;
        float calculatedSumArmPylon28 = 0;
        float calculatedSumArmPylon32 = 0;
        float calculatedSumArmPylon36 = 0;
        float calculatedSumArmPylon40 = 0;
        float calculatedSumArmPylon40more = 0;
        List<float> OsnovPylon = new List<float>();


        GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in allObjects)
        {

            // The same name filter as the walls, compared with the value of
            // BarKeys.StringTable.pz().
            bool result1 = ((obj.name.Length < 34) && (obj.name.Length > 11) && ((obj.name.Substring(0, 12))) == (BarKeys.StringTable.pz()));

            if (result1)
            {
                try
                {
                    // The second child's name is a semicolon-separated record with at least 13
                    // fields. A bad value in any field parsed here skips the whole object,
                    // including its concrete volume.
                    List<string> OsnovVeight = obj.transform.GetChild(1).name.Split(';').ToList();
                    float HHagl = float.Parse(OsnovVeight[4].Trim()) / 1000;
                    float HHds = float.Parse(OsnovVeight[5].Trim()) / 1000;
                    float HHll = float.Parse(OsnovVeight[6].Trim()) / 1000;
                    float HHwa = float.Parse(OsnovVeight[7].Trim()) / 1000;

                    // Field 9 is used as a count without scaling. Field 10 is divided by 1000 and
                    // used as the bar diameter.
                    float HHidD = float.Parse(OsnovVeight[9].Trim());
                    float HHas = float.Parse(OsnovVeight[10].Trim()) / 1000;
                    float HHids = float.Parse(OsnovVeight[11].Trim()) / 1000;
                    float HHido = float.Parse(OsnovVeight[12].Trim()) / 1000;

                    // A missing BoxCollider throws, which skips the object before its volume is
                    // added.
                    float progr = obj.GetComponent<BoxCollider>().size.y;

                    // The volume is the product of fields 4, 5 and 6, each divided by 1000.
                    calculatedSumBétonPylon += (HHagl) * (HHds) * (HHll);

                    try
                    {
                        // Bar length is the collider's y size times the field 9 count times 2.
                        // Example: size 3, count 8 and d 0.016 give a length of 48 and a mass of
                        // 0.0757, stored as 0.076.
                        float iD = progr * HHidD * 2;
                        float HHad = HHas;
                        float HHoss = (float)System.Math.Round(3.14f * (HHad * HHad) / 4 * iD * 7.85f, 3);
                        // Exact-equality binning, as in Betonwall. A diameter parsed from field 10
                        // / 1000 must come out equal to the float literal to be counted.
                        if (HHad == 0.006f)
                        {
                            calculatedSumArmPylon6 = calculatedSumArmPylon6 + HHoss;
                        }
                        if (HHad == 0.008f)
                        {
                            calculatedSumArmPylon8 = calculatedSumArmPylon8 + HHoss;
                        }
                        if (HHad == 0.01f)
                        {
                            calculatedSumArmPylon10 = calculatedSumArmPylon10 + HHoss;
                        }
                        if (HHad == 0.012f)
                        {
                            calculatedSumArmPylon12 = calculatedSumArmPylon12 + HHoss;
                        }
                        if (HHad == 0.014f)
                        {
                            calculatedSumArmPylon14 = calculatedSumArmPylon14 + HHoss;
                        }
                        if (HHad == 0.016f)
                        {
                            calculatedSumArmPylon16 = calculatedSumArmPylon16 + HHoss;
                        }
                        if (HHad == 0.018f)
                        {
                            calculatedSumArmPylon18 = calculatedSumArmPylon18 + HHoss;
                        }
                        if (HHad == 0.02f)
                        {
                            calculatedSumArmPylon20 = calculatedSumArmPylon20 + HHoss;
                        }
                        if (HHad == 0.022f)
                        {
                            calculatedSumArmPylon22 = calculatedSumArmPylon22 + HHoss;
                        }
                        if (HHad == 0.025f)
                        {
                            calculatedSumArmPylon25 = calculatedSumArmPylon25 + HHoss;
                        }
                        if (HHad == 0.028f)
                        {
                            calculatedSumArmPylon28 = calculatedSumArmPylon28 + HHoss;
                        }
                        if (HHad == 0.032f)
                        {
                            calculatedSumArmPylon32 = calculatedSumArmPylon32 + HHoss;
                        }
                        if (HHad == 0.036f)
                        {
                            calculatedSumArmPylon36 = calculatedSumArmPylon36 + HHoss;
                        }
                        if (HHad == 0.04f)
                        {
                            calculatedSumArmPylon40 = calculatedSumArmPylon40 + HHoss;
                        }
                        if (HHad > 0.04f)
                        {
                            calculatedSumArmPylon40more = calculatedSumArmPylon40more + HHoss;
                        }

                    }
                    catch
                    {

                    }
                }
                catch
                {

                }
            }
        }
        // The pylon rebar total is the sum of the bins, so a diameter matching no bin adds
        // nothing.
        calculatedSumArmPylon = calculatedSumArmPylon6 + calculatedSumArmPylon8 + calculatedSumArmPylon10 + calculatedSumArmPylon12 + calculatedSumArmPylon14 + calculatedSumArmPylon16 + calculatedSumArmPylon18 + calculatedSumArmPylon20 + calculatedSumArmPylon22 +
            + calculatedSumArmPylon25 + calculatedSumArmPylon28 + calculatedSumArmPylon32 + calculatedSumArmPylon36 + calculatedSumArmPylon40 + calculatedSumArmPylon40more;
        OsnovPylonArm6.text = calculatedSumArmPylon6.ToString();
        OsnovPylonArm8.text = calculatedSumArmPylon8.ToString();
        OsnovPylonArm10.text = calculatedSumArmPylon10.ToString();
        OsnovPylonArm12.text = calculatedSumArmPylon12.ToString();
        OsnovPylonArm14.text = calculatedSumArmPylon14.ToString();
        OsnovPylonArm16.text = calculatedSumArmPylon16.ToString();
        OsnovPylonArm18.text = calculatedSumArmPylon18.ToString();
        OsnovPylonArm20.text = calculatedSumArmPylon20.ToString();
        OsnovPylonArm22.text = calculatedSumArmPylon22.ToString();
        OsnovPylonArm25.text = calculatedSumArmPylon25.ToString();
        OsnovPylonArm28.text = calculatedSumArmPylon28.ToString();
        OsnovPylonArm32.text = calculatedSumArmPylon32.ToString();
        OsnovPylonArm36.text = calculatedSumArmPylon36.ToString();
        OsnovPylonArm40.text = calculatedSumArmPylon40.ToString();
        OsnovPylonArm40more.text = calculatedSumArmPylon40more.ToString();
    }

    /// <summary>
    /// Sums the signed origin tetrahedra over all triangles; by the divergence theorem this gives
    /// the enclosed volume for a closed, consistently wound mesh. The vertices are in the mesh's
    /// own coordinates, so the object's transform scale and rotation are not applied.
    /// </summary>
    public float MeshVolume(Mesh mesh)
    {
        float volume = 0;

        Vector3[] vertices = mesh.vertices;
        // Each group of three indices is one triangle. The loop assumes the index count is a
        // multiple of 3.
        int[] triangles = mesh.triangles;

        for (int i = 0; i < triangles.Length; i += 3)
        {
            Vector3 p1 = vertices[triangles[i + 0]];
            Vector3 p2 = vertices[triangles[i + 1]];
            Vector3 p3 = vertices[triangles[i + 2]];
            volume += TetraVolume(p1, p2, p3);
        }

        // The absolute value removes the sign that depends on whether the triangles wind inward or
        // outward.
        return Mathf.Abs(volume);

    }

    /// <summary>
    /// Collects slab concrete volume, slab area and slab rebar mass from two rebar lists per slab.
    /// It writes calculatedSumBétonPlate and calculatedSumArmPlate outright, adds to
    /// calculatedSumBulding, and fills the OsnovPlitArm fields.
    /// </summary>
    public void SumPlateRebar()
    {
        float calculatedSumArmPlate6 = 0;
        float calculatedSumArmPlate8 = 0;
        float calculatedSumArmPlate10 = 0;
        float calculatedSumArmPlate12 = 0;
        float calculatedSumArmPlate14 = 0;
        float calculatedSumArmPlate16 = 0;
        float calculatedSumArmPlate18 = 0;
        float calculatedSumArmPlate20 = 0;
        float calculatedSumArmPlate22 = 0;
        float calculatedSumArmPlate25 = 0;
        float calculatedSumArmPlate28 = 0;
        float calculatedSumArmPlate32 = 0;
        float calculatedSumArmPlate36 = 0;
        float calculatedSumArmPlate40 = 0;
        float calculatedSumArmPlate40more = 0;
        List<float> OsnovPlit = new List<float>();

        // When the license check fails, the method returns before scanning. The plate totals and
        // the area then stay at the zeros set by CalculateModel, and the OsnovPlitArm fields keep
        // their previous text.
        if (!LicenseGate.IsLicensed())
        { return; }


        GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        foreach (GameObject obj in allObjects)
        {

            // The same name filter, compared with the value of BarKeys.StringTable.pm().
            bool result1 = ((obj.name.Length < 34) && (obj.name.Length > 11) && ((obj.name.Substring(0, 12))) == (BarKeys.StringTable.pm()));

            if (result1)
            {
                try
                {
                    List<string> OsnovArmatnoD = obj.transform.GetChild(0).name.Split(';').ToList();
                    // Field 2 of the first child's record, divided by 1000, serves as the slab
                    // thickness.
                    float HHoss = float.Parse(OsnovArmatnoD[2].Trim()) / 1000;
                    // Volume comes from the MeshCollider's shared mesh. A missing collider throws,
                    // which skips the slab entirely.
                    Mesh fi = obj.GetComponent<MeshCollider>().sharedMesh;
                    float s = MeshVolume(fi);
                    // Area is volume divided by thickness. Example: 6 / 0.2 = 30. A thickness of 0
                    // makes the float division yield Infinity, which then carries into the area.
                    calculatedSumBulding = calculatedSumBulding + s / HHoss;
                    // Volumes are collected in a list and summed after the scan, unlike the walls
                    // and pylons, which add to their field directly.
                    OsnovPlit.Add(s);
                    // GetChild(2) sits outside the inner try. If the third child is missing,
                    // control jumps to the outer catch, skipping both rebar lists, while the area
                    // and volume stay counted.
                    List<string> OsnovArmat = obj.transform.GetChild(2).name.Split('/').ToList();
                    // A bad entry here stops this list only. The list from the second child is
                    // still read below.
                    try
                    {
                        for (int i6 = 0; i6 < OsnovArmat.Count(); i6++)
                        {

                            List<string> OsnovArmatnoOr = OsnovArmat[i6].Split('-').ToList();
                            float HHsd = float.Parse(OsnovArmatnoOr[1].Trim());
                            float HHs = float.Parse(OsnovArmatnoOr[0].Trim());
                            // Same mass formula and per-entry three-decimal rounding as the wall
                            // entries.
                            float HHosss = (float)System.Math.Round(3.14f * (HHs * HHs) / 4 * HHsd * 7.85f, 3);
                            if (HHs == 0.006f)
                            {
                                calculatedSumArmPlate6 = calculatedSumArmPlate6 + HHosss;
                            }
                            if (HHs == 0.008f)
                            {
                                calculatedSumArmPlate8 = calculatedSumArmPlate8 + HHosss;
                            }
                            if (HHs == 0.01f)
                            {
                                calculatedSumArmPlate10 = calculatedSumArmPlate10 + HHosss;
                            }
                            if (HHs == 0.012f)
                            {
                                calculatedSumArmPlate12 = calculatedSumArmPlate12 + HHosss;
                            }
                            if (HHs == 0.014f)
                            {
                                calculatedSumArmPlate14 = calculatedSumArmPlate14 + HHosss;
                            }
                            if (HHs == 0.016f)
                            {
                                calculatedSumArmPlate16 = calculatedSumArmPlate16 + HHosss;
                            }
                            if (HHs == 0.018f)
                            {
                                calculatedSumArmPlate18 = calculatedSumArmPlate18 + HHosss;
                            }
                            if (HHs == 0.02f)
                            {
                                calculatedSumArmPlate20 = calculatedSumArmPlate20 + HHosss;
                            }
                            if (HHs == 0.022f)
                            {
                                calculatedSumArmPlate22 = calculatedSumArmPlate22 + HHosss;
                            }
                            if (HHs == 0.025f)
                            {
                                calculatedSumArmPlate25 = calculatedSumArmPlate25 + HHosss;
                            }
                            if (HHs == 0.028f)
                            {
                                calculatedSumArmPlate28 = calculatedSumArmPlate28 + HHosss;
                            }
                            if (HHs == 0.032f)
                            {
                                calculatedSumArmPlate32 = calculatedSumArmPlate32 + HHosss;
                            }
                            if (HHs == 0.036f)
                            {
                                calculatedSumArmPlate36 = calculatedSumArmPlate36 + HHosss;
                            }
                            if (HHs == 0.04f)
                            {
                                calculatedSumArmPlate40 = calculatedSumArmPlate40 + HHosss;
                            }
                            if (HHs > 0.04f)
                            {
                                calculatedSumArmPlate40more = calculatedSumArmPlate40more + HHosss;
                            }
                        }

                    }
                    catch
                    {

                    }
                    // The second child's list uses the same "diameter-length" format and feeds the
                    // same bins, so both layers of a slab are combined.
                    List<string> OsnovArmat2 = obj.transform.GetChild(1).name.Split('/').ToList();
                    try
                    {
                        for (int i7 = 0; i7 < OsnovArmat2.Count(); i7++)
                        {

                            List<string> OsnovArmatnoOr2 = OsnovArmat2[i7].Split('-').ToList();
                            float HHsd2 = float.Parse(OsnovArmatnoOr2[1].Trim());
                            float HHs2 = float.Parse(OsnovArmatnoOr2[0].Trim());
                            float HHosss2 = (float)System.Math.Round(3.14f * (HHs2 * HHs2) / 4 * HHsd2 * 7.85f, 3);
                            if (HHs2 == 0.006f)
                            {
                                calculatedSumArmPlate6 = calculatedSumArmPlate6 + HHosss2;
                            }
                            if (HHs2 == 0.008f)
                            {
                                calculatedSumArmPlate8 = calculatedSumArmPlate8 + HHosss2;
                            }
                            if (HHs2 == 0.01f)
                            {
                                calculatedSumArmPlate10 = calculatedSumArmPlate10 + HHosss2;
                            }
                            if (HHs2 == 0.012f)
                            {
                                calculatedSumArmPlate12 = calculatedSumArmPlate12 + HHosss2;
                            }
                            if (HHs2 == 0.014f)
                            {
                                calculatedSumArmPlate14 = calculatedSumArmPlate14 + HHosss2;
                            }
                            if (HHs2 == 0.016f)
                            {
                                calculatedSumArmPlate16 = calculatedSumArmPlate16 + HHosss2;
                            }
                            if (HHs2 == 0.018f)
                            {
                                calculatedSumArmPlate18 = calculatedSumArmPlate18 + HHosss2;
                            }
                            if (HHs2 == 0.02f)
                            {
                                calculatedSumArmPlate20 = calculatedSumArmPlate20 + HHosss2;
                            }
                            if (HHs2 == 0.022f)
                            {
                                calculatedSumArmPlate22 = calculatedSumArmPlate22 + HHosss2;
                            }
                            if (HHs2 == 0.025f)
                            {
                                calculatedSumArmPlate25 = calculatedSumArmPlate25 + HHosss2;
                            }
                            if (HHs2 == 0.028f)
                            {
                                calculatedSumArmPlate28 = calculatedSumArmPlate28 + HHosss2;
                            }
                            if (HHs2 == 0.032f)
                            {
                                calculatedSumArmPlate32 = calculatedSumArmPlate32 + HHosss2;
                            }
                            if (HHs2 == 0.036f)
                            {
                                calculatedSumArmPlate36 = calculatedSumArmPlate36 + HHosss2;
                            }
                            if (HHs2 == 0.04f)
                            {
                                calculatedSumArmPlate40 = calculatedSumArmPlate40 + HHosss2;
                            }
                            if (HHs2 > 0.04f)
                            {
                                calculatedSumArmPlate40more = calculatedSumArmPlate40more + HHosss2;
                            }
                        }

                    }
                    catch
                    {

                    }
                }
                catch
                {

                }
            }
        }
        // Plate concrete is the only concrete total rounded to three decimals before
        // CalculateModel rounds it again for display.
        calculatedSumBétonPlate = System.Math.Round(OsnovPlit.Sum(), 3);
        // The slab rebar total is the sum of the bins, combining both lists and excluding any
        // diameter that matched no bin.
        calculatedSumArmPlate = calculatedSumArmPlate6 + calculatedSumArmPlate8 + calculatedSumArmPlate10 + calculatedSumArmPlate12 + calculatedSumArmPlate14 + calculatedSumArmPlate16 + calculatedSumArmPlate18 + calculatedSumArmPlate20 + calculatedSumArmPlate22 +
            + calculatedSumArmPlate25 + calculatedSumArmPlate28 + calculatedSumArmPlate32 + calculatedSumArmPlate36 + calculatedSumArmPlate40 + calculatedSumArmPlate40more;
        // Bin values are written unrounded. When the license check fails this point is not
        // reached, so these fields are left as they were.
        OsnovPlitArm6.text = calculatedSumArmPlate6.ToString();
        OsnovPlitArm8.text = calculatedSumArmPlate8.ToString();
        OsnovPlitArm10.text = calculatedSumArmPlate10.ToString();
        OsnovPlitArm12.text = calculatedSumArmPlate12.ToString();
        OsnovPlitArm14.text = calculatedSumArmPlate14.ToString();
        OsnovPlitArm16.text = calculatedSumArmPlate16.ToString();
        OsnovPlitArm18.text = calculatedSumArmPlate18.ToString();
        OsnovPlitArm20.text = calculatedSumArmPlate20.ToString();
        OsnovPlitArm22.text = calculatedSumArmPlate22.ToString();
        OsnovPlitArm25.text = calculatedSumArmPlate25.ToString();
        OsnovPlitArm28.text = calculatedSumArmPlate28.ToString();
        OsnovPlitArm32.text = calculatedSumArmPlate32.ToString();
        OsnovPlitArm36.text = calculatedSumArmPlate36.ToString();
        OsnovPlitArm40.text = calculatedSumArmPlate40.ToString();
        OsnovPlitArm40more.text = calculatedSumArmPlate40more.ToString();
    }
}
