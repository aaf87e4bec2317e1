/*
 * Coroutines that solve every active pylon found in the scene. A pylon is an object whose name is
 * 13 to 34 characters long and starts with the 12-character prefix from BarKeys.StringTable.pz().
 * For each pylon, the semicolon-separated record in its second child's name is copied into the
 * shared input fields, and then OptimizeSection and ApplyPylonParameters are called.
 * SelectedToggle solves the lowest pylons first, keeps each one's width, length, x and z, and then
 * re-solves each upper pylon at the same x and z with that section. SelectedToggle0 solves every
 * pylon the same way. Both yield once per pylon, report progress through LimitSlider.dcp and hide
 * SolverFon at the end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public partial class PylonBuilder : MonoBehaviour
{
    
    IEnumerator SelectedToggle(){

        List<GameObject> AllPylons = new List<GameObject>();
        List<float> Levels = new List<float>();

        foreach (var PylonObj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)){
            // Checking the length first keeps Substring(0, 12) from throwing on short names.
            if (PylonObj.name.Length > 12 && PylonObj.name.Length < 35 && PylonObj.name.Substring(0, 12) == BarKeys.StringTable.pz()){
                AllPylons.Add(PylonObj);
                Levels.Add(PylonObj.transform.position.y);
            }
        }

        // With no pylons found, the solver background is hidden and the coroutine ends at once.
        if (Levels.Count == 0){
            SolverFon.SetActive(false);
            yield break;
        }

        float MinLevel = Levels.Min();

        List<GameObject> LowestPylons = new List<GameObject>();
        List<GameObject> UpperPylons = new List<GameObject>();

        foreach (var PylonObj in AllPylons){
            // Only an exact match counts as lowest. With y values 0, 0 and 3.5, two pylons are
            // lowest and one is upper.
            if (PylonObj.transform.position.y == MinLevel){
                LowestPylons.Add(PylonObj);
            }else{
                UpperPylons.Add(PylonObj);
            }
        }

        // The total counts every pylon found, across both passes.
        int AmountPylon = LowestPylons.Count() + UpperPylons.Count();

        int process = 0;
        
        List<List<float>> ParameterO = new List<List<float>>();


        foreach(var PylonSel in LowestPylons){

            namePylon.GetComponent<TextMeshProUGUI>().text = PylonSel.name;

            try{

                List<float> sps = new List<float>();

                // The record must have at least 14 parts, because indices 3 to 13 are read. A
                // shorter record, a missing second child or an unparsable number throws, and the
                // catch below handles it.
                List<string> tps = PylonSel.transform.GetChild(1).name.Split(';').ToList();
                ZcoordPilon.text = tps[3];
                widthPilon.text = tps[4];
                lengthPilon.text = tps[5];
                hightPilon.text = tps[6];
                thiknesPilon.text = tps[7];
                angleOfRotation.text = tps[8];
                numRebarX.text = tps[9];
                DiamRebarX.text = tps[10];
                DiamRebarTrans1.text = tps[11];
                StepTransRein1.text = tps[12];
                AxialForceInput.text = tps[13];


                float CutDiam = float.Parse(MinProcArm.text.Trim());
                // Dividing by 1000 turns a record width of 400 into 0.4.
                float WP = float.Parse(widthPilon.text.Trim())/1000;
                float LP = float.Parse(lengthPilon.text.Trim())/1000;


                // With BetonOptimOnOff on, both bounds for each dimension are pinned to the
                // record's length and width. With it off, the second dimension's bounds widen to
                // 0.2 and 3.0, and MinProcArm's value is passed in.
                if (BetonOptimOnOff.isOn){
                    OptimizeSection(20, 0.05f, 0.01f, 0.75f, LP, LP, WP, WP, 1);
                }else{
                    OptimizeSection(20, CutDiam, 0.70f, 0.75f, LP, LP, 0.2f, 3.0f, 1);
                }


                ApplyPylonParameters();

                // The fields are read again after the solve, so the entry holds whatever width and
                // length they contain now, not the record's values.
                sps.Add(float.Parse(widthPilon.text.Trim())/1000);
                sps.Add(float.Parse(lengthPilon.text.Trim())/1000);
                // The x and z positions form the key that matches upper pylons to this one.
                sps.Add(PylonSel.transform.position.x);
                sps.Add(PylonSel.transform.position.z);

                ParameterO.Add(sps);




            } catch {
                // A failure also marks every upper pylon at exactly the same x and z. No entry is
                // stored for this pylon, so those upper pylons are never re-solved.
                PylonSel.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;

                foreach(var PylonSel1 in UpperPylons){
                    if (PylonSel1.transform.position.x == PylonSel.transform.position.x && PylonSel1.transform.position.z == PylonSel.transform.position.z){
                        PylonSel1.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
                    }
                }

            }

            // Progress is reported before the increment. With 4 pylons, the values sent are 0,
            // 0.25, 0.5 and 0.75.
            LimitSlider.dcp(0, (float)process / AmountPylon);
            process++;

            // Yielding once per pylon lets the name and progress display update between solves.
            yield return new WaitForSeconds(0f);

        }

        new RebarCageBuilder();

        foreach(var PylonSel in UpperPylons){

            try{

                namePylon.GetComponent<TextMeshProUGUI>().text = PylonSel.name;
            
                // The match runs against every stored entry. If two lowest pylons share x and z,
                // the upper pylon is solved once for each of them.
                foreach(var TOA in ParameterO){
                    if(TOA[2]==PylonSel.transform.position.x && TOA[3]==PylonSel.transform.position.z){

                        try{

                            float wth = TOA[0];
                            float len = TOA[1];
                        
                            List<string> tps = PylonSel.transform.GetChild(1).name.Split(';').ToList();
                            ZcoordPilon.text = tps[3];
                            widthPilon.text = tps[4];
                            lengthPilon.text = tps[5];
                            hightPilon.text = tps[6];
                            thiknesPilon.text = tps[7];
                            angleOfRotation.text = tps[8];
                            numRebarX.text = tps[9];
                            DiamRebarX.text = tps[10];
                            DiamRebarTrans1.text = tps[11];
                            StepTransRein1.text = tps[12];
                            AxialForceInput.text = tps[13];


                            // Both bounds are pinned to the lower pylon's stored width and length.
                            // The last argument here is 0, where the lowest pass passes 1.
                            OptimizeSection(20, 0.05f, 0.00f, 0.75f, len, len, wth, wth, 0);

                            ApplyPylonParameters();


                        } catch {
                            // An inner failure marks only this upper pylon.
                            PylonSel.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
                        }

                    }
                }

            } catch {
            }

            LimitSlider.dcp(0, (float)process / AmountPylon);
            process++;

            yield return new WaitForSeconds(0.0000001f);
        }

        // The background is hidden only after both passes have run.
        SolverFon.SetActive(false);

        yield return new WaitForSeconds(0f);
    }


    /// <summary>
    /// Solves every pylon as SelectedToggle's lowest pass does with BetonOptimOnOff on, whatever
    /// the toggle says. It stores nothing and does not treat upper pylons differently.
    /// </summary>
    IEnumerator SelectedToggle0(){

        List<GameObject> AllPylons = new List<GameObject>();

        foreach (var PylonObj in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID)){
            if (PylonObj.name.Length > 12 && PylonObj.name.Length < 35 && PylonObj.name.Substring(0, 12) == BarKeys.StringTable.pz()){
                AllPylons.Add(PylonObj);
            }
        }

        int AmountPylon = AllPylons.Count();

        int process = 0;

        foreach (var PylonSel in AllPylons){

            namePylon.GetComponent<TextMeshProUGUI>().text = PylonSel.name;

            try{

                List<string> tps = PylonSel.transform.GetChild(1).name.Split(';').ToList();
                ZcoordPilon.text = tps[3];
                widthPilon.text = tps[4];
                lengthPilon.text = tps[5];
                hightPilon.text = tps[6];
                thiknesPilon.text = tps[7];
                angleOfRotation.text = tps[8];
                numRebarX.text = tps[9];
                DiamRebarX.text = tps[10];
                DiamRebarTrans1.text = tps[11];
                StepTransRein1.text = tps[12];
                AxialForceInput.text = tps[13];


                float CutDiam = float.Parse(MinProcArm.text.Trim());

                // The width and length are parsed straight from the record rather than read back
                // from the fields.
                float WP = float.Parse(tps[4].Trim())/1000;
                float LP = float.Parse(tps[5].Trim())/1000;
                

                // Whatever BetonOptimOnOff says, each pylon's section bounds are pinned to its own
                // width and length.
                OptimizeSection(20, 0.05f, 0.01f, 0.75f, LP, LP, WP, WP, 1);


                ApplyPylonParameters();



            } catch {
                // A failure here marks only this pylon, with no search for pylons above it.
                PylonSel.transform.GetChild(0).gameObject.GetComponent<MeshRenderer>().material = NoOptimalMat;
            }

            LimitSlider.dcp(0, (float)process / AmountPylon);
            process++;

            yield return new WaitForSeconds(0f);

        }

        SolverFon.SetActive(false);

        yield return new WaitForSeconds(0f);
    }

    /// <summary>
    /// The coroutine form of ModifiAllPilon. Its body stands as SelectedToggle, which also reads
    /// BetonOptimOnOff, as CityBuilder sets it before StartPlainOptimization.
    /// </summary>
    IEnumerator ModifiAllPilon_V2_ver2NoBeton()
    {
        // Handing back the iterator means none of SelectedToggle's code runs until the caller
        // starts it as a coroutine.
        return SelectedToggle();
    }

    /// <summary>
    /// The solver that StartSolve and RunSolverCheck start when BetonOptimOnOff is off: it waits
    /// for the next frame, so the solver background shows, then runs SelectedToggle, which solves
    /// the lowest pylons on their own records and gives the upper ones the section below.
    /// </summary>
    IEnumerator WaitNextFrameSolvePilon()
    {
        yield return null;
        // Unity runs a yielded IEnumerator as a nested coroutine, so this one ends only when
        // SelectedToggle does.
        yield return SelectedToggle();
    }

    /// <summary>
    /// The iterator of OptimizeConcreteRoutine, the run with concrete optimisation (BetonOptimOnOff
    /// on): step 0 waits for the next frame, step 1 hands on SelectedToggle, whose BetonOptimOnOff
    /// branch keeps each lowest pylon's section and optimises its bars.
    /// </summary>
    private sealed class OptimizeIterator : IEnumerator<object>, IEnumerator, System.IDisposable
    {
        private int state;
        private object current;
        public PylonBuilder Owner;

        /// <summary>
        /// Owner must be set before the second MoveNext call, or reading SelectedToggle from it
        /// fails.
        /// </summary>
        public OptimizeIterator(int state)
        {
            this.state = state;
        }

        void System.IDisposable.Dispose()
        {
        }

        /// <summary>
        /// The state machine moves 0 to 1 to 2. Step 0 yields null, which is one frame in Unity.
        /// Step 1 yields SelectedToggle's iterator for Unity to run nested. Any later call returns
        /// false and ends the run.
        /// </summary>
        bool IEnumerator.MoveNext()
        {
            switch (state)
            {
                case 0:
                    state = -1;
                    current = null;
                    state = 1;
                    return true;
                case 1:
                    state = -1;
                    current = Owner.SelectedToggle();
                    state = 2;
                    return true;
                default:
                    state = -1;
                    return false;
            }
        }

        object IEnumerator<object>.Current
        {
            get { return current; }
        }

        void IEnumerator.Reset()
        {
            // A finished run can't be restarted, so each run needs a new instance.
            throw new System.NotSupportedException();
        }

        object IEnumerator.Current
        {
            get { return current; }
        }
    }

}
