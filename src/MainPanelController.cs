/*
 * Drives the user interface through public methods with no arguments. Most of them hide the two
 * main panels and show one tool panel, or do the reverse. Some move or rotate panels by fixed
 * amounts, and the rest work with files under Application.persistentDataPath. The list builders
 * read a folder of .gm or .png files, rename the children of a template RawImage to the file name
 * plus a 1-based index, and put one copy per file into a container found by name among active
 * scene objects. SaveAnchorsToFile gathers scene spheres and lines by name prefix into 31 float
 * lists and writes them with BinaryFormatter. LoadAnchorsFromFile and LoadStats read such a file
 * back through SavedModelBinder and recreate the objects, and LoadStats gives them the prefixes
 * the saver looks for.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Unity serializes the public fields, so they are set in the Inspector; nothing here assigns them.
/// No method checks a reference for null, so an unassigned panel makes the first method that
/// touches it throw.
/// </summary>
public class MainPanelController : MonoBehaviour
{
    /// <summary>
    /// Holds the sphere most recently created by LoadAnchorsFromFile or LoadStats. Each new sphere
    /// overwrites it, so after a load it refers only to the last one created.
    /// </summary>
    GameObject _pilonAnchor;
    /// <summary>
    /// These materials are shared by every anchor sphere a load creates. The loaders set
    /// PilonAnchorMat's colour to green and PlaneAnchorMat's to red on the material object itself.
    /// The change therefore shows on every renderer using that material, not only on the spheres
    /// just made. The wall and arch wall materials keep whatever colour they already have.
    /// </summary>
    public Material PlaneAnchorMat;
    public Material PilonAnchorMat;
    public Material WallAnchorMat;
    public Material ArchWallAnchorMat;

    /// <summary>
    /// MainGeometryPanel and MainAnaliticPanel are hidden together whenever a tool panel opens and
    /// shown together by the Return methods. Only the Move methods change their position.
    /// </summary>
    public GameObject MainGeometryPanel;
    /// <summary>
    /// Each Move method that shifts MainGeometryPanel activates exactly one of MainClose and
    /// MainOpen, so the two buttons alternate as the panel is moved one way or the other.
    /// </summary>
    public GameObject MainClose;
    public GameObject MainOpen;
    public GameObject PlanePanel;
    public GameObject PilonPanel;
    public GameObject WallPanel;
    public GameObject PlateAnalysePanel;
    public GameObject ArchWallPanel;


    public GameObject MainAnaliticPanel;
    /// <summary>
    /// AnaliticClose and AnaliticOpen are swapped by the MoveAnaliticPanel methods in the same way
    /// that MainClose and MainOpen are for the geometry panel.
    /// </summary>
    public GameObject AnaliticClose;
    public GameObject AnaliticOpen;


    public GameObject VoronoyPanel;

    public GameObject OptimizePanel;

    public GameObject EffectivPanel;

    public GameObject OptionsPanel;
    public GameObject ManualSolverPanel;

    //Секция ввода изображения
    public GameObject PhotoButton;
    /// <summary>
    /// LoadButton, PhotoButton, CameraDisplay and LoadDXF are shown together by the ShowCamera
    /// methods. The reset and return methods hide them together, and the gallery and DXF loaders
    /// also hide them.
    /// </summary>
    public GameObject LoadButton;
    public GameObject CameraDisplay;

    //Секция ввода DXF
    public GameObject LoadDXF;
    public GameObject LoadDXFPanel;

    //Секция загрузки изображений
    public GameObject GallaryPanelUI;
    /// <summary>
    /// A scene RawImage used as the template for gallery thumbnails. LoadGalleryImages and
    /// LoadGalleryFromDisk write each file's texture and child names onto it before copying it into
    /// GallaryPanel. It therefore keeps the last listed file's texture and names afterwards.
    /// </summary>
    public RawImage ImageGallery;
    public Transform GallaryPanel;

    //Секция загрузки моделей
    public GameObject LoadPanelUI;
    public GameObject SavePanelUI;
    /// <summary>
    /// The ReturnMainClear methods destroy every child of this transform when the load panel
    /// closes. The loaders themselves add children to containers found by name, not to this
    /// reference.
    /// </summary>
    public Transform LoadPanel;
    /// <summary>
    /// SaveAnchorsToFile reads the Text component of this object, not an InputField, and uses it as
    /// the model file name without its extension.
    /// </summary>
    public GameObject SaveInputField;
    //Дополнительная панель
    public GameObject SecondPanelUI;
    public GameObject OpenSecondPanelUI;

    public GameObject Scale;
    //Блок масштаб чертежа
    public InputField InputScaleValue;


    //Блок DXFFile
    public GameObject SaveDXFPanelUI;

    //Блок сцены Прометей
    public GameObject PrometeyScene;

    //Блок пилон прост. геом.
    public GameObject Diagramma;
    public GameObject PilonGenPanel;

    //Конструктор
    public GameObject Constructor;

    public LineDrawer COPP;

    /// <summary>
    /// RescaleFromInputScale, RescaleWallFromInput and RescaleDimensionsFromInput parse this text
    /// as the factor they multiply image scales by.
    /// </summary>
    public InputField RescalePic;
    /// <summary>
    /// The Read and NameOfModel methods overwrite this field with text copied from a label found by
    /// name.
    /// </summary>
    public InputField ReportName;
    public GameObject CoastPanel;
    public GameObject FonPanel;

    /// <summary>
    /// Limits what BinaryFormatter may rebuild from a .gm file to the types a saved model is made
    /// of. Any other type named in the stream stops deserialization with an exception.
    /// </summary>
    sealed class SavedModelBinder : SerializationBinder
    {
        /// <summary>
        /// A saved model is a List&lt;List&lt;float&gt;&gt;. BinaryFormatter writes a List&lt;T&gt;
        /// together with its backing array, which is why List&lt;float&gt;[] and float[] appear
        /// beside the two list types.
        /// </summary>
        static readonly Type[] _allowedTypes =
        {
            typeof(List<List<float>>),
            typeof(List<float>),
            typeof(List<float>[]),
            typeof(float[])
        };

        /// <summary>
        /// The formatter calls this for each type recorded in the stream. Returning a Type lets it
        /// go on; throwing aborts the whole Deserialize call, so a partly built object never
        /// reaches the caller.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // The type is resolved from the assembly-qualified name the stream records. An unknown
            // name gives null and falls through to the throw.
            Type resolved = Type.GetType(typeName + ", " + assemblyName);
            // The check compares exact Type objects, so a derived or differently parameterised
            // type is rejected even when it is similar to an allowed one.
            if (resolved != null && Array.IndexOf(_allowedTypes, resolved) >= 0)
            {
                return resolved;
            }
            // Rejection surfaces in LoadAnchorsFromFile and LoadStats as a SerializationException
            // from Deserialize. Those methods do not catch it, so nothing is drawn for that file.
            throw new SerializationException("Unexpected type in saved model: " + typeName);
        }
    }

    public void ReadReportName()
    {
        // GameObject.Find searches only active objects. If no active object has this name, or it
        // has no Text component, the call throws and ReportName stays unchanged.
        ReportName.text = GameObject.Find("отчет название").gameObject.GetComponent<Text>().text;
    }

    /// <summary>
    /// HidePrometeyScene and the other HidePrometey methods deactivate this same object again.
    /// </summary>
    public void ShowPrometeyScene()
    {
        //Активация сцены Прометей.

        PrometeyScene.SetActive(true);
    }

    /// <summary>
    /// Has the same effect as ReturnMainFromVoronoy and the other ReturnMain…Voronoy methods: it
    /// shows both main panels and hides the Voronoy panel.
    /// </summary>
    public void ShowMainAndAnaliticHideVoronoy()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        VoronoyPanel.SetActive(false);
    }

    /// <summary>
    /// Only hides the button that opens the second panel; SecondPanelUI is left as it is.
    /// </summary>
    public void CloseOpenSecondPanel()
    {

        OpenSecondPanelUI.SetActive(false);
    }

    /// <summary>
    /// ShowOptimizeFromMainPanel, ShowOptimizeFromMainView and ShowOptimizeSession do the same
    /// thing. ReturnMainFromOptimize and its variants undo it.
    /// </summary>
    public void ShowOptimizeFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptimizePanel.SetActive(true);
    }

    public void ShowWallFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        WallPanel.SetActive(true);
    }

    /// <summary>
    /// The coast panel opens while the opener row is hidden. HideCoastPanel closes the coast panel
    /// but does not bring that row back.
    /// </summary>
    public void ShowCoastFromSecond()
    {
        CoastPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(false);
    }



    /// <summary>
    /// Opens the load panel and adds one thumbnail per .gm file in MassiveOfSavedModels to the
    /// active object named "LoadPanelContent". Children already there are kept. A second call
    /// therefore adds a second set of thumbnails unless a ReturnMainClear method ran in between.
    /// </summary>
    public void LoadPilonModelsFromFolder()
    {
        LoadPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);

        // DirectoryInfo.GetFiles throws DirectoryNotFoundException if the folder does not exist
        // yet. SaveAnchorsToFile is the method that creates it.
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            // The search runs again for each file and sees only active objects. The load panel
            // activated above must therefore contain an active "LoadPanelContent", or no file gets
            // a thumbnail.
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "LoadPanelContent")
                {
                    //устройство миниетюер моделей
                    byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/MassiveOfSavedModels/" + f.Name);
                    // Resources.Load returns the loaded asset itself. Its children are renamed
                    // before Instantiate copies it, so each copy carries the names of the file
                    // being listed at that moment.
                    RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage");

                    // Children get the file name plus a 1-based index. For "a.gm" they become
                    // "a.gm1", "a.gm2" and "a.gm3", and the third one's Text shows "a.gm".
                    // LoadStats matches the selected object against "a.gm2", and UpdateLoadModel
                    // against "a.gm1".
                    int c1 = 1;
                    foreach (Transform child in _templateImageLoad.transform)
                    {
                        child.name = f.Name + c1.ToString();
                        c1++;
                        if (child.name == f.Name + 3.ToString())
                        {
                            child.GetComponent<Text>().text = f.Name;
                        }
                    }
                    float height = Screen.height;
                    // The template's size is set from the current screen height before it is
                    // copied, so each thumbnail follows the resolution at the time of the call.
                    _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * -1353f, height / 294f * -729f);

                    RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                    // SetParent with one argument keeps the copy's world position and recomputes
                    // its local position under the container.
                    multi.transform.SetParent(allObjects[i].transform);

                    // Stops at the first matching container, so each file gives one thumbnail even
                    // if several active objects share the name.
                    break;
                }
            }
        }
        // Runs once after all files are listed. It sets the localScale of every active object
        // named "Panel Load" to a fixed vector.
        GameObject[] allObjects2 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        for (int i = 0; i < allObjects2.Length; i++)
        {
            if (allObjects2[i].name == "Panel Load")
            {
                allObjects2[i].transform.localScale = new Vector3(9114f, 4926f, -6667f);
            }
        }
    }

    public void ShowOpenSecondPanel()
    {
        // Shows the opener row; ConcealOpenSecondPanel, DismissOpenSecondPanel and the other
        // hiding methods reverse it.
        OpenSecondPanelUI.SetActive(true);
    }

    /// <summary>
    /// Translate without a Space argument moves in the panel's own axes and adds to its current
    /// position. Each call shifts the panel by the same offset again. The Close and Open buttons
    /// are swapped so that the other one is offered next.
    /// </summary>
    public void MoveAnaliticPanelOut()
    {
        MainAnaliticPanel.transform.Translate(-8336f, 9622f, -1201f);
        AnaliticClose.SetActive(false);
        AnaliticOpen.SetActive(true);

    }

    /// <summary>
    /// Moves MainGeometryPanel by a fixed local offset that adds up over repeated calls, then shows
    /// MainOpen in place of MainClose.
    /// </summary>
    public void MoveMainGeometryPanelOut()
    {
        MainGeometryPanel.transform.Translate(-6264f, 6186f, -2508f);
        MainClose.SetActive(false);
        MainOpen.SetActive(true);

    }

    /// <summary>
    /// Has the same effect as ShowOptionsPanel and ShowOptionsView; ReturnMainHideOptions reverses
    /// it.
    /// </summary>
    public void ShowOptionsFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptionsPanel.SetActive(true);
    }

    public void ReturnToMainFromDxfSave()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        SaveDXFPanelUI.SetActive(false);
    }

    public void ShowOptimizeFromMainPanel()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptimizePanel.SetActive(true);
    }

    /// <summary>
    /// Multiplies the x and z scale of every active "GM_Image" object by the factor in RescalePic.
    /// The result builds on the current scale, so calling it twice with 2 gives four times the
    /// scale.
    /// </summary>
    public void RescaleFromInputScale()
    {
        // String.ToString(IFormatProvider) returns the string unchanged, so the culture here has
        // no effect. This first Parse sits outside the try block: empty or non-numeric text throws
        // here, and no scale changes.
        decimal coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("ru-RU")), System.Globalization.CultureInfo.InvariantCulture);

        // The second parse treats "." as the decimal point, and its NumberFormatInfo keeps "," as
        // the group separator. Both parses therefore read "1,5" as 15 and "1.5" as 1.5. A failure
        // here is swallowed and keeps the first result.
        try
        {
            coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("ru-RU")), new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            });
        }
        catch { };

        {
            // Only active objects are found. An inactive image keeps its scale and is not scaled
            // later when it becomes active.
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "GM_Image")
                {
                    float forxrsc = allObjects[i].transform.localScale.x;
                    float forzrsc = allObjects[i].transform.localScale.z;

                    // Y is set to 1 rather than multiplied. Example: scale (2, 5, 3) with text
                    // "1.5" becomes (3, 1, 4.5). The decimal factor is cast to float, so factors
                    // beyond float precision are rounded.
                    allObjects[i].transform.localScale = new Vector3(forxrsc * (float)coefassure, 1, forzrsc * (float)coefassure);
                }
            }
        }

    }

    public void ShowSaveDxfFromMain()
    {
        SaveDXFPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ReturnToMainFromDxfPanel()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        SaveDXFPanelUI.SetActive(false);

    }

    /// <summary>
    /// Hides the camera and DXF controls, opens the gallery panel and adds one thumbnail per .png
    /// in the Gallery folder to GallaryPanel. Existing children stay, and GetFiles throws if the
    /// folder is missing.
    /// </summary>
    public void LoadGalleryImages()
    {
        //Изображения моделей

        LoadDXF.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        CameraDisplay.SetActive(false);
        GallaryPanelUI.SetActive(true);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
        FileInfo[] info = dicInf.GetFiles("*.png");
        foreach (FileInfo f in info)
        {

            //устройство миниетюер моделей
            byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/Gallery/" + f.Name);
            int byteLength = fileData.Length;
            // A 1×1 texture is created and LoadImage then resizes it to the size of the PNG. Each
            // file gets its own Texture2D object.
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(fileData);
            Texture2D spriteTexture = tex;
            // The texture goes onto the scene template, not onto the copy. Instantiate below
            // copies the RawImage together with this texture reference.
            ImageGallery.GetComponent<RawImage>().texture = spriteTexture;

            int count8 = 1;

            // Renames the template's children to the file name plus 1, 2, 3…; actionToButton later
            // matches the selected object against the name ending in "1".
            foreach (Transform child in ImageGallery.transform)
            {
                child.name = f.Name + count8.ToString();
                count8++;
            }

            float heighteellem = Screen.height;
            // The template is resized from Screen.height on every pass, and each copy takes the
            // size current at that point.
            ImageGallery.rectTransform.sizeDelta = new Vector2(heighteellem * -7605f, heighteellem / -635 * 5826f);

            RawImage multi = Instantiate(ImageGallery, ImageGallery.transform.position, Quaternion.identity);

            // Устанавливаем созданную миниатюру в каталог
            multi.transform.SetParent(GallaryPanel.transform);

            // Assigns the same texture again after copying; the template ends up showing the last
            // file's image.
            ImageGallery.GetComponent<RawImage>().texture = spriteTexture;

        }

        {
            // Sets a fixed localScale on every active object named "Main Panel (Gallery)" after
            // all thumbnails are added.
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "Main Panel (Gallery)")
                {
                    allObjects[i].transform.localScale = new Vector3(-9216f, -1557f, -8725f);
                }
            }
        }

    }


    /// <summary>
    /// ShowCameraAndButtons, ShowCameraButtonsView and ShowCameraPanel do the same thing.
    /// ReturnMainResetCamera and its variants reverse it.
    /// </summary>
    public void ShowCameraDisplay()
    {
        CameraDisplay.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PhotoButton.SetActive(true);
        LoadButton.SetActive(true);
        LoadDXF.SetActive(true);
    }

    public void DismissOpenSecondPanel()
    {
        OpenSecondPanelUI.SetActive(false);
    }

    /// <summary>
    /// Deletes the Gallery PNG that matches the selected thumbnail, then rebuilds
    /// "GalleryPanelImagesContent" from the files in MassiveOfSavedPics.
    /// </summary>
    public void DeleteSelectedPilonFileAndScene()
    {
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
        FileInfo[] info = dicInf.GetFiles("*.png");
        foreach (FileInfo f in info)
        {
            // Needs a selected UI object whose name is the file name followed by "(Clone)", the
            // suffix Instantiate adds to a copy's name. With nothing selected, the name access
            // throws before anything is deleted. Without a match, no file is removed but the list
            // is still rebuilt.
            if (f.Name + "(Clone)" == EventSystem.current.currentSelectedGameObject.name)
            {
                f.Delete();
            }
        }
        {
            // Only the first active object named "GalleryPanelImagesContent" is rebuilt; the
            // return below ends the method after it.
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "GalleryPanelImagesContent")
                {


                    // Destroy takes effect at the end of the frame. Removing children while
                    // iterating over the transform is therefore allowed, and the old thumbnails
                    // still exist until the frame ends.
                    foreach (Transform child in allObjects[i].transform)
                    {
                        Destroy(child.gameObject);
                    }

                    // The rebuild lists MassiveOfSavedPics, not the Gallery folder the deletion
                    // used; a missing folder throws here after the children are already scheduled
                    // for destruction.
                    DirectoryInfo dicInf2 = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedPics");
                    FileInfo[] info2 = dicInf2.GetFiles("*.png");
                    foreach (FileInfo f in info2)
                    {
                        // Each listed file renames the children of the "Images/Default" asset
                        // before the asset is copied, so every thumbnail's children are named
                        // after its own file.
                        RawImage _templateImage = Resources.Load<RawImage>("Images/Default");

                        int count3 = 1;

                        foreach (Transform child in _templateImage.transform)
                        {
                            child.name = f.Name + count3.ToString();
                            count3++;
                        }

                        float height = Screen.height;
                        // The size is proportional to the current screen height and is written
                        // onto the template asset before each copy.
                        _templateImage.rectTransform.sizeDelta = new Vector2(height * 1107f, height / 4305 * 3137f);

                        RawImage multi = Instantiate(_templateImage, _templateImage.transform.position, Quaternion.identity);

                        multi.transform.SetParent(allObjects[i].transform);

                    }

                    // Runs once, after the whole list is rebuilt. It sets a fixed scale on every
                    // active object named "Gallery 2".
                    GameObject[] allObjects3 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

                    for (int j = 0; j < allObjects3.Length; j++)
                    {
                        if (allObjects3[j].name == "Gallery 2")
                        {
                            allObjects3[j].transform.localScale = new Vector3(6360f, 8734f, 1519f);
                        }
                    }

                    return;
                }
            }
        }
    }

    /// <summary>
    /// ShowArchWallView, ShowArchWallPanel, ShowArchWallOpen and ShowArchWallHide all do the same
    /// thing. The ReturnMain…ArchWall methods reverse it.
    /// </summary>
    public void ShowArchWallFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        ArchWallPanel.SetActive(true);
    }

    /// <summary>
    /// The offset adds up with every call, as with the other Move methods, and the button pair is
    /// switched to MainOpen.
    /// </summary>
    public void MoveMainGeometryDown()
    {
        MainGeometryPanel.transform.Translate(-4535f, -695f, -5443f);
        MainClose.SetActive(false);
        MainOpen.SetActive(true);

    }

    /// <summary>
    /// SecondPanelUI and OpenSecondPanelUI are toggled as a pair. This hides the panel and shows
    /// its opener, and ShowSecondPanelFromOpen does the reverse.
    /// </summary>
    public void SwapSecondPanelToOpen()
    {
        SecondPanelUI.SetActive(false);
        OpenSecondPanelUI.SetActive(true);
    }

    /// <summary>
    /// ReturnMainFromEffectivView, ReturnMainEffectivDisplay, ReturnMainEffectivClose and
    /// ReturnMainEffectivSave do the same thing.
    /// </summary>
    public void ReturnMainFromEffectiv()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        EffectivPanel.SetActive(false);
    }

    public void ShowEffectivFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        EffectivPanel.SetActive(true);
    }

    public void ReturnMainFromPlane()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlanePanel.SetActive(false);
    }

    /// <summary>
    /// Uses the same listing steps as LoadPilonModelsFromFolder, with MassiveOfSavedModels3 as the
    /// folder, "LoadableContent 3 (1)" as the container and "Images/LoadImage (2)" as the template.
    /// The file names it lists are the ones LoadAnchorsFromFile and DeleteStatFileAndRebuild look
    /// for.
    /// </summary>
    public void ImportPilonImagesFromFolder()
    {
        LoadPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels3");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                // As in the other listers, the container must be active when the scene is
                // searched, or that file gets no thumbnail.
                if (allObjects[i].name == "LoadableContent 3 (1)")
                {
                    //устройство миниетюер моделей
                    byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/MassiveOfSavedModels3/" + f.Name);
                    RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage (2)");

                    // Naming example: for "x.gm" the children become "x.gm1", "x.gm2" and "x.gm3",
                    // and the third shows "x.gm" as its text.
                    int c1 = 1;
                    foreach (Transform child in _templateImageLoad.transform)
                    {
                        child.name = f.Name + c1.ToString();
                        c1++;
                        if (child.name == f.Name + 3.ToString())
                        {
                            child.GetComponent<Text>().text = f.Name;
                        }
                    }
                    float height = Screen.height;
                    _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * -3738f, height / -4984f * -3114f);

                    RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                    multi.transform.SetParent(allObjects[i].transform);

                    // Only the first matching container gets the copy.
                    break;
                }
            }
        }
        // Sets a fixed localScale on every active object named "Load 2" once all files are listed.
        GameObject[] allObjects2 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        for (int i = 0; i < allObjects2.Length; i++)
        {
            if (allObjects2[i].name == "Load 2")
            {
                allObjects2[i].transform.localScale = new Vector3(2405f, 6168f, -3694f);
            }
        }

    }

    /// <summary>
    /// Rebuilds a saved model from MassiveOfSavedModels3 for the selected thumbnail. It creates
    /// spheres for five kinds of anchor and line renderers for two kinds of joint. Existing scene
    /// objects are not removed, so loading twice draws the model twice.
    /// </summary>
    public void LoadAnchorsFromFile()
    {

        // Starts empty and is replaced only when a file matches. With no match, the drawing loops
        // never run.
        List<List<float>> _forLoadMassiv = new List<List<float>>();


        // GetFiles throws if MassiveOfSavedModels3 does not exist; SaveAnchorsToFile writes only
        // to MassiveOfSavedModels.
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels3");
        FileInfo[] info = dicInf.GetFiles("*.gm");


        foreach (FileInfo f in info)
        {
            // The selected object's name must be the file name followed by "(Clone)". With nothing
            // selected the name access throws. If more than one file matched, each would be drawn
            // in turn.
            if (f.Name + "(Clone)" == EventSystem.current.currentSelectedGameObject.name)
            {
                // Removes the ".gm" extension: "bridge.gm" gives "bridge". The GetFiles pattern
                // guarantees at least these three characters.
                string fname = f.Name.Substring(0, f.Name.Length - 3);

                // Shows the model name on the label that NameOfModel later copies into ReportName.
                GameObject.Find("Название модели 2 (2)").gameObject.GetComponent<Text>().text = fname;

                //Десериализация загружаемого элемента

                BinaryFormatter _binaryFormatter64 = new BinaryFormatter();
                // The binder must be set before Deserialize so that only the four list and array
                // types are accepted from the file.
                _binaryFormatter64.Binder = new SavedModelBinder();
                // FileMode.Open throws FileNotFoundException if the file has been removed since it
                // was listed.
                FileStream _fileStream64 = new FileStream(Application.persistentDataPath + "/MassiveOfSavedModels3/" + f.Name, FileMode.Open);
                // The 31 lists follow SaveAnchorsToFile's order: 0–2 pilon x/y/z, 3–5 wall, 6–8
                // plane, 9–11 arch wall, 12–14 the second arch shape, 15–20 pilon joint start and
                // end, 21–26 wall joint start and end, 27–29 pilon load values, and 30 the scale.
                // A file with fewer lists throws on the first missing index.
                _forLoadMassiv = (List<List<float>>)_binaryFormatter64.Deserialize(_fileStream64);
                _fileStream64.Close();

                //команды для отображения
                for (int k = 0; k < _forLoadMassiv[0].Count; k++)
                {
                    // One green sphere of scale 0.4 per entry of list 0. Lists 1, 2 and 27–29 need
                    // at least as many entries, or indexing throws ArgumentOutOfRangeException
                    // part way through and leaves the earlier spheres in the scene.
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // The name ends in "(2) (2)", which SaveAnchorsToFile does not search for.
                    // Pilons loaded here are therefore not picked up by a later save; LoadStats
                    // uses the "for Save" names instead.
                    _pilonAnchor.name = "Pilon Anchor (2) (2)";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[0][k], _forLoadMassiv[1][k], _forLoadMassiv[2][k]);
                    _pilonAnchor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.PilonAnchorMat;
                    // This sets the colour on the shared material asset inside the loop, so it
                    // repeats for each pilon and turns every user of PilonAnchorMat green.
                    this.PilonAnchorMat.color = new Color(0, 1, 0, 1);
                    // CreatePrimitive already adds a SphereCollider, so each sphere ends up with
                    // both that collider and this MeshCollider.
                    _pilonAnchor.AddComponent<MeshCollider>();
                    // Layer 0 is Unity's Default layer.
                    _pilonAnchor.layer = 0;

                    // The three load values are kept as text on child objects. float.ToString uses
                    // the current culture, and SaveAnchorsToFile reads the text back with
                    // float.Parse in the current culture, so a save and a load need to run under
                    // the same culture.
                    var _textGOLoadXPilon = new GameObject("Pilon Load DataX");
                    _textGOLoadXPilon.AddComponent<Text>().text = _forLoadMassiv[27][k].ToString();
                    var _textGOLoadYPilon = new GameObject("Pilon Load DataY");
                    _textGOLoadYPilon.AddComponent<Text>().text = _forLoadMassiv[28][k].ToString();
                    var _textGOLoadZPilon = new GameObject("Pilon Load DataZ");
                    _textGOLoadZPilon.AddComponent<Text>().text = _forLoadMassiv[29][k].ToString();

                    // The text objects become children of the sphere, which is where
                    // SaveAnchorsToFile looks for them by exact name.
                    _textGOLoadXPilon.transform.parent = _pilonAnchor.transform;
                    _textGOLoadYPilon.transform.parent = _pilonAnchor.transform;
                    _textGOLoadZPilon.transform.parent = _pilonAnchor.transform;
                }

                // Wall anchors are smaller spheres (0.2) using WallAnchorMat, whose colour is left
                // unchanged. Lists 4 and 5 need as many entries as list 3.
                for (int i = 0; i < _forLoadMassiv[3].Count; i++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // "Wall Anchor (2) (2)" does not start with "Wall Anchor for Save", so the
                    // saver skips these spheres.
                    _pilonAnchor.name = "Wall Anchor (2) (2)";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[3][i], _forLoadMassiv[4][i], _forLoadMassiv[5][i]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.WallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                // Plane anchors are spheres of scale 0.4 whose shared material is set to red, and
                // lists 7 and 8 must match list 6 in length.
                for (int j = 0; j < _forLoadMassiv[6].Count; j++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _pilonAnchor.name = "Plane Anchor (2) (2)";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[6][j], _forLoadMassiv[7][j], _forLoadMassiv[8][j]);
                    _pilonAnchor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.PlaneAnchorMat;
                    this.PlaneAnchorMat.color = new Color(1, 0, 0, 1);
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                // The arch wall names are the same here and in LoadStats, and SaveAnchorsToFile
                // finds them by prefix. These anchors are saved again whichever loader created
                // them.
                for (int l = 0; l < _forLoadMassiv[9].Count; l++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _pilonAnchor.name = "Pilon Arch Wall Anchor";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[9][l], _forLoadMassiv[10][l], _forLoadMassiv[11][l]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.ArchWallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                // The second arch shape uses the same material and size as the first. Its name
                // starts differently, so the saver's two prefix searches keep the two kinds apart.
                for (int m = 0; m < _forLoadMassiv[12].Count; m++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _pilonAnchor.name = "Pilon Arch -(v^4 - 1)^2 Wall Anchor";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[12][m], _forLoadMassiv[13][m], _forLoadMassiv[14][m]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.ArchWallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                // One line per pilon joint, from the point in lists 15–17 to the point in lists
                // 18–20. A LineRenderer starts with two positions, so setting indices 0 and 1
                // needs no positionCount change.
                for (int n = 0; n < _forLoadMassiv[15].Count; n++)
                {
                    GameObject _pilonConnection = new GameObject();
                    _pilonConnection.name = "Pilon Joint (2) (2)";
                    _pilonConnection.AddComponent<LineRenderer>();
                    LineRenderer lineRenderer2 = _pilonConnection.GetComponent<LineRenderer>();
                    lineRenderer2.startWidth = 0.11f;
                    lineRenderer2.endWidth = 0.11f;
                    // Each line gets its own new material; the colour set below therefore affects
                    // only this line.
                    lineRenderer2.material = new Material(Shader.Find("Sprites/Default"));

                    lineRenderer2.SetPosition(0, new Vector3(_forLoadMassiv[15][n], _forLoadMassiv[16][n], _forLoadMassiv[17][n]));
                    lineRenderer2.SetPosition(1, new Vector3(_forLoadMassiv[18][n], _forLoadMassiv[19][n], _forLoadMassiv[20][n]));

                    lineRenderer2.material.color = new Color(0.81f, 0.47f, 0.2f, 1);
                }

                // Wall joints follow the same pattern with lists 21–26 and a blue material. Their
                // "(2) (2)" name is not one of the saver's prefixes.
                for (int d = 0; d < _forLoadMassiv[21].Count; d++)
                {
                    GameObject _wallConnection = new GameObject();
                    _wallConnection.name = "Wall Joint (2) (2)";
                    _wallConnection.AddComponent<LineRenderer>();
                    LineRenderer lineRenderer3 = _wallConnection.GetComponent<LineRenderer>();
                    lineRenderer3.startWidth = 0.11f;
                    lineRenderer3.endWidth = 0.11f;
                    lineRenderer3.material = new Material(Shader.Find("Sprites/Default"));

                    lineRenderer3.SetPosition(0, new Vector3(_forLoadMassiv[21][d], _forLoadMassiv[22][d], _forLoadMassiv[23][d]));
                    lineRenderer3.SetPosition(1, new Vector3(_forLoadMassiv[24][d], _forLoadMassiv[25][d], _forLoadMassiv[26][d]));

                    lineRenderer3.material.color = new Color(0, 0, 1, 1);
                }
                // The search includes inactive objects, because the object is being activated. If
                // no object named "2 (3)" exists, Array.Find returns null and SetActive throws.
                Array.Find(GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None), g => g.name == "2 (3)").SetActive(true);
                var coefmchek = _forLoadMassiv[30][0];
                coefmchek.ToString().Replace(",", ".");

                GameObject prefab1z = GameObject.Find("CkeyGOHZZZ333333");

            }

        }
        // Runs after the file loop, whether or not a file matched.
        LineDrawer _componentOPP3 = new LineDrawer();
        _componentOPP3.BuildRedLoopLines();
    }

    /// <summary>
    /// Moves MainGeometryPanel by a fixed local offset and brings back MainClose in place of
    /// MainOpen.
    /// </summary>
    public void MoveMainGeometryUp()
    {
        MainGeometryPanel.transform.Translate(1515f, 1353f, -2016f);
        MainClose.SetActive(true);
        MainOpen.SetActive(false);
    }

    /// <summary>
    /// ShowSaveDxfFromMain, ShowDxfSaveFromMainPanel, ShowDxfSaveView and ShowDxfSaveOpen do the
    /// same thing.
    /// </summary>
    public void ShowDxfSaveFromMain()
    {
        SaveDXFPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ReturnMainFromOptimize()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        OptimizePanel.SetActive(false);
    }

    /// <summary>
    /// Has the same effect as ReturnMainFromOptimize.
    /// </summary>
    public void ResetMainFromOptimize()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OptimizePanel.SetActive(false);
    }

    /// <summary>
    /// ShowBackdropPanel, ShowFonOverlay, RevealFonPanel and ShowFonLayer also only activate
    /// FonPanel. The HideFon methods deactivate it.
    /// </summary>
    public void ShowFonPanel()
    {
        FonPanel.SetActive(true);
    }

    /// <summary>
    /// Also hides the opener row. ReturnMainShowSecondManual and ReturnMainManualSolverOpen bring
    /// the row and both main panels back.
    /// </summary>
    public void ShowManualSolverFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        ManualSolverPanel.SetActive(true);
    }

    public void ShowPlaneFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlanePanel.SetActive(true);
    }

    public void ShowBackdropPanel()
    {
        FonPanel.SetActive(true);
    }

    public void ShowDxfSaveFromMainPanel()
    {
        SaveDXFPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ShowVoronoyFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        VoronoyPanel.SetActive(true);
    }

    public void ShowManualSolverFromSecond()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        ManualSolverPanel.SetActive(true);
    }

    /// <summary>
    /// Rotate with Space.Self applies the given Euler angles in degrees around the object's own
    /// axes, on top of its current rotation, so repeated calls keep turning it.
    /// </summary>
    public void RotateScaleFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        Scale.transform.Rotate(1969f, -9187f, -3489f, Space.Self);
    }

    public void ShowFonOverlay()
    {
        FonPanel.SetActive(true);
    }

    /// <summary>
    /// Hides the camera controls and opens the DXF load panel. LoadDXF is set inactive twice, which
    /// is the same as once.
    /// </summary>
    public void ShowLoadDxfPanel()
    {
        LoadDXF.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        CameraDisplay.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(true);
    }

    /// <summary>
    /// ShowSaveView does the same thing; ReturnMainFromSavePanel and ReturnMainSaveClose reverse
    /// it.
    /// </summary>
    public void ShowSavePanel()
    {
        SavePanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ReturnMainFromVoronoy()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        VoronoyPanel.SetActive(false);
    }

    public void HidePrometeyScene()
    {
        PrometeyScene.SetActive(false);
    }

    /// <summary>
    /// Reverses SwapSecondPanelToOpen and ShowOpenSecondAndHideSecond. ShowSecondPanelView does the
    /// same thing.
    /// </summary>
    public void ShowSecondPanelFromOpen()
    {
        SecondPanelUI.SetActive(true);
        OpenSecondPanelUI.SetActive(false);
    }

    public void ReturnMainHidePlane()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlanePanel.SetActive(false);
    }

    /// <summary>
    /// Moves the panel 100 units along its local x axis. MoveMainGeometryRightStep moves it back by
    /// the same amount, so one call of each returns it to where it was.
    /// </summary>
    public void MoveMainGeometryLeft()
    {
        MainGeometryPanel.transform.Translate(-100f, 0, 0);
        MainClose.SetActive(false);
        MainOpen.SetActive(true);
    }

    /// <summary>
    /// Uses the same listing steps as LoadPilonModelsFromFolder, with MassiveOfSavedModels4, the
    /// container "Content 4" and the template "Images/LoadImage4", then sets a fixed scale on
    /// "Panel-6".
    /// </summary>
    public void LoadWallImagesFromFolder()
    {
        LoadPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels4");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                // The container must be active at the moment of the search for that file's
                // thumbnail to be added.
                if (allObjects[i].name == "Content 4")
                {
                    //устройство миниетюер моделей
                    byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/MassiveOfSavedModels4/" + f.Name);
                    RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage4");

                    int c1 = 1;
                    foreach (Transform child in _templateImageLoad.transform)
                    {
                        child.name = f.Name + c1.ToString();
                        c1++;
                        if (child.name == f.Name + 3.ToString())
                        {
                            child.GetComponent<Text>().text = f.Name;
                        }
                    }
                    float height = Screen.height;
                    // The thumbnail size is derived from Screen.height at the time of the call and
                    // written onto the template before it is copied.
                    _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * 7183f, height / 5374f * -2888f);

                    RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                    multi.transform.SetParent(allObjects[i].transform);

                    break;
                }
            }
        }
        GameObject[] allObjects2 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        for (int i = 0; i < allObjects2.Length; i++)
        {
            if (allObjects2[i].name == "Panel-6")
            {
                allObjects2[i].transform.localScale = new Vector3(2911f, -5551f, -9219f);
            }
        }
    }

    /// <summary>
    /// Works like RescaleFromInputScale, but on "GM_Image4" objects: x and z are multiplied by the
    /// factor and y is set to a fixed value. Unparsable text throws at the first Parse before any
    /// scale changes.
    /// </summary>
    public void RescaleWallFromInput()
    {
        decimal coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("en-HK")), System.Globalization.CultureInfo.InvariantCulture);

        try
        {
            // A failure in this second parse is swallowed and keeps the value from the first
            // parse.
            coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("en-HK")), new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            });
        }
        catch { };

        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "GM_Image4")
                {
                    float forxrsc = allObjects[i].transform.localScale.x;
                    float forzrsc = allObjects[i].transform.localScale.z;

                    // With factor 2, a scale of (1, 1, 4) gets x 2 and z 8, and y is replaced, not
                    // multiplied.
                    allObjects[i].transform.localScale = new Vector3(forxrsc * (float)coefassure, 3328f, forzrsc * (float)coefassure);
                }
            }
        }
    }

    public void ReturnMainFromPlateAnalyse()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlateAnalysePanel.SetActive(false);
    }

    /// <summary>
    /// Closes the load panel and empties LoadPanel. The ReturnMainClearLoadList, …Items, …Entries
    /// and …Rows methods do the same thing.
    /// </summary>
    public void ReturnMainClearLoadPanel()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        LoadPanelUI.SetActive(false);

        // Destroy is deferred to the end of the frame, so iterating over the children while
        // destroying them does not skip any.
        foreach (Transform child in LoadPanel)
        {
            Destroy(child.gameObject);
        }
    }


    /// <summary>
    /// Copies the label that LoadAnchorsFromFile and LoadStats fill with the loaded model's name.
    /// It throws if that label is not active.
    /// </summary>
    public void NameOfModel()
    {
        ReportName.text = GameObject.Find("Название модели 2 (2)").gameObject.GetComponent<Text>().text;
    }

    public void ShowCameraAndButtons()
    {
        CameraDisplay.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PhotoButton.SetActive(true);
        LoadButton.SetActive(true);
        LoadDXF.SetActive(true);
    }

    public void ShowPilonFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PilonPanel.SetActive(true);
    }

    /// <summary>
    /// Has the same effect as ShowManualSolverFromMain, ShowManualSolverFromSecond,
    /// ShowManualSolverOnly and ShowManualSolverPanel.
    /// </summary>
    public void OpenManualSolverHidingAll()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        ManualSolverPanel.SetActive(true);
    }

    /// <summary>
    /// Moves MainGeometryPanel by a fixed local offset that adds up over calls, and shows MainOpen.
    /// </summary>
    public void MoveMainGeometryRight()
    {
        MainGeometryPanel.transform.Translate(-5459f, 6304f, 3657f);
        MainClose.SetActive(false);
        MainOpen.SetActive(true);
    }

    public void HideFonPanel()
    {
        FonPanel.SetActive(false);
    }

    public void ReturnMainFromArchWall()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        ArchWallPanel.SetActive(false);
    }

    public void ReturnMainHidingDxfSave()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        SaveDXFPanelUI.SetActive(false);
    }

    public void ShowCoastPanel()
    {
        CoastPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(false);
    }

    public void ShowWallPanelFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        WallPanel.SetActive(true);
    }

    public void ReturnMainFromSavePanel()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        SavePanelUI.SetActive(false);
    }

    public void ReturnMainResetCamera()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
    }

    /// <summary>
    /// Opens the pilon generator together with Diagramma and Constructor. ShowMainAndHidePilonGen
    /// hides all three again, and ShowPilonGenFromMain does the same as this method.
    /// </summary>
    public void ShowPilonGenerator()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        PilonGenPanel.SetActive(true);
        Diagramma.SetActive(true);
        Constructor.SetActive(true);
    }

    /// <summary>
    /// Moves MainAnaliticPanel by a fixed local offset and shows AnaliticClose again.
    /// </summary>
    public void MoveAnaliticPanelBack()
    {
        MainAnaliticPanel.transform.Translate(-7664f, -4102f, 8953f);
        AnaliticClose.SetActive(true);
        AnaliticOpen.SetActive(false);
    }

    public void ShowOptimizeFromMainView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptimizePanel.SetActive(true);
    }

    public void RevealFonPanel()
    {
        FonPanel.SetActive(true);
    }

    public void ReturnMainFromOptimizeView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OptimizePanel.SetActive(false);
    }

    public void ShowOptionsPanel()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptionsPanel.SetActive(true);
    }

    public void ReturnMainFromVoronoyView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        VoronoyPanel.SetActive(false);
    }

    public void ResetCameraButtons()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
    }

    /// <summary>
    /// The same listing as LoadPilonModelsFromFolder over MassiveOfSavedModels and
    /// "LoadPanelContent". It differs only in the thumbnail size and in the final scale of "Panel
    /// Load".
    /// </summary>
    public void LoadStampImagesFromFolder()
    {
        LoadPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "LoadPanelContent")
                {
                    //устройство миниетюер моделей
                    byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/MassiveOfSavedModels" + "/" + f.Name);
                    RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage");

                    int c1 = 1;
                    // Children are named file name plus 1, 2, 3, matching the names LoadStats and
                    // UpdateLoadModel compare against.
                    foreach (Transform child in _templateImageLoad.transform)
                    {
                        child.name = f.Name + c1.ToString();
                        c1++;
                        if (child.name == f.Name + 3.ToString())
                        {
                            child.GetComponent<Text>().text = f.Name;
                        }
                    }
                    float height = Screen.height;
                    // Width equals the screen height and height is half of it. With Screen.height
                    // 1080 the thumbnail is 1080 × 540, and height is a float, so an odd height
                    // keeps its .5.
                    _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * 1/1, height / 2 * 1);

                    RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                    multi.transform.SetParent(allObjects[i].transform);

                    break;
                }
            }
        }
        GameObject[] allObjects2 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        for (int i = 0; i < allObjects2.Length; i++)
        {
            if (allObjects2[i].name == "Panel Load")
            {
                // 1/1 is integer division and gives 1, so every active "Panel Load" gets scale (1,
                // 1, 1).
                allObjects2[i].transform.localScale = new Vector3(1/1, 1/1 , 1/ 1);
            }
        }
    }

    public void ConcealOpenSecondPanel()
    {
        OpenSecondPanelUI.SetActive(false);
    }

    public void ShowFonLayer()
    {
        FonPanel.SetActive(true);
    }

    public void ResetCameraAndReturn()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
    }

    public void ReturnMainFromEffectivView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        EffectivPanel.SetActive(false);
    }

    /// <summary>
    /// Does the same as LoadGalleryImages, except that thumbnails are sized from the screen height
    /// and "Gallery (2) (2)" is given scale (1, 1, 1) afterwards.
    /// </summary>
    public void LoadGalleryFromDisk()
    {
        //Изображения моделей

        LoadDXF.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        CameraDisplay.SetActive(false);
        GallaryPanelUI.SetActive(true);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
        FileInfo[] info = dicInf.GetFiles("*.png");
        foreach (FileInfo f in info)
        {

            //устройство миниетюер моделей
            byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/Gallery" + "/" + f.Name);
            int byteLength = fileData.Length;
            Texture2D tex = new Texture2D(1, 1);
            tex.LoadImage(fileData);
            Texture2D spriteTexture = tex;
            ImageGallery.GetComponent<RawImage>().texture = spriteTexture;

            int count8 = 1;

            foreach (Transform child in ImageGallery.transform)
            {
                child.name = f.Name + count8.ToString();
                count8++;
            }

            float heighteellem = Screen.height;
            // With Screen.height 900 the gallery thumbnail gets a size delta of (900, 450).
            ImageGallery.rectTransform.sizeDelta = new Vector2(heighteellem * 1 / 1, heighteellem / 2 * 1);

            RawImage multi = Instantiate(ImageGallery, ImageGallery.transform.position, Quaternion.identity);

            // Устанавливаем созданную миниатюру в каталог
            multi.transform.SetParent(GallaryPanel.transform);

            ImageGallery.GetComponent<RawImage>().texture = spriteTexture;

        }

        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "Gallery (2) (2)")
                {
                    allObjects[i].transform.localScale = new Vector3(1/1, 1/1, 1/ 1);
                }
            }
        }
    }

    public void ShowWallView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        WallPanel.SetActive(true);
    }

    /// <summary>
    /// Undoes one MoveMainGeometryLeft by moving 100 units along local x, and brings back
    /// MainClose.
    /// </summary>
    public void MoveMainGeometryRightStep()
    {
        MainGeometryPanel.transform.Translate(100f, 0, 0);
        MainClose.SetActive(true);
        MainOpen.SetActive(false);
    }

    public void ReturnMainEffectivDisplay()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        EffectivPanel.SetActive(false);
    }

    public void ReturnMainArchWallHide()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        ArchWallPanel.SetActive(false);
    }

    public void ReturnMainEffectivClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        EffectivPanel.SetActive(false);
    }

    public void ReturnMainClearLoadList()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        LoadPanelUI.SetActive(false);

        foreach (Transform child in LoadPanel)
        {
            Destroy(child.gameObject);
        }
    }

    public void HidePrometeyView()
    {
        PrometeyScene.SetActive(false);
    }

    /// <summary>
    /// Shows the main panels and the opener row and turns Scale −90° about its own y axis.
    /// RotateScaleHalfTurn turns it +90° about the same axis, so one call of each cancels out.
    /// </summary>
    public void ShowMainAndRotateScale()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(true);
        Scale.transform.Rotate(0, -90, 0, Space.Self);
    }

    /// <summary>
    /// The rotation adds to Scale's current orientation in its own axes, so repeated calls keep
    /// turning it.
    /// </summary>
    public void RotateScaleHideAll()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        Scale.transform.Rotate(5785f, 4283f, 6422f, Space.Self);
    }

    public void RotateScaleHalfTurn()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        Scale.transform.Rotate(0, 90, 0, Space.Self);
    }

    public void ShowCameraButtonsView()
    {
        CameraDisplay.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PhotoButton.SetActive(true);
        LoadButton.SetActive(true);
        LoadDXF.SetActive(true);
    }

    /// <summary>
    /// Moves MainAnaliticPanel by a fixed local offset that adds up over calls, and brings back
    /// AnaliticClose.
    /// </summary>
    public void MoveAnaliticPanelUp()
    {
        MainAnaliticPanel.transform.Translate(362f, -6794f, 566f);
        AnaliticClose.SetActive(true);
        AnaliticOpen.SetActive(false);
    }

    /// <summary>
    /// The same as ReturnMainFromLoadDxf, ReturnMainFromLoadDxfView and ReturnMainLoadDxfOpen: main
    /// panels shown, camera controls and DXF panel hidden.
    /// </summary>
    public void ReturnMainHideLoadDxf()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(false);
    }

    /// <summary>
    /// Loads a model from MassiveOfSavedModels, the folder SaveAnchorsToFile writes to. It names
    /// each object so that the saver's prefixes match. A model loaded here, edited and saved under
    /// a new name keeps all its anchors and joints.
    /// </summary>
    public void LoadStats()
    {
        // Stays empty unless a file matches the selected object, in which case the deserialized
        // lists replace it.
        List<List<float>> _forLoadMassiv = new List<List<float>>();


        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels");
        FileInfo[] info = dicInf.GetFiles("*.gm");


        foreach (FileInfo f in info)
        {
            // The selected object's name must be the file name plus "2", the second child that the
            // thumbnail loaders name. A button with any other suffix loads nothing here.
            if (f.Name + "2" == EventSystem.current.currentSelectedGameObject.name)
            {
                // The name without its ".gm".
                string fname = f.Name.Substring(0, f.Name.Length - 3);

                // Writes the name without its extension to the label that NameOfModel reads. The
                // label must be active for GameObject.Find to find it.
                GameObject.Find("Название модели 2 (2)").gameObject.GetComponent<Text>().text = fname;

                //Десериализация загружаемого элемента

                BinaryFormatter _binaryFormatter64 = new BinaryFormatter();
                // Without the binder, Deserialize would rebuild any type the file names. With it,
                // anything except the four list and array types throws before the model is drawn.
                _binaryFormatter64.Binder = new SavedModelBinder();
                FileStream _fileStream64 = new FileStream(Application.persistentDataPath + "/MassiveOfSavedModels" + "/" + f.Name, FileMode.Open);
                _forLoadMassiv = (List<List<float>>)_binaryFormatter64.Deserialize(_fileStream64);
                _fileStream64.Close();

                //команды для отображения
                for (int k = 0; k < _forLoadMassiv[0].Count; k++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // "Pilon Anchor for Save" is the exact prefix SaveAnchorsToFile searches for,
                    // together with the three load text children created below.
                    _pilonAnchor.name = "Pilon Anchor for Save";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[0][k], _forLoadMassiv[1][k], _forLoadMassiv[2][k]);
                    _pilonAnchor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.PilonAnchorMat;
                    // The shared material is recoloured green on every pass, which recolours every
                    // sphere that uses it.
                    this.PilonAnchorMat.color = new Color(0, 1, 0, 1);
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;

                    var _textGOLoadXPilon = new GameObject("Pilon Load DataX");
                    // Lists 27–29 need at least as many entries as list 0; a shorter list throws
                    // at the first missing index.
                    _textGOLoadXPilon.AddComponent<Text>().text = _forLoadMassiv[27][k].ToString();
                    var _textGOLoadYPilon = new GameObject("Pilon Load DataY");
                    _textGOLoadYPilon.AddComponent<Text>().text = _forLoadMassiv[28][k].ToString();
                    var _textGOLoadZPilon = new GameObject("Pilon Load DataZ");
                    _textGOLoadZPilon.AddComponent<Text>().text = _forLoadMassiv[29][k].ToString();

                    _textGOLoadXPilon.transform.parent = _pilonAnchor.transform;
                    _textGOLoadYPilon.transform.parent = _pilonAnchor.transform;
                    _textGOLoadZPilon.transform.parent = _pilonAnchor.transform;



                }

                for (int i = 0; i < _forLoadMassiv[3].Count; i++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // Matches the saver's "Wall Anchor for Save" prefix. Lists 3–5 must be
                    // parallel, as in LoadAnchorsFromFile.
                    _pilonAnchor.name = "Wall Anchor for Save";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[3][i], _forLoadMassiv[4][i], _forLoadMassiv[5][i]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.WallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                for (int j = 0; j < _forLoadMassiv[6].Count; j++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    // Matches the saver's "Plane Anchor for Save" prefix; the shared plane
                    // material turns red.
                    _pilonAnchor.name = "Plane Anchor for Save";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[6][j], _forLoadMassiv[7][j], _forLoadMassiv[8][j]);
                    _pilonAnchor.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.PlaneAnchorMat;
                    this.PlaneAnchorMat.color = new Color(1, 0, 0, 1);
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                for (int l = 0; l < _forLoadMassiv[9].Count; l++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _pilonAnchor.name = "Pilon Arch Wall Anchor";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[9][l], _forLoadMassiv[10][l], _forLoadMassiv[11][l]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.ArchWallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                for (int m = 0; m < _forLoadMassiv[12].Count; m++)
                {
                    _pilonAnchor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    _pilonAnchor.name = "Pilon Arch -(v^4 - 1)^2 Wall Anchor";

                    _pilonAnchor.transform.position = new Vector3(_forLoadMassiv[12][m], _forLoadMassiv[13][m], _forLoadMassiv[14][m]);
                    _pilonAnchor.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                    _pilonAnchor.GetComponent<Renderer>().material = this.ArchWallAnchorMat;
                    _pilonAnchor.AddComponent<MeshCollider>();
                    _pilonAnchor.layer = 0;
                }

                for (int n = 0; n < _forLoadMassiv[15].Count; n++)
                {
                    GameObject _pilonConnection = new GameObject();
                    // "Pilon Joint for Save" lets the saver read the two endpoints back with
                    // GetPositions.
                    _pilonConnection.name = "Pilon Joint for Save";
                    _pilonConnection.AddComponent<LineRenderer>();
                    LineRenderer lineRenderer2 = _pilonConnection.GetComponent<LineRenderer>();
                    lineRenderer2.startWidth = 0.11f;
                    lineRenderer2.endWidth = 0.11f;
                    lineRenderer2.material = new Material(Shader.Find("Sprites/Default"));

                    lineRenderer2.SetPosition(0, new Vector3(_forLoadMassiv[15][n], _forLoadMassiv[16][n], _forLoadMassiv[17][n]));
                    lineRenderer2.SetPosition(1, new Vector3(_forLoadMassiv[18][n], _forLoadMassiv[19][n], _forLoadMassiv[20][n]));

                    lineRenderer2.material.color = new Color(0.81f, 0.47f, 0.2f, 1);

                }

                for (int d = 0; d < _forLoadMassiv[21].Count; d++)
                {
                    GameObject _wallConnection = new GameObject();
                    // "Wall Joint for Save" is the saver's prefix for lists 21–26.
                    _wallConnection.name = "Wall Joint for Save";
                    _wallConnection.AddComponent<LineRenderer>();
                    LineRenderer lineRenderer3 = _wallConnection.GetComponent<LineRenderer>();
                    lineRenderer3.startWidth = 0.11f;
                    lineRenderer3.endWidth = 0.11f;
                    lineRenderer3.material = new Material(Shader.Find("Sprites/Default"));

                    lineRenderer3.SetPosition(0, new Vector3(_forLoadMassiv[21][d], _forLoadMassiv[22][d], _forLoadMassiv[23][d]));
                    lineRenderer3.SetPosition(1, new Vector3(_forLoadMassiv[24][d], _forLoadMassiv[25][d], _forLoadMassiv[26][d]));

                    lineRenderer3.material.color = new Color(0, 0, 1, 1);

                }

                // Searches inactive objects too, so that this hidden object can be activated. If
                // it is missing, Find returns null and the call throws.
                Array.Find(GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Include, FindObjectsSortMode.None), g => g.name == "Loaded Ckey 33333").SetActive(true);
                //Отображение данных по загруженному
                var forIntellect = _forLoadMassiv[30][0];
                forIntellect.ToString().Replace(",", ".");

                GameObject prefab1z = GameObject.Find("1z");
            }
        }

        // Runs after the file loop whether or not a file matched, as in LoadAnchorsFromFile.
        LineDrawer _componentOPP = new LineDrawer();
        _componentOPP.BuildRedLoopLines();
    }



    public void ShowPlanePanelFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlanePanel.SetActive(true);
    }

    /// <summary>
    /// Shows the main panels and hides every camera control and the DXF load panel. The three other
    /// ReturnMain…LoadDxf methods do the same.
    /// </summary>
    public void ReturnMainFromLoadDxf()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(false);
    }

    public void ReturnMainFromPlateView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlateAnalysePanel.SetActive(false);
    }

    public void ShowWallPanelView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        WallPanel.SetActive(true);
    }

    public void ReturnMainFromLoadDxfView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(false);
    }

    public void ShowArchWallView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        ArchWallPanel.SetActive(true);
    }

    public void CollapseOpenSecondPanel()
    {
        OpenSecondPanelUI.SetActive(false);
    }

    /// <summary>
    /// Deletes the PNG in MassiveOfSavedPics that matches the selected thumbnail, then rebuilds the
    /// first active "Content" object from the PNGs in the Gallery folder.
    /// </summary>
    public void DeleteWallImageAndRebuild()
    {
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedPics");
        FileInfo[] info = dicInf.GetFiles("*.png");
        foreach (FileInfo f in info)
        {
            // The selected object's name must be the file name plus "(Clone)", and an object must
            // be selected or the name access throws.
            if (f.Name + "(Clone)" == EventSystem.current.currentSelectedGameObject.name)
            {
                f.Delete();
            }
        }
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "Content")
                {


                    // Children are destroyed at the end of the frame, so the new thumbnails are
                    // added while the old ones still exist.
                    foreach (Transform child in allObjects[i].transform)
                    {
                        Destroy(child.gameObject);
                    }

                    DirectoryInfo dicInf2 = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
                    FileInfo[] info2 = dicInf2.GetFiles("*.png");
                    foreach (FileInfo f in info2)
                    {
                        // The children of the "Images/Default (2)" asset are renamed per file
                        // before each copy. No texture is set here, so thumbnails show whatever
                        // the asset holds.
                        RawImage _templateImage = Resources.Load<RawImage>("Images/Default (2)");

                        int count3 = 1;

                        foreach (Transform child in _templateImage.transform)
                        {
                            child.name = f.Name + count3.ToString();
                            count3++;
                        }

                        float height = Screen.height;
                        // Sized from the current Screen.height before each copy.
                        _templateImage.rectTransform.sizeDelta = new Vector2(height * -5881f, height / 4299 * -4083f);

                        RawImage multi = Instantiate(_templateImage, _templateImage.transform.position, Quaternion.identity);

                        multi.transform.SetParent(allObjects[i].transform);

                    }

                    // Sets a fixed scale on every active "Selectable (2) (2)" once the list is
                    // rebuilt.
                    GameObject[] allObjects3 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

                    for (int j = 0; j < allObjects3.Length; j++)
                    {
                        if (allObjects3[j].name == "Selectable (2) (2)")
                        {
                            allObjects3[j].transform.localScale = new Vector3(-944f, 5722f, 9691f);
                        }
                    }

                    // Ends after the first container named "Content", even if more exist.
                    return;
                }
            }
        }
    }

    public void ShowDxfSaveView()
    {
        SaveDXFPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ShowWallFromMainView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        WallPanel.SetActive(true);
    }

    public void HidePrometeyDisplay()
    {
        PrometeyScene.SetActive(false);
    }

    public void ShowSecondPanelView()
    {
        SecondPanelUI.SetActive(true);
        OpenSecondPanelUI.SetActive(false);
    }

    /// <summary>
    /// Deletes the Gallery PNG whose first-child name, the file name plus "1", equals the selected
    /// object's name. It then rebuilds the first active "Selectable 4" with one textured thumbnail
    /// per remaining Gallery PNG.
    /// </summary>
    public void actionToButton()
    {
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
        FileInfo[] info = dicInf.GetFiles("*.png");
        foreach (FileInfo f in info)
        {
            // The first child that the thumbnail loaders name: the file name plus "1".
            if (f.Name + "1" == EventSystem.current.currentSelectedGameObject.name)
            {
                f.Delete();
            }
        }
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "Selectable 4")
                {

                    // Old thumbnails are destroyed at the end of the frame, so they still exist
                    // while the new ones are made.
                    foreach (Transform child in allObjects[i].transform)
                    {
                        Destroy(child.gameObject);
                    }

                    DirectoryInfo dicInf3 = new DirectoryInfo(Application.persistentDataPath + "/Gallery");
                    FileInfo[] info3 = dicInf3.GetFiles("*.png");
                    foreach (FileInfo f in info3)
                    {
                        //устройство миниетюер моделей
                        byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/Gallery" + "/" + f.Name);
                        int byteLength = fileData.Length;
                        // Each remaining file is read again and decoded into its own texture;
                        // LoadImage resizes the 1×1 texture to the PNG's size.
                        Texture2D tex3 = new Texture2D(1, 1);
                        tex3.LoadImage(fileData);
                        Texture2D spriteTexture3 = tex3;

                        RawImage _templateTexture3 = Resources.Load<RawImage>("Images/Default 2");
                        // The texture is set on the template asset before copying, so each copy
                        // shows its own file's image.
                        _templateTexture3.GetComponent<RawImage>().texture = spriteTexture3;

                        int count3 = 1;

                        foreach (Transform child in _templateTexture3.transform)
                        {
                            child.name = f.Name + count3.ToString();
                            count3++;
                        }

                        float height = Screen.height;
                        // Width equals the screen height and height is half of it, for example
                        // (720, 360) on a 720-pixel-high screen.
                        _templateTexture3.rectTransform.sizeDelta = new Vector2(height * 1 / 1, height / 2 * 1);


                        RawImage multi = Instantiate(_templateTexture3, _templateTexture3.transform.position, Quaternion.identity);

                        multi.transform.SetParent(allObjects[i].transform);

                        // The texture is set again after copying; the template keeps the last
                        // file's image.
                        _templateTexture3.GetComponent<RawImage>().texture = spriteTexture3;
                    }

                    GameObject[] allObjects3 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

                    for (int j = 0; j < allObjects3.Length; j++)
                    {
                        if (allObjects3[j].name == "Gallery (2) (2)")
                        {
                            // Integer 1/1 is 1, so every active "Gallery (2) (2)" gets scale (1,
                            // 1, 1).
                            allObjects3[j].transform.localScale = new Vector3(1/1, 1/1, 1/1);
                        }
                    }

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Deletes the .gm file in MassiveOfSavedModels3 that matches the selected object, then
    /// rebuilds the first active "Content 3" from the PNGs in MassiveOfSavedPics2.
    /// </summary>
    public void DeleteStatFileAndRebuild()
    {
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels3");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            // The selected object's name must be the file name followed by "(Clone)3"; with
            // nothing selected, the name access throws.
            if (f.Name + "(Clone)3" == EventSystem.current.currentSelectedGameObject.name)
            {
                f.Delete();
            }
        }
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "Content 3")
                {

                    foreach (Transform child in allObjects[i].transform)
                    {
                        Destroy(child.gameObject);
                    }

                    DirectoryInfo dicInf3 = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedPics2");
                    FileInfo[] info3 = dicInf3.GetFiles("*.png");
                    foreach (FileInfo f in info3)
                    {
                        // The "Images/PicLoad3" asset's children are renamed to each file's name
                        // plus 1, 2, 3 before it is copied.
                        RawImage _templateTexture3 = Resources.Load<RawImage>("Images/PicLoad3");

                        int count3 = 1;

                        foreach (Transform child in _templateTexture3.transform)
                        {
                            child.name = f.Name + count3.ToString();
                            count3++;
                        }

                        float height = Screen.height;
                        _templateTexture3.rectTransform.sizeDelta = new Vector2(height * 8657f, height / 7284 * 1215f);


                        RawImage multi = Instantiate(_templateTexture3, _templateTexture3.transform.position, Quaternion.identity);

                        multi.transform.SetParent(allObjects[i].transform);
                    }

                    GameObject[] allObjects3 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

                    for (int j = 0; j < allObjects3.Length; j++)
                    {
                        if (allObjects3[j].name == "Gallery 3")
                        {
                            allObjects3[j].transform.localScale = new Vector3(-5181f, 6188f, -9634f);
                        }
                    }

                    // Returns after the first container, once "Gallery 3" has its fixed scale.
                    return;
                }
            }
        }
    }

    public void ReturnMainHideOptions()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OptionsPanel.SetActive(false);
    }

    public void ReturnMainHidePilon()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PilonPanel.SetActive(false);
    }

    public void HideSecondOpenButton()
    {
        OpenSecondPanelUI.SetActive(false);
    }

    /// <summary>
    /// Shows the main panels and the opener row, then rotates Scale by a fixed set of Euler angles
    /// in its own axes, on top of its current rotation.
    /// </summary>
    public void ShowMainAndRotateScaleTwo()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(true);
        Scale.transform.Rotate(2880f, 3168f, -2794f, Space.Self);
    }


    /// <summary>
    /// Moves MainAnaliticPanel 100 units along its local x axis. MoveAnaliticPanelLeft moves it
    /// back by the same amount.
    /// </summary>
    public void MoveAnaliticPanelRight()
    {
        MainAnaliticPanel.transform.Translate(100f, 0, 0);
        AnaliticClose.SetActive(false);
        AnaliticOpen.SetActive(true);
    }

    public void ReturnMainArchWallView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        ArchWallPanel.SetActive(false);
    }

    public void ShowOpenSecondAndHideSecond()
    {
        SecondPanelUI.SetActive(false);
        OpenSecondPanelUI.SetActive(true);
    }

    public void ShowPlateAnalyseFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlateAnalysePanel.SetActive(true);
    }

    public void ReturnMainVoronoyClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        VoronoyPanel.SetActive(false);
    }

    public void ReturnMainFromWall()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        WallPanel.SetActive(false);
    }


    /// <summary>
    /// Closes the manual solver and brings back both main panels and the opener row that the
    /// ShowManualSolver methods hid.
    /// </summary>
    public void ReturnMainShowSecondManual()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(true);
        ManualSolverPanel.SetActive(false);
    }

    public void ReturnMainPlateClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlateAnalysePanel.SetActive(false);
    }

    public void ReturnMainOptimizeClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OptimizePanel.SetActive(false);
    }

    public void ReturnMainClearLoadItems()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        LoadPanelUI.SetActive(false);

        foreach (Transform child in LoadPanel)
        {
            Destroy(child.gameObject);
        }
    }

    public void ShowManualSolverOnly()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        ManualSolverPanel.SetActive(true);
    }

    public void ShowPlateAnalyseView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlateAnalysePanel.SetActive(true);
    }

    public void ShowOptionsView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptionsPanel.SetActive(true);
    }

    public void ShowArchWallPanel()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        ArchWallPanel.SetActive(true);
    }

    public void ReturnMainSaveClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        SavePanelUI.SetActive(false);
    }

    public void ShowSaveView()
    {
        SavePanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ReturnMainResetCameraView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
    }

    /// <summary>
    /// Deletes a .gm file in MassiveOfSavedModels, then relists that folder into the first active
    /// "LoadPanelContent".
    /// </summary>
    public void UpdateLoadModel()
    {
        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            // Matching needs a selected UI object named the file name plus "1", the first child that
            // the thumbnail loaders name. With no match, nothing is deleted but the list is still
            // rebuilt.
            if (f.Name + "1" == EventSystem.current.currentSelectedGameObject.name)
            {
                f.Delete();
            }
        }
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "LoadPanelContent")
                {

                    // The old thumbnails are destroyed at the end of the frame; the rebuild below
                    // runs while they still exist.
                    foreach (Transform child in allObjects[i].transform)
                    {
                        Destroy(child.gameObject);
                    }

                    DirectoryInfo dicInf2 = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels");
                    FileInfo[] info2 = dicInf2.GetFiles("*.gm");
                    foreach (FileInfo f in info2)
                    {
                        RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage");

                        int count3 = 1;

                        // Unlike LoadPilonModelsFromFolder, the rebuild only renames the children
                        // and does not write the file name into the third child's Text.
                        foreach (Transform child in _templateImageLoad.transform)
                        {
                            child.name = f.Name + count3.ToString();
                            count3++;
                        }

                        float height = Screen.height;
                        // The size comes from the screen height, for example (1080, 540) when
                        // Screen.height is 1080.
                        _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * 1 / 1, height / 2 * 1);

                        RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                        multi.transform.SetParent(allObjects[i].transform);

                    }

                    GameObject[] allObjects3 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

                    for (int j = 0; j < allObjects3.Length; j++)
                    {
                        if (allObjects3[j].name == "Panel Load")
                        {
                            // Integer 1/1 evaluates to 1, so "Panel Load" gets scale (1, 1, 1).
                            allObjects3[j].transform.localScale = new Vector3(1 / 1, 1 / 1, 1 / 1);
                        }
                    }

                    return;
                }
            }
        }

    }


    /// <summary>
    /// Copies the text of the active label "отчет название 2 (2)" into ReportName. It throws if
    /// that label is missing or inactive.
    /// </summary>
    public void ReadModelNameView()
    {
        ReportName.text = GameObject.Find("отчет название 2 (2)").gameObject.GetComponent<Text>().text;
    }

    public void ShowPrometeyView()
    {
        PrometeyScene.SetActive(true);
    }

    public void HidePrometeyOverlay()
    {
        PrometeyScene.SetActive(false);
    }

    /// <summary>
    /// Reverses ShowPilonGenerator and ShowPilonGenFromMain, and also shows the opener row they
    /// hid.
    /// </summary>
    public void ShowMainAndHidePilonGen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(true);
        PilonGenPanel.SetActive(false);
        Constructor.SetActive(false);
        Diagramma.SetActive(false);
    }

    public void HideFonLayer()
    {
        FonPanel.SetActive(false);
    }

    /// <summary>
    /// Moves MainAnaliticPanel by a fixed local offset that adds up over calls, and shows
    /// AnaliticClose.
    /// </summary>
    public void MoveAnaliticPanelDown()
    {
        MainAnaliticPanel.transform.Translate(-7899f, 6267f, 7145f);
        AnaliticClose.SetActive(true);
        AnaliticOpen.SetActive(false);
    }

    /// <summary>
    /// Reads from the active label "отчет название 2 (2) (1)"; it throws if that label cannot be
    /// found.
    /// </summary>
    public void ReadModelNameFromLabel()
    {
        ReportName.text = GameObject.Find("отчет название 2 (2) (1)").gameObject.GetComponent<Text>().text;
    }

    public void ReturnMainClearLoadEntries()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        LoadPanelUI.SetActive(false);

        foreach (Transform child in LoadPanel)
        {
            Destroy(child.gameObject);
        }
    }

    public void ReturnMainPlaneClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlanePanel.SetActive(false);
    }

    /// <summary>
    /// Has the same effect as ShowLoadDxfPanel.
    /// </summary>
    public void ShowLoadDxfPanelView()
    {
        LoadDXF.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        CameraDisplay.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(true);
    }

    public void ReturnMainClearLoadRows()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        LoadPanelUI.SetActive(false);

        foreach (Transform child in LoadPanel)
        {
            Destroy(child.gameObject);
        }
    }

    public void ShowOpenSecondSwap()
    {
        SecondPanelUI.SetActive(false);
        OpenSecondPanelUI.SetActive(true);
    }

    public void ReturnMainPilonClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PilonPanel.SetActive(false);
    }

    public void ShowPilonGenFromMain()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        PilonGenPanel.SetActive(true);
        Diagramma.SetActive(true);
        Constructor.SetActive(true);
    }

    public void ShowPlanePanelView()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlanePanel.SetActive(true);
    }

    public void ReturnMainPlateView()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        PlateAnalysePanel.SetActive(false);
    }

    public void ShowManualSolverPanel()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        ManualSolverPanel.SetActive(true);
    }

    public void ReturnMainEffectivSave()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        EffectivPanel.SetActive(false);
    }

    public void ReturnMainDxfSaveClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        SaveDXFPanelUI.SetActive(false);
    }

    /// <summary>
    /// The same listing as LoadPilonModelsFromFolder over MassiveOfSavedModels5. It uses the
    /// container "LoadPanel5" and the template "Images/LoadImage5", then sets a fixed scale on
    /// "Panel Load5".
    /// </summary>
    public void LoadScanImagesFromFolder()
    {
        LoadPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);

        DirectoryInfo dicInf = new DirectoryInfo(Application.persistentDataPath + "/MassiveOfSavedModels5");
        FileInfo[] info = dicInf.GetFiles("*.gm");
        foreach (FileInfo f in info)
        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                // The container must be active during the search, or the file gets no thumbnail.
                if (allObjects[i].name == "LoadPanel5")
                {
                    //устройство миниетюер моделей
                    byte[] fileData = File.ReadAllBytes(Application.persistentDataPath + "/MassiveOfSavedModels5" + "/" + f.Name);
                    RawImage _templateImageLoad = Resources.Load<RawImage>("Images/LoadImage5");

                    int c1 = 1;
                    foreach (Transform child in _templateImageLoad.transform)
                    {
                        // For "m.gm" the children become "m.gm1", "m.gm2" and "m.gm3", and "m.gm3"
                        // shows "m.gm".
                        child.name = f.Name + c1.ToString();
                        c1++;
                        if (child.name == f.Name + 3.ToString())
                        {
                            child.GetComponent<Text>().text = f.Name;
                        }
                    }
                    float height = Screen.height;
                    _templateImageLoad.rectTransform.sizeDelta = new Vector2(height * -9291f, height / -3143f * 5690f);

                    RawImage multi = Instantiate(_templateImageLoad, _templateImageLoad.transform.position, Quaternion.identity);

                    multi.transform.SetParent(allObjects[i].transform);

                    break;
                }
            }
        }
        GameObject[] allObjects2 = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

        for (int i = 0; i < allObjects2.Length; i++)
        {
            if (allObjects2[i].name == "Panel Load5")
            {
                allObjects2[i].transform.localScale = new Vector3(3860f, -7744f, 2851f);
            }
        }

    }

    public void ShowCameraPanel()
    {
        CameraDisplay.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PhotoButton.SetActive(true);
        LoadButton.SetActive(true);
        LoadDXF.SetActive(true);
    }

    public void ShowPlateAnalyseOnly()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlateAnalysePanel.SetActive(true);
    }

    public void ReturnMainDxfSaveOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        SaveDXFPanelUI.SetActive(false);
    }

    public void ReturnMainPlaneOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        PlanePanel.SetActive(false);
    }

    public void ShowDxfSaveOpen()
    {
        SaveDXFPanelUI.SetActive(true);
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
    }

    public void ReturnMainOptionsClose()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        OptionsPanel.SetActive(false);
    }

    public void HidePrometeyPanel()
    {
        PrometeyScene.SetActive(false);
    }

    public void ShowOptimizeSession()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OptimizePanel.SetActive(true);
    }

    public void ReturnMainOptionsOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        OptionsPanel.SetActive(false);
    }

    public void ReturnMainArchWallOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        ArchWallPanel.SetActive(false);
    }

    public void ReturnMainLoadDxfOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        CameraDisplay.SetActive(false);
        PhotoButton.SetActive(false);
        LoadButton.SetActive(false);
        LoadDXF.SetActive(false);
        LoadDXFPanel.SetActive(false);
    }

    public void ReturnMainPlaneDone()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);

        PlanePanel.SetActive(false);
    }

    public void HideFonOverlay()
    {
        FonPanel.SetActive(false);
    }

    public void ShowArchWallOpen()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        ArchWallPanel.SetActive(true);
    }

    /// <summary>
    /// Hides the main panels and the opener row and rotates Scale by fixed Euler angles in its own
    /// axes, on top of its current rotation.
    /// </summary>
    public void RotateScaleNegative()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        OpenSecondPanelUI.SetActive(false);
        Scale.transform.Rotate(-7544f, 5573f, -2605f, Space.Self);
    }


    public void ReturnMainManualSolverOpen()
    {
        MainGeometryPanel.SetActive(true);
        MainAnaliticPanel.SetActive(true);
        OpenSecondPanelUI.SetActive(true);
        ManualSolverPanel.SetActive(false);
    }

    /// <summary>
    /// Moves MainGeometryPanel by a fixed local offset that adds up over calls, and shows MainClose
    /// again.
    /// </summary>
    public void MoveMainGeometryUpFar()
    {
        MainGeometryPanel.transform.Translate(992f, 4548f, 7271f);
        MainClose.SetActive(true);
        MainOpen.SetActive(false);
    }

    public void ShowPlateAnalyseOpen()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        PlateAnalysePanel.SetActive(true);
    }

    public void ShowArchWallHide()
    {
        MainGeometryPanel.SetActive(false);
        MainAnaliticPanel.SetActive(false);
        ArchWallPanel.SetActive(true);
    }

    /// <summary>
    /// Works like RescaleFromInputScale on "GM_Image2" objects: x and z are multiplied by the
    /// parsed factor and y is set to a fixed value. Text that cannot be parsed throws before any
    /// object changes.
    /// </summary>
    public void RescaleDimensionsFromInput()
    {
        decimal coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("en-SV")), System.Globalization.CultureInfo.InvariantCulture);

        try
        {
            coefassure = decimal.Parse((RescalePic.text).ToString(new CultureInfo("en-SV")), new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            });
        }
        catch { };

        {
            GameObject[] allObjects = GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);

            for (int i = 0; i < allObjects.Length; i++)
            {
                if (allObjects[i].name == "GM_Image2")
                {
                    float forxrsc = allObjects[i].transform.localScale.x;
                    float forzrsc = allObjects[i].transform.localScale.z;

                    // With factor 0.5, a scale of (4, 1, 6) gets x 2 and z 3, while y is replaced
                    // by the fixed value.
                    allObjects[i].transform.localScale = new Vector3(forxrsc * (float)coefassure, -9561f, forzrsc * (float)coefassure);
                }
            }
        }
    }

    /// <summary>
    /// Writes the scene's anchors and joints to MassiveOfSavedModels/&lt;name&gt;.gm. Each kind of
    /// object is found by name prefix among active objects, and each coordinate goes into its own
    /// float list. LoadStats rebuilds a model from these lists.
    /// </summary>
    public void SaveAnchorsToFile()
    {
        // Creating the folder before the existence check ensures that later listing methods
        // reading this folder have something to open.
        if (!Directory.Exists(Application.persistentDataPath + "/MassiveOfSavedModels"))
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/MassiveOfSavedModels");
        }

        // The model name comes from the Text component as typed. Empty text gives a file named
        // ".gm", and path characters in the name end up in the path.
        string _nameModelz = SaveInputField.GetComponent<Text>().text;

        // An existing file is left untouched: saving under a name already used writes nothing and
        // reports nothing.
        if (!File.Exists(Application.persistentDataPath + "/MassiveOfSavedModels" + "/" + _nameModelz + ".gm"))
        {
            // Each list receives one value per matching object, so the lists of a group stay the
            // same length. Pilon loads are the exception: they gain a value only for each child
            // actually found.
            List<float> _pilonsPosX = new List<float>();
            //Pilon параметры
            List<float> _pilonsPosY = new List<float>();
            List<float> _pilonsPosZ = new List<float>();

            List<float> _pilonsLoadLevelX = new List<float>();
            List<float> _pilonsLoadLevelY = new List<float>();
            List<float> _pilonsLoadLevelZ = new List<float>();




            List<float> _wallsPosX = new List<float>();
            //Wall Параметры
            List<float> _wallsPosY = new List<float>();
            List<float> _wallsPosZ = new List<float>();




            List<float> _planesPosX = new List<float>();
            //Plane Параметры
            List<float> _planesPosY = new List<float>();
            List<float> _planesPosZ = new List<float>();




            List<float> _archWallsPilonPosX = new List<float>();
            //Pilon Arch Wall Параметры
            List<float> _archWallsPilonPosY = new List<float>();
            List<float> _archWallsPilonPosZ = new List<float>();




            List<float> _arch2WallsPilonPosX = new List<float>();
            //Pilon Arch -(v ^ 4 - 1) ^ 2 Wall Anchor 
            List<float> _arch2WallsPilonPosY = new List<float>();
            List<float> _arch2WallsPilonPosZ = new List<float>();




            List<float> _pilonJointStartingPointX = new List<float>();
            //Pilon Joint
            List<float> _pilonJointStartingPointY = new List<float>();
            List<float> _pilonJointStartingPointZ = new List<float>();
            List<float> _pilonJointEndPointX = new List<float>();
            List<float> _pilonJointEndPointY = new List<float>();
            List<float> _pilonJointEndPointZ = new List<float>();






            List<float> _wallJointStartingPointX = new List<float>();
            //Wall Joint
            List<float> _wallJointStartingPointY = new List<float>();
            List<float> _wallJointStartingPointZ = new List<float>();
            List<float> _wallJointEndPointX = new List<float>();
            List<float> _wallJointEndPointY = new List<float>();
            List<float> _wallJointEndPointZ = new List<float>();

            //цикл добавления точек пилонов с подписями

            foreach (GameObject light1 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                // The prefix test is ordinal, so "Pilon Anchor for Save" must match exactly,
                // including case. Objects loaded by LoadAnchorsFromFile have other names and are
                // skipped.
                if (light1.name.StartsWith("Pilon Anchor for Save", StringComparison.Ordinal))
                {
                    _pilonsPosX.Add(light1.transform.position.x);
                    _pilonsPosY.Add(light1.transform.position.y);
                    _pilonsPosZ.Add(light1.transform.position.z);

                    // Only the sphere's direct children are checked. If a pilon lacks one of the
                    // three load children, its load list falls out of step with the position
                    // lists, and loading that file later can index past the end.
                    foreach (Transform child in light1.transform)
                    {
                        if (child.name == "Pilon Load DataX")
                        {
                            // float.Parse uses the current culture, the same one float.ToString
                            // used when the loader created this text. Text that is not a number
                            // throws here, before any file is opened.
                            _pilonsLoadLevelX.Add(float.Parse(child.GetComponent<Text>().text));
                        }
                        if (child.name == "Pilon Load DataY")
                        {
                            _pilonsLoadLevelY.Add(float.Parse(child.GetComponent<Text>().text));
                        }
                        if (child.name == "Pilon Load DataZ")
                        {
                            _pilonsLoadLevelZ.Add(float.Parse(child.GetComponent<Text>().text));
                        }
                    }
                }
            }

            foreach (GameObject light2 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                // "Pilon Arch Wall Anchor" and "Pilon Arch -(v^4 - 1)^2 Wall Anchor" differ after
                // "Pilon Arch ", so neither prefix picks up the other kind of anchor.
                if (light2.name.StartsWith("Pilon Arch Wall Anchor", StringComparison.Ordinal))
                {
                    _archWallsPilonPosX.Add(light2.transform.position.x);
                    _archWallsPilonPosY.Add(light2.transform.position.y);
                    _archWallsPilonPosZ.Add(light2.transform.position.z);
                }
            }

            foreach (GameObject light3 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (light3.name.StartsWith("Pilon Arch -(v^4 - 1)^2 Wall Anchor", StringComparison.Ordinal))
                {
                    _arch2WallsPilonPosX.Add(light3.transform.position.x);
                    _arch2WallsPilonPosY.Add(light3.transform.position.y);
                    _arch2WallsPilonPosZ.Add(light3.transform.position.z);
                }
            }

            // Only spheres named with the "for Save" prefix count. The "(2) (2)" spheres from
            // LoadAnchorsFromFile are not saved.
            foreach (GameObject light4 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (light4.name.StartsWith("Wall Anchor for Save", StringComparison.Ordinal))
                {
                    _wallsPosX.Add(light4.transform.position.x);
                    _wallsPosY.Add(light4.transform.position.y);
                    _wallsPosZ.Add(light4.transform.position.z);
                }
            }

            foreach (GameObject light5 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (light5.name.StartsWith("Plane Anchor for Save", StringComparison.Ordinal))
                {
                    _planesPosX.Add(light5.transform.position.x);
                    _planesPosY.Add(light5.transform.position.y);
                    _planesPosZ.Add(light5.transform.position.z);
                }
            }

            // Each pilon joint gives six values: the start point to lists 15–17 and the end point
            // to lists 18–20.
            foreach (GameObject light6 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (light6.name.StartsWith("Pilon Joint for Save", StringComparison.Ordinal))
                {
                    LineRenderer lineRenderer0 = light6.GetComponent<LineRenderer>();
                    Vector3[] positionsz0 = new Vector3[2];
                    // GetPositions fills at most as many entries as the array holds. The first two
                    // line positions are read, and a line with one position leaves the second as
                    // zero.
                    lineRenderer0.GetPositions(positionsz0);
                    _pilonJointStartingPointX.Add(positionsz0[0].x);
                    _pilonJointStartingPointY.Add(positionsz0[0].y);
                    _pilonJointStartingPointZ.Add(positionsz0[0].z);
                    _pilonJointEndPointX.Add(positionsz0[1].x);
                    _pilonJointEndPointY.Add(positionsz0[1].y);
                    _pilonJointEndPointZ.Add(positionsz0[1].z);
                }
            }

            foreach (GameObject light7 in GameObject.FindObjectsByType<GameObject>(FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID))
            {
                if (light7.name.StartsWith("Wall Joint for Save", StringComparison.Ordinal))
                {
                    LineRenderer lineRenderer7 = light7.GetComponent<LineRenderer>();
                    Vector3[] positionsz7 = new Vector3[2];
                    lineRenderer7.GetPositions(positionsz7);
                    _wallJointStartingPointX.Add(positionsz7[0].x);
                    _wallJointStartingPointY.Add(positionsz7[0].y);
                    _wallJointStartingPointZ.Add(positionsz7[0].z);
                    _wallJointEndPointX.Add(positionsz7[1].x);
                    _wallJointEndPointY.Add(positionsz7[1].y);
                    _wallJointEndPointZ.Add(positionsz7[1].z);
                }
            }

            // The scale is parsed with the invariant culture. An empty or comma-formatted value
            // throws here, before the FileStream below creates the file, so a failed save leaves
            // no empty file behind.
            float _coeffscalechoice = float.Parse(InputScaleValue.GetComponent<InputField>().text, System.Globalization.CultureInfo.InvariantCulture);

            List<float> _newScaleChosenByUser = new List<float>();
            _newScaleChosenByUser.Add(_coeffscalechoice);

            // FileMode.Create would replace a file, but the check above has already ruled out an
            // existing one.
            FileStream _fileStreamGM = new FileStream(Application.persistentDataPath + "/MassiveOfSavedModels" + "/" + _nameModelz + ".gm", FileMode.Create);
            // The order of the lists added below is the file format: the loaders read them by
            // index 0 to 30. Inserting or reordering a list shifts every later index.
            List<List<float>> _saveMassiv = new List<List<float>>();

            _saveMassiv.Add(_pilonsPosX);
            _saveMassiv.Add(_pilonsPosY);
            _saveMassiv.Add(_pilonsPosZ);

            _saveMassiv.Add(_wallsPosX);
            _saveMassiv.Add(_wallsPosY);
            _saveMassiv.Add(_wallsPosZ);

            _saveMassiv.Add(_planesPosX);
            _saveMassiv.Add(_planesPosY);
            _saveMassiv.Add(_planesPosZ);

            _saveMassiv.Add(_archWallsPilonPosX);
            _saveMassiv.Add(_archWallsPilonPosY);
            _saveMassiv.Add(_archWallsPilonPosZ);

            _saveMassiv.Add(_arch2WallsPilonPosX);
            _saveMassiv.Add(_arch2WallsPilonPosY);
            _saveMassiv.Add(_arch2WallsPilonPosZ);

            _saveMassiv.Add(_pilonJointStartingPointX);
            _saveMassiv.Add(_pilonJointStartingPointY);
            _saveMassiv.Add(_pilonJointStartingPointZ);
            _saveMassiv.Add(_pilonJointEndPointX);
            _saveMassiv.Add(_pilonJointEndPointY);
            _saveMassiv.Add(_pilonJointEndPointZ);

            _saveMassiv.Add(_wallJointStartingPointX);
            _saveMassiv.Add(_wallJointStartingPointY);
            _saveMassiv.Add(_wallJointStartingPointZ);
            _saveMassiv.Add(_wallJointEndPointX);
            _saveMassiv.Add(_wallJointEndPointY);
            _saveMassiv.Add(_wallJointEndPointZ);

            _saveMassiv.Add(_pilonsLoadLevelX);
            _saveMassiv.Add(_pilonsLoadLevelY);
            _saveMassiv.Add(_pilonsLoadLevelZ);
            // Index 30 holds one value, the scale; the loaders read it as element [30][0].
            _saveMassiv.Add(_newScaleChosenByUser);

            // Writing needs no binder. Reading back through SavedModelBinder works because only
            // List<List<float>> and the types it contains are written.
            BinaryFormatter _formatterSave = new BinaryFormatter();

            _formatterSave.Serialize(_fileStreamGM, _saveMassiv);
            _fileStreamGM.Close();

        }

    }

    /// <summary>
    /// Closes the coast panel only; the opener row that ShowCoastPanel hid stays hidden.
    /// </summary>
    public void HideCoastPanel()
    {

        CoastPanel.SetActive(false);

    }
    /// <summary>
    /// Undoes MoveAnaliticPanelRight by moving 100 units back along local x, and shows
    /// AnaliticClose.
    /// </summary>
    public void MoveAnaliticPanelLeft()
    {
        MainAnaliticPanel.transform.Translate(-100f, 0, 0);
        AnaliticClose.SetActive(true);
        AnaliticOpen.SetActive(false);

    }

    /// <summary>
    /// Copies the active label "отчет название 2" into ReportName; it throws if that label cannot
    /// be found.
    /// </summary>
    public void ReadReportNameFromScene()
    {
        ReportName.text = GameObject.Find("отчет название 2").gameObject.GetComponent<Text>().text;
    }

}
