/*
 * Runs a batch search for pylon layouts on the single slab in the scene and writes each variant to
 * disk. One of three public entry points starts SimulationRoutine. The routine gathers walls and
 * the slab by name prefix and builds a cube template. It hands that template and the slab outline
 * to a PilonPlacer2 component. Then, for each requested iteration, it places pylons, runs the
 * FemNetController analysis, reads the total deflection, optionally takes a screenshot, and saves
 * the ModelManager part list under a name that starts with that total. The language index loaded
 * in Start picks which message set the alerts use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using ExcelDataReader;
using System.IO;
using TMPro;
using UnityEngine.UI;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


public class PylonController : MonoBehaviour
{
    /// <summary>
    /// Selects the message set: 0 and 1 each have their own strings, and any other value shows no
    /// alert at all. It is set only in Start.
    /// </summary>
    int language;

    public GameObject InfoPanel;//панелька с информацией об авариях

    public TextMeshProUGUI timer;//таймер для времени проектирования
    public TextMeshProUGUI FilePath;//путь до папки сохранения
    public TextMeshProUGUI FileName;//имя файла
    public TextMeshProUGUI SummaryPokazatel; //суммарная сумма прогиба

    public Material PylonMat;//материал для визуализации пилонов

    //генератор
    public Slider PilonProlet; //проверка пролета над отверстиями
    public Slider Tolerance; //допуск на смещение
    public Slider StepGen; //шаг генератора
    public TMP_InputField PilonA; // первая сторона пилона
    public TMP_InputField PilonB; //вторая сторона пилона
    public TMP_InputField NumIteration; //количество итераций

    public ModelManager Results;//сохраняет transform и имена конструкций в файл

    public FemNetController Network;//расчет напряженно-деформированного состояния

    public PanelController PanerControl; //скриншот

    public Toggle СScrenShot; //чекбокс для выключения/включения скриншота

    public Button ButtonLoad; //кнопка запуска в работу

    public Image progressBar;

    /// <summary>
    /// The run starts only when the progress bar is green. Otherwise an unlicensed check returns
    /// silently, and a licensed one shows an alert in the current language and returns without
    /// running.
    /// </summary>
    public void Generator()//запуск генератора
    {
        if (progressBar.color != Color.green)
        {
            if (LicenseGate.IsLicensed() == false)
            { return; }

            CameraController alert = new CameraController();

            if (language == 0)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.vl(), 5000)); //папап
            }

            if (language == 1)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.vm(), 5000)); //папап
            }

            return;
        }

        else
        {
            StartCoroutine(SimulationRoutine());
        }
    }

    /// <summary>
    /// Any exception from the float.Parse or int.Parse calls on UI text ends this coroutine at that
    /// point.
    /// </summary>
    private IEnumerator SimulationRoutine()
    {
        System.DateTime start = System.DateTime.UtcNow;
        Network.ClearFemNet();

        // Получаем все объекты на сцене
        List<GameObject> fix = new List<GameObject>();
        List<GameObject> axos = new List<GameObject>();

        // Architectural walls (fix) and bearing walls (axos) are picked by the first 12 characters
        // of the name. Only names of 12 to 39 characters are checked, which also keeps
        // Substring(0, 12) in range.
        foreach (GameObject fixigh in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (fixigh.name.Length < 40 && fixigh.name.Length > 11)
            {
                if (fixigh.name.Substring(0, 12) == BarKeys.StringTable.dzq())
                {
                    fix.Add(fixigh);
                }

                if (fixigh.name.Substring(0, 12) == BarKeys.StringTable.qb())
                {
                    axos.Add(fixigh);
                }
            }
        }

        List<GameObject> GOBearing = new List<GameObject>();

        // A second pass collects walls with a third prefix. They go into axos, so the placer
        // receives them as bearing walls, and also into GOBearing, which is passed to
        // DestroyUnlistedPilons after each iteration.
        foreach (GameObject Axo in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            if (Axo.name.Length < 40 && Axo.name.Length > 11)
            {
                if (Axo.name.Substring(0, 12) == BarKeys.StringTable.pz())
                {

                    GOBearing.Add(Axo);
                    axos.Add(Axo);
                }
            }
        }

        List<GameObject> apl = new List<GameObject>();

        foreach (GameObject plitas in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // The lower bound is stricter here: a slab name must be 13 to 39 characters, so a name
            // that is exactly the 12-character prefix is not found.
            if (plitas.name.Length > 12 && plitas.name.Length < 40)
            {
                if (plitas.name.Substring(0, 12) == BarKeys.StringTable.pm())
                {
                    apl.Add(plitas);
                }
            }
        }

        // These checks run before the button is disabled, so a failed check leaves it usable. They
        // require exactly one slab, at least three architectural walls, and a save path different
        // from the fixed string.
        if (apl.Count != 1) { CameraController alert = new CameraController(); if (language == 0) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqm(), 5000)); }; if (language == 1) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqn(), 5000)); }; yield break; }
        if (fix.Count < 3) { CameraController alert = new CameraController(); if (language == 0) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqo(), 5000)); }; if (language == 1) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqp(), 5000)); }; yield break; }
        if (FilePath.text == BarKeys.StringTable.dbi())
        { CameraController alert = new CameraController(); if (language == 0) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqq(), 5000)); }; if (language == 1) { StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqr(), 5000)); }; yield break; }
        ButtonLoad.interactable = false;

        //Генератор на плиту

        string[] ab = apl[0].transform.GetChild(0).gameObject.name.Split(';');
        List<string> alfab = ab.ToList();

        List<Vector3> SlabPoints = new List<Vector3>();

        int id = 0;
        // The slab's first child stores its outline in its name as semicolon-separated fields.
        // Coordinates start at field 3 and come in x, z pairs scaled down by 1000. With 10 fields,
        // the loop runs (10 - 4) / 2 = 3 times and reads fields 3-4, 5-6 and 7-8.
        for (int i = 0; i < (alfab.Count - 4) / 2; i++)
        {
            float x = float.Parse(alfab[id + 3].Trim()) / 1000;
            float z = float.Parse(alfab[id + 4].Trim()) / 1000;
            id = id + 2;

            SlabPoints.Add(new Vector3(x, 0, z));
        }


        // The template pylon is a 0.15 x 3 x 0.15 cube at the origin. It stays in the scene for
        // the whole run and is removed after the loop because it carries the name searched there.
        GameObject PilonPrefab = GameObject.CreatePrimitive(PrimitiveType.Cube);
        PilonPrefab.name = BarKeys.StringTable.dyf();
        PilonPrefab.transform.position = new Vector3(0f, 0f, 0f);
        PilonPrefab.transform.localScale = new Vector3(0.15f, 3f, 0.15f);
        PilonPrefab.GetComponent<Renderer>().material = PylonMat;

        // A new PilonPlacer2 is added to this GameObject on each run, and the wall lists and slab
        // points are handed to it before any placement.
        PilonPlacer2 phg = gameObject.AddComponent<PilonPlacer2>();
        phg.pilonPrefab = PilonPrefab;
        phg.architecturalWalls = fix;
        phg.bearingWalls = axos;
        phg.slabPoints = SlabPoints;

        phg.desiredDistance = PilonProlet.value; //проверка на пролет между стенами
        phg.tolerancePercent = Tolerance.value; //допуск на смещение
        phg.step = StepGen.value; //шаг генератора
        phg.pilonThickness = float.Parse(PilonA.text.Trim()) / 1000 ;
        phg.pilonLength = float.Parse(PilonB.text.Trim()) / 1000;

        // NumIteration is parsed again on every loop check. Zero or a negative value skips the
        // loop and goes straight to cleanup.
        for (int i = 0; i < int.Parse(NumIteration.text.Trim()); i++)
        {
            yield return new WaitForSeconds(0.00001f);
            // Parameters are reread every iteration, so slider or field changes made during the
            // run apply from the next placement on.
            phg.desiredDistance = PilonProlet.value; //проверка на пролет между стенами
            phg.tolerancePercent = Tolerance.value; //допуск на смещение
            phg.step = StepGen.value; //шаг генератора
            phg.pilonThickness = float.Parse(PilonA.text.Trim()) / 1000;
            phg.pilonLength = float.Parse(PilonB.text.Trim()) / 1000;
            phg.Builder = Results;
            phg.RunPlacement();

            Network.FEMnetData1();
            yield return new WaitForSeconds(0.0000001f);
            // Summary is read after FEMnetData1 and a yield, and before ClearFemNet resets the
            // analysis for the next layout.
            float summaP = Network.Summary; // Суммарный прогиб

            if (СScrenShot.isOn)
            {
                PanerControl.CaptureScreenShot();
            } //скриншот

            yield return new WaitForSeconds(0.0000001f);
            Network.ClearFemNet(); //очищаем расчетную схему

            yield return new WaitForSeconds(0.00001f);
            //Трансформа и имена
            List<List<string>> HYU = Results.CollectPartNames();
            // The file name is the total deflection, a fixed separator and the user's file name.
            // Two iterations with equal totals therefore produce the same name.
            Results.WriteSerializedFileNamed(FilePath.text, summaP.ToString() + BarKeys.StringTable.dyv() + FileName.text, HYU);

            yield return new WaitForSeconds(0.1f); // делаем задержку между итерациями
            // This runs after saving, so the saved part list still includes this iteration's
            // pylons. GOBearing is passed as the list argument.
            phg.DestroyUnlistedPilons(GOBearing);

            // Because i starts at 0, this memory cleanup runs after iterations 10, 20, 30 and so
            // on.
            if ((i + 1) % 10 == 0)//после каждой десятой итерации очищаем удаленные объекты в памяти
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }

            yield return null;

            //выводим состояние конвейера в процентах
            int Vvetemua = (i * 100) / int.Parse(NumIteration.text.Trim());
            ButtonLoad.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = Vvetemua.ToString() + BarKeys.StringTable.fqs();
        }

        //удаляем пилон из сцены
        foreach (GameObject Pilon in FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
        {
            // Destroys every active object named like the template, including the template itself.
            if (Pilon.name == BarKeys.StringTable.dyf()) { Destroy(Pilon); }
        }

        // Called once, after all variants are written, with the same folder and file name used for
        // those files.
        Results.PruneDatedArchives(FilePath.text, FileName.text); //конфиг

        System.DateTime stop = System.DateTime.UtcNow;
        // Elapsed time is truncated to whole seconds, so 12.9 s shows as 12.
        timer.text = ((int)(stop - start).TotalSeconds).ToString() + BarKeys.StringTable.fqt();//засекаем таймер

        Resources.UnloadUnusedAssets();//чистим мусор в памяти

        // The button is re-enabled only here, at the end of a run that passed the checks.
        ButtonLoad.interactable = true;
        ButtonLoad.transform.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.fqu();

    }


    /// <summary>
    /// Uses the same gate as Generator with its own message strings, and on a green bar starts the
    /// same SimulationRoutine.
    /// </summary>
    public void GenerateSecondary()//запуск генератора
    {
        if (progressBar.color != Color.green)
        {
            if (LicenseGate.IsLicensed() == false)
            { return; }

            CameraController alert = new CameraController();

            if (language == 0)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqv(), -8659)); //папап
            }

            if (language == 1)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqw(), -8318)); //папап
            }

            return;
        }

        else
        {
            StartCoroutine(SimulationRoutine());
        }
    }

    /// <summary>
    /// Reads the language index from a binary file under persistentDataPath. File.Open throws if
    /// the file is missing, and the binder rejects any type other than int[]; in either case
    /// language keeps its default of 0.
    /// </summary>
    void Start()//считываем стартовые настройки
    {
        //Языковая версия
        int[] Languege = new int[1];

        FileStream langfile = File.Open(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);
        BinaryFormatter bf = new BinaryFormatter();
        bf.Binder = new LanguageBinder();
        Languege = (int[])bf.Deserialize(langfile);
        langfile.Close();
        language = Languege[0];
    }

    /// <summary>
    /// Uses the same gate as Generator with its own message strings, and on a green bar starts the
    /// same SimulationRoutine.
    /// </summary>
    public void GenerateTertiary()
    {
        if (progressBar.color != Color.green)
        {
            if (LicenseGate.IsLicensed() == false)
            { return; }

            CameraController alert = new CameraController();

            if (language == 0)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fqz(), -2854)); //папап
            }

            if (language == 1)
            {
                StartCoroutine(alert.ShowMessage(InfoPanel, BarKeys.StringTable.fra(), 6942)); //папап
            }

            return;
        }

        else
        {
            StartCoroutine(SimulationRoutine());
        }
    }

    /// <summary>
    /// Restricts deserialization to int[]: any other type name in the stream raises a
    /// SerializationException carrying that name.
    /// </summary>
    private sealed class LanguageBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(int[]).FullName) { return typeof(int[]); }
            throw new SerializationException(typeName);
        }
    }
}
