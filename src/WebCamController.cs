/*
 * Shows the first webcam's live feed on a RawImage and each frame keeps its aspect ratio, vertical
 * mirroring and rotation in step with the device. On request it saves the current frame as a PNG
 * under the persistent data path and reloads it as a texture. That texture goes onto one object's
 * mesh material, and a second object is scaled to the photo's proportions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WebCamController : MonoBehaviour
{
    /// <summary>
    /// Becomes true only after the feed starts playing. Update and CaptureAndApplyPhoto return
    /// immediately while it is false.
    /// </summary>
    bool camAvailable; //USE THIS TO CODE COMPONENTS THAT ARE EXECUTED ONLY IF THE CAMERA IS READY
    WebCamTexture webcamTexture;
    Texture defaultBackground;
    /// <summary>
    /// Holds the texture currently on the mesh, so the previous photo can be destroyed when a new
    /// one replaces it.
    /// </summary>
    Texture2D lastPhoto;
    public RawImage background;
    public AspectRatioFitter fit; //adjust the screen to the phone
    public GameObject texture;
    public GameObject gameObj;

    // Start is called before the first frame update
    void Start()
    {
        defaultBackground = background.texture;
        WebCamDevice[] devices = WebCamTexture.devices;

        if (devices.Length == 0)
        {
            camAvailable = false;
            return;
        }
        // Asks for the screen's resolution, but the device may deliver another, which is why
        // Update reads width and height every frame.
        webcamTexture = new WebCamTexture(devices[0].name, Screen.width, Screen.height);

        if (webcamTexture == null)
        {
            Debug.Log(BarKeys.StringTable.nb());
            return;
        }
        webcamTexture.Play();
        background.texture = webcamTexture; //replace the background with the camera texture
        camAvailable = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!camAvailable) return;

        float ratio = (float)webcamTexture.width / (float)webcamTexture.height;
        fit.aspectRatio = ratio;

        float scaleY = webcamTexture.videoVerticallyMirrored ? -1f : 1f;

        background.rectTransform.localScale = new Vector3(1f, scaleY, 1f);

        // Negating the reported angle turns the image back upright. For example, a reported 90
        // becomes -90 about Z.
        int orient = -webcamTexture.videoRotationAngle;
        background.rectTransform.localEulerAngles = new Vector3(0, 0, orient);
    }

    public void CaptureAndApplyPhoto()
    {
        if (!camAvailable) return;

        Texture2D photo = new Texture2D(webcamTexture.width, webcamTexture.height);
        photo.SetPixels(webcamTexture.GetPixels());
        photo.Apply();

        System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.ni());
        string timeName = DateTime.Now.ToString(BarKeys.StringTable.nj());
        System.IO.File.WriteAllBytes(Application.persistentDataPath + BarKeys.StringTable.ky() + timeName + BarKeys.StringTable.nk(), photo.EncodeToPNG());

        byte[] fileData;
        // The PNG just written is read back, and LoadImage resizes the 1x1 texture to the image's
        // real dimensions.
        fileData = System.IO.File.ReadAllBytes(Application.persistentDataPath + BarKeys.StringTable.ky() + timeName + BarKeys.StringTable.nk());
        Destroy(photo);
        photo = new Texture2D(1, 1);
        photo.LoadImage(fileData);
        Texture2D loadedTexture = photo;
        if (lastPhoto != null) Destroy(lastPhoto);
        lastPhoto = loadedTexture;
        texture.GetComponent<MeshRenderer>().material.mainTexture = loadedTexture;
        // For example, a 640x480 photo gives aspect 0.75 and a Z scale of 9.525, so X stays 12.7
        // and Z follows the photo's shape.
        float aspect = (float)photo.height / (float)photo.width;
        float planeZ = aspect * 12.7f;
        gameObj.transform.localScale = new Vector3(12.7f, 0.4f, planeZ);
    }
}
