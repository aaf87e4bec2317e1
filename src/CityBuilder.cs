/*
 * Repeatedly builds a structural model from a randomly chosen save file, runs a fixed, timed
 * demonstration over it, then deletes it and starts again. Each loader picks a random file from
 * one folder under persistentDataPath. It deserializes a list of string lists through a binder
 * that admits only list and string types. BuildSequenceRoutine splits that list's
 * semicolon-separated records, reading index 0 as floors, 1 as walls, 2 as beams and 3 as
 * architectural walls, and hands their numbers to Factory. It then drives the camera, SmartCity,
 * optimization, calculator and selection components with waits in between and shows the step count
 * in Iter.
 */
using TMPro;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;

public class CityBuilder : MonoBehaviour
{
    /// <summary>
    /// Builds the floors, walls and beams, and provides the wall materials and the NameModel label.
    /// </summary>
    public ModelManager Factory;
    /// <summary>
    /// Used here only to move the camera to a top-down view between stages.
    /// </summary>
    public CameraFrameController LoadingIndicator;
    /// <summary>
    /// Selects objects inside a growing screen rectangle and deletes them at the end of each step.
    /// </summary>
    public SelectionManager ScrollPanel;

    /// <summary>
    /// Its concrete optimization toggle is switched on before StartPlainOptimization runs.
    /// </summary>
    public PylonBuilder OptimizationPanel;

    public TMP_InputField stepY;
    public TMP_InputField numY;

    public OrbitCameraController Orbit;

    /// <summary>
    /// Runs the analysis and owns Diagramma, whose value the routine steps through.
    /// </summary>
    public WallRebarGenerator SmartCity;
    /// <summary>
    /// Supplies the base plane and the object whose WireframeToggle is switched on and off.
    /// </summary>
    public ViewToggleController TransitionView;

    public PanelController InfoPanel;

    /// <summary>
    /// Hidden at the start of each step and shown only after Calculator.CalculateModel has run.
    /// </summary>
    public GameObject Speca;

    public RebarCalculator Calculator;

    /// <summary>
    /// Shows how many steps have finished.
    /// </summary>
    public TextMeshProUGUI Iter;

    // Допускаются только типы сохранённых списков строк
    private sealed class SavedListBinder : SerializationBinder
    {
        /// <summary>
        /// Limits what BinaryFormatter may create from a save file to these five types; any other
        /// type name in the stream aborts deserialization.
        /// </summary>
        private static readonly HashSet<Type> AllowedTypes = new HashSet<Type>
        {
            typeof(List<List<string>>),
            typeof(List<string>),
            typeof(List<string>[]),
            typeof(string),
            typeof(string[])
        };

        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the assembly-qualified name without throwing; an unknown type gives null
            // and reaches the exception, which the loader's catch logs.
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type != null && AllowedTypes.Contains(type))
            {
                return type;
            }
            throw new SerializationException("Недопустимый тип в файле: " + typeName);
        }
    }

    // Считывание данных из файла и сериализация
    private void LoadRandomLShapeSave(out List<List<string>> modifiedLines, out string nameModel)
    {
        // Путь к папке с файлами
        string folderPath = Path.Combine(Application.persistentDataPath, "MyDir", "Saves_L_shape");
        // Both outputs start null and stay null if the folder is missing or empty; the next four
        // loaders repeat these steps, each for its own folder.
        modifiedLines = null;
        nameModel = null;

        try
        {
            if (!Directory.Exists(folderPath))
            {
                Debug.LogError("Папка с файлами не найдена. Путь: " + folderPath);
                return;
            }

            string[] fileList = Directory.GetFiles(folderPath);
            if (fileList == null || fileList.Length == 0)
            {
                Debug.LogError("В папке нет файлов. Путь: " + folderPath);
                return;
            }

            System.Random random = new System.Random();
            int randomIndex = random.Next(0, fileList.Length);
            string randomFile = fileList[randomIndex];

            // The name is set before reading, so a failed deserialization leaves the caller with a
            // file name but null lines.
            nameModel = Path.GetFileName(randomFile);

            // Чтение и десериализация выбранного файла
            using (FileStream fileStream = new FileStream(randomFile, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedListBinder();
                // A root object of another allowed type, such as a plain string, makes this cast
                // throw, which is also caught and logged.
                modifiedLines = (List<List<string>>)formatter.Deserialize(fileStream);
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Ошибка при сериализации списка: " + ex.Message);
        }
    }


    private void LoadRandomLargeLShapeSave(out List<List<string>> modifiedLines, out string nameModel)
    {
        // Путь к папке с файлами
        string folderPath = Path.Combine(Application.persistentDataPath, "MyDir", "Saves_L_shape_large");
        // Same steps as the L-shape loader, reading from Saves_L_shape_large.
        modifiedLines = null;
        nameModel = null;

        try
        {
            if (!Directory.Exists(folderPath))
            {
                Debug.LogError("Папка с файлами не найдена. Путь: " + folderPath);
                return;
            }

            string[] fileList = Directory.GetFiles(folderPath);
            if (fileList == null || fileList.Length == 0)
            {
                Debug.LogError("В папке нет файлов. Путь: " + folderPath);
                return;
            }

            System.Random random = new System.Random();
            int randomIndex = random.Next(0, fileList.Length);
            string randomFile = fileList[randomIndex];

            nameModel = Path.GetFileName(randomFile);

            // Чтение и десериализация выбранного файла
            using (FileStream fileStream = new FileStream(randomFile, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedListBinder();
                modifiedLines = (List<List<string>>)formatter.Deserialize(fileStream);
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Ошибка при сериализации списка: " + ex.Message);
        }
    }

    private void LoadRandomWallsSave(out List<List<string>> modifiedLines, out string nameModel)
    {
        // Путь к папке с файлами
        string folderPath = Path.Combine(Application.persistentDataPath, "MyDir", "Saves_walls");
        // Same steps as the L-shape loader, reading from Saves_walls.
        modifiedLines = null;
        nameModel = null;

        try
        {
            if (!Directory.Exists(folderPath))
            {
                Debug.LogError("Папка с файлами не найдена. Путь: " + folderPath);
                return;
            }

            string[] fileList = Directory.GetFiles(folderPath);
            if (fileList == null || fileList.Length == 0)
            {
                Debug.LogError("В папке нет файлов. Путь: " + folderPath);
                return;
            }

            System.Random random = new System.Random();
            int randomIndex = random.Next(0, fileList.Length);
            string randomFile = fileList[randomIndex];

            nameModel = Path.GetFileName(randomFile);

            // Чтение и десериализация выбранного файла
            using (FileStream fileStream = new FileStream(randomFile, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedListBinder();
                modifiedLines = (List<List<string>>)formatter.Deserialize(fileStream);
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Ошибка при сериализации списка: " + ex.Message);
        }
    }
    private void LoadRandomTShapeSave(out List<List<string>> modifiedLines, out string nameModel)
    {
        // Путь к папке с файлами
        string folderPath = Path.Combine(Application.persistentDataPath, "MyDir", "Saves_T_shape");
        // Same steps as the L-shape loader, reading from Saves_T_shape.
        modifiedLines = null;
        nameModel = null;

        try
        {
            if (!Directory.Exists(folderPath))
            {
                Debug.LogError("Папка с файлами не найдена. Путь: " + folderPath);
                return;
            }

            string[] fileList = Directory.GetFiles(folderPath);
            if (fileList == null || fileList.Length == 0)
            {
                Debug.LogError("В папке нет файлов. Путь: " + folderPath);
                return;
            }

            System.Random random = new System.Random();
            int randomIndex = random.Next(0, fileList.Length);
            string randomFile = fileList[randomIndex];

            nameModel = Path.GetFileName(randomFile);

            // Чтение и десериализация выбранного файла
            using (FileStream fileStream = new FileStream(randomFile, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedListBinder();
                modifiedLines = (List<List<string>>)formatter.Deserialize(fileStream);
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Ошибка при сериализации списка: " + ex.Message);
        }
    }


    // Считывание данных из файла и сериализация
    private void LoadRandomSave(out List<List<string>> modifiedLines, out string nameModel)
    {
        // Путь к папке с файлами
        string folderPath = Path.Combine(Application.persistentDataPath, "MyDir", "Saves");
        // BuildSequenceRoutine reads its models through this loader, which uses the plain Saves
        // folder.
        modifiedLines = null;
        nameModel = null;

        try
        {
            // Проверка существования папки
            if (!Directory.Exists(folderPath))
            {
                Debug.LogError("Папка с файлами не найдена. Путь: " + folderPath);
                return;
            }

            // Получение списка файлов в папке
            string[] fileList = Directory.GetFiles(folderPath);
            if (fileList == null || fileList.Length == 0)
            {
                Debug.LogError("В папке нет файлов. Путь: " + folderPath);
                return;
            }

            // Выбор случайного файла из списка
            System.Random random = new System.Random();
            // The upper bound is exclusive, so every top-level file in the folder, whatever its
            // extension, has an equal chance.
            int randomIndex = random.Next(0, fileList.Length);
            string randomFile = fileList[randomIndex];
            nameModel = Path.GetFileName(randomFile);

            // Чтение и десериализация выбранного файла
            using (FileStream fileStream = new FileStream(randomFile, FileMode.Open))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Binder = new SavedListBinder();
                modifiedLines = (List<List<string>>)formatter.Deserialize(fileStream);
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Ошибка при сериализации списка: " + ex.Message);
        }
    }

    public void StartAI()
    {
        // Each call starts another independent BuildSequenceRoutine; one already running is not
        // stopped, so two calls run two loops side by side.
        StartCoroutine(BuildSequenceRoutine());
    }


    public void RestartBuildSequence()
    {
        // Starts the same routine as StartAI, with the same effect on an already running loop.
        StartCoroutine(BuildSequenceRoutine());
    }

    IEnumerator BuildSequenceRoutine()
    {
        // Each pass waits about 29 seconds in total, so 100000 steps keep this running for roughly
        // 34 days.
        for (int step = 0; step < 100000; step++)
        {
            Speca.SetActive(false);

            // Список данных из файла и десериализация
            List<List<string>> modifiedLines = new List<List<string>>();
            string nameModel = "0";
            // The placeholder values are overwritten. After a failed load modifiedLines is null,
            // so the first index in each section throws inside its try. Every section is then
            // skipped, but the timed stages still run.
            LoadRandomSave(out modifiedLines, out nameModel);

            // Перекрытия
            try
            {
                // Each section has its own empty catch, so a bad record stops only the rest of
                // that section, and items already built stay in the scene.
                for (int i = 0; i < modifiedLines[0].Count; i++)
                {
                    List<string> list = modifiedLines[0][i].Split(';').ToList();

                    string n = list[0];
                    // Values are divided by 1000 before use, e.g. 3000 becomes 3. float.Parse
                    // follows the current culture's number format.
                    float level = float.Parse(list[1].Trim()) / 1000;
                    float thic = float.Parse(list[2].Trim()) / 1000;

                    List<GameObject> points = new List<GameObject>();
                    int index = 0;
                    // A record is name;level;thickness, then x;z pairs, then at least one trailing
                    // field. With 10 fields, (10-4)/2 = 3 points are read from fields 3 to 8, and
                    // field 9 is ignored.
                    for (int p = 0; p < (list.Count - 4) / 2; p++)
                    {
                        float x = float.Parse(list[index + 3].Trim()) / 1000;
                        float z = float.Parse(list[index + 4].Trim()) / 1000;
                        index += 2;

                        GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                        point.name = "Point";
                        point.transform.position = new Vector3(x, level, z);
                        points.Add(point);
                        // Destroy takes effect only at the end of the frame, so the spheres still
                        // exist when CreateFloorPolygonFromObjects reads them below.
                        Destroy(point);
                    }

                    GameObject floor = Factory.CreateFloorPolygonFromObjects(points, thic, n);
                    // An empty child named with the raw record keeps the source line on the built
                    // object.
                    GameObject data = new GameObject();
                    data.transform.parent = floor.transform;
                    data.name = modifiedLines[0][i];
                }
            }
            catch { }

            // Стены
            try
            {
                for (int i = 0; i < modifiedLines[1].Count; i++)
                {
                    List<string> list = modifiedLines[1][i].Split(';').ToList();

                    string n = list[0];
                    float level = float.Parse(list[1].Trim()) / 1000;
                    float thic = float.Parse(list[2].Trim()) / 1000;
                    float height = float.Parse(list[3].Trim()) / 1000;
                    // A wall record is name;level;thickness;height;x1;z1;x2;z2, and both ends are
                    // placed at the record's level.
                    Vector3 start = new Vector3(float.Parse(list[4].Trim()) / 1000, level, float.Parse(list[5].Trim()) / 1000);
                    Vector3 end = new Vector3(float.Parse(list[6].Trim()) / 1000, level, float.Parse(list[7].Trim()) / 1000);

                    GameObject wall = Factory.CreateWallBetween(start, end, level, height, thic, n, Factory.WallMat);
                    GameObject data = new GameObject();
                    data.transform.parent = wall.transform;
                    data.name = modifiedLines[1][i];
                }
            }
            catch { }

            // Архитектурные стены
            try
            {
                for (int i = 0; i < modifiedLines[3].Count; i++)
                {
                    List<string> list = modifiedLines[3][i].Split(';').ToList();

                    string n = list[0];
                    float level = float.Parse(list[1].Trim()) / 1000;
                    float thic = float.Parse(list[2].Trim()) / 1000;
                    float height = float.Parse(list[3].Trim()) / 1000;
                    Vector3 start = new Vector3(float.Parse(list[4].Trim()) / 1000, level, float.Parse(list[5].Trim()) / 1000);
                    Vector3 end = new Vector3(float.Parse(list[6].Trim()) / 1000, level, float.Parse(list[7].Trim()) / 1000);

                    // Same layout as the walls above, built with the architectural material.
                    GameObject wall = Factory.CreateWallBetween(start, end, level, height, thic, n, Factory.WallArchMat);
                    GameObject data = new GameObject();
                    data.transform.parent = wall.transform;
                    data.name = modifiedLines[3][i];
                }
            }
            catch { }

            // Yields at least one frame before the camera is moved.
            yield return new WaitForSeconds(0.01f);

            // Камера сверху
            LoadingIndicator.FocusTopDownView();
            yield return new WaitForSeconds(1f);

            // Балки
            try
            {
                // Общий перебор элементов
                for (int i = 0; i < modifiedLines[2].Count; i++)
                {
                    // Каждый элемент считаем списком, вариант предобработки
                    List<string> list = modifiedLines[2][i].Split(';').ToList();

                    string n = list[0];
                    float bot = float.Parse(list[1].Trim()) / 1000;
                    float thic = float.Parse(list[2].Trim()) / 1000;
                    float topMerge = float.Parse(list[3].Trim()) / 1000;
                    float topLeftMerge = float.Parse(list[4].Trim()) / 1000;
                    float topRightMerge = float.Parse(list[5].Trim()) / 1000;
                    float botMerge = float.Parse(list[6].Trim()) / 1000;
                    float botLeftMerge = float.Parse(list[7].Trim()) / 1000;
                    // Fields 8, 9 and 13 are passed on as read, without the division by 1000
                    // applied to the others. A record needs at least 14 fields, or the indexing
                    // throws.
                    float botRightMerge = float.Parse(list[8].Trim());
                    float loadPunch = float.Parse(list[9].Trim());
                    float middlePunch = float.Parse(list[10].Trim()) / 1000;
                    float beetwenleftPunch = float.Parse(list[11].Trim()) / 1000;
                    float beetwenrightPunch = float.Parse(list[12].Trim()) / 1000;
                    float choosenLoad = float.Parse(list[13].Trim());

                    // The file name is shown after this loop inside the same try, so a failing
                    // beam record leaves the label showing the previous name.
                    Factory.CreateBeamWithRebar(n, bot, thic, topMerge, topLeftMerge, topRightMerge, botMerge, botLeftMerge, botRightMerge, loadPunch, middlePunch, beetwenleftPunch, beetwenrightPunch, choosenLoad);


                }


                // Работа с именем файла
                Factory.NameModel.GetComponent<TextMeshProUGUI>().text = nameModel;
            }
            catch
            {
            }

            yield return new WaitForSeconds(0.01f);

            // Камера сверху
            LoadingIndicator.FocusTopDownView();
            yield return new WaitForSeconds(1f);


            // Runs once floors, walls and beams have been created and the camera has been reset.
            SmartCity.RunSmartCity();

            yield return new WaitForSeconds(0.001f);

            Orbit.StartOrbit();

            // Сетка бетона
            try
            {
                // The toggle is set before the run starts, and any failure here is ignored so the
                // demonstration continues.
                OptimizationPanel.BetonOptimOnOff.isOn = true;
                OptimizationPanel.StartPlainOptimization();
            }
            catch { }

            yield return new WaitForSeconds(1f);

            // Diagramma is stepped through 1, 5, 6, 7 and 8, each held for two or three seconds,
            // then reset to 0.
            SmartCity.Diagramma.value = 1;

            yield return new WaitForSeconds(2f);

            SmartCity.Diagramma.value = 5;

            yield return new WaitForSeconds(2f);

            SmartCity.Diagramma.value = 6;

            yield return new WaitForSeconds(2f);

            SmartCity.Diagramma.value = 7;

            yield return new WaitForSeconds(2f);

            SmartCity.Diagramma.value = 8;

            yield return new WaitForSeconds(3f);

            SmartCity.Diagramma.value = 0;

            // Скрыть базовую плоскость
            TransitionView.BasePlane.SetActive(false);

            // Включить каркасный вид
            TransitionView.ViewTarget.GetComponent<WireframeToggle>().enabled = true;



            // The model stays in wireframe with the base plane hidden for eleven seconds before
            // the calculation.
            yield return new WaitForSeconds(11f);

            // Расчёт модели и показ спецификации
            Calculator.CalculateModel();
            Speca.SetActive(true);


            yield return new WaitForSeconds(2f);


            // Камера сверху
            LoadingIndicator.FocusTopDownView();
            // The 0.001 and 0.01 s waits each amount to at least one frame.
            yield return new WaitForSeconds(0.001f);

            yield return new WaitForSeconds(0.01f);
            InfoPanel.HideInfoPanel();




            for (int nn = 1; nn < 21; nn++)
            {
                yield return new WaitForSeconds(0.05f);

                // The rectangle grows from the origin in 20 steps of 256 by 72, from 256×72 up to
                // 5120×1440, over about one second.
                ScrollPanel.SelectInRect(new Vector2(0f, 0f), new Vector2(256f * nn, 72f * nn));
            }

            yield return new WaitForSeconds(0.01f);

            // Deletes whatever the growing rectangle selected before the next step builds a new
            // model.
            ScrollPanel.DestroySelectedDeep();

            yield return new WaitForSeconds(1f);

            // Вернуть базовую плоскость
            TransitionView.BasePlane.SetActive(true);
            // Restores the base plane and normal shading so the next step starts from the same
            // view as this one.
            TransitionView.ViewTarget.GetComponent<WireframeToggle>().enabled = false;

            // Shows the number of completed steps, e.g. 1 after the first pass.
            Iter.text = (step + 1).ToString();
        }
    }
}
