using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class UpdateDialog : MonoBehaviour
{
    public GameObject dialogPanel;         // Панель окна обновления
    public TextMeshProUGUI versionText;    // Текст с версией
    public Button downloadButton;          // Кнопка для перехода на сайт для загрузки
    public Button cancelButton;            // Кнопка для отмены обновления
    public Dropdown Langvich;
    private string downloadUrl;            // URL для скачивания

    /// <summary>
    /// The panel stays hidden until one of the Show methods opens it.
    /// </summary>
    void Start()
    {
        // Скрываем диалог при старте
        dialogPanel.SetActive(false);

        // Добавляем обработчики событий на кнопки
        downloadButton.onClick.AddListener(DownloadUpdate);
        // Listeners are added once here; adding them again would run each handler twice per click.
        cancelButton.onClick.AddListener(CancelUpdate);
    }
    void CancelUpdate()
    {


        // Закрываем диалог, если отменили
        dialogPanel.SetActive(false);
    }
    /// <summary>
    /// downloadUrl stays null until a Show method has run.
    /// </summary>
    void DownloadUpdate()
    {


        // Открываем ссылку в браузере
        Application.OpenURL(downloadUrl);

        // Закрываем окно после перехода
        dialogPanel.SetActive(false);
    }
    public void ShowUpdateDialog(string newVersion, string url)
    {
        // Value 0 selects Russian and 1 English; any other value keeps the previous texts but
        // still opens the dialog.
        if (Langvich.value == 0)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "Доступно обновление до версии " + newVersion;

            // GetComponentInChildren returns the first TextMeshProUGUI under the button, so the
            // label must be that first one.
            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Скачать";
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Позже";
        }
        if (Langvich.value == 1)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "Available Update" + " " + newVersion;

            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Download";
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Not now";
        }

        // Each Show call overwrites the URL, so DownloadUpdate opens the one from the most
        // recently shown dialog.
        downloadUrl = url;

        // Показываем окно обновления
        dialogPanel.SetActive(true);
    }
    /// <summary>
    /// UpdateChecker calls this with the version and url from the server response.
    /// </summary>
    public void ShowUpdateAvailable(string newVersion, string url)
    {

        if (Langvich.value == 0)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "Доступно обновление до версии "+ newVersion;

            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Скачать".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Позже".ToString();
        }
                if (Langvich.value == 1)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "Available Update" +" "+ newVersion;

            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Download".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Not now".ToString();
        }

        downloadUrl = url;

        // Показываем окно обновления
        dialogPanel.SetActive(true);
    }

    /// <summary>
    /// This works the same way as the other Show methods; only the texts differ.
    /// </summary>
    public void ShowNewVersionDialog(string newVersion, string url)
    {

        if (Langvich.value == 0)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "Новая версия приложения доступна на сайте: " + newVersion;

            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Загрузить".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Позже".ToString();
        }
          if (Langvich.value == 1)
        {
            // Устанавливаем текст с номером новой версии
            versionText.text = "A new version of the application is available on the website: " + newVersion;

            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "Download".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Not now".ToString();
        }

        downloadUrl = url;

        // Показываем окно обновления
        dialogPanel.SetActive(true);
    }

    /// <summary>
    /// The download label is the same in both language branches, while the cancel label follows the
    /// language.
    /// </summary>
    public void ShowUpdateNotice(string newVersion, string url)
    {
        if (Langvich.value == 0)
        {
           
            versionText.text = " " + newVersion;

           
            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "reliz".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Позже".ToString();
        }
          if (Langvich.value == 1)
        {
           
            versionText.text = " " + newVersion;

           
            downloadButton.GetComponentInChildren<TextMeshProUGUI>().text = "reliz".ToString();
            cancelButton.GetComponentInChildren<TextMeshProUGUI>().text = "Not now".ToString();
        }


        downloadUrl = url;
        dialogPanel.SetActive(true);
    }
}
