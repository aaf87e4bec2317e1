/*
 * Shows or hides a welcome panel at start from a saved PlayerPrefs flag, and lets buttons switch
 * its agreement text between a Russian and an English object while relabelling a button. Either
 * close method writes the flag as 0, so the panel stays hidden on later launches; until then the
 * missing key defaults to 1.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class WelcomeController : MonoBehaviour
{
    public GameObject welcomePanel; // Панель, которую нужно скрыть
    /// <summary>
    /// Holds 1 to show the panel; any other stored value hides it.
    /// </summary>
    private const string WelcomeWindowKey = "ShowWelcomeWindow";
    public GameObject RusText;
    public GameObject EngText;
   public TextMeshProUGUI BtnLangvich;
    void Start()
    {
        // Загружаем значение из PlayerPrefs
        int showWelcomeWindow = PlayerPrefs.GetInt(WelcomeWindowKey, 1); // По умолчанию окно видно

        // Если показываем окно
        if (showWelcomeWindow == 1)
        {
            welcomePanel.SetActive(true);
        }
        else
        {
            welcomePanel.SetActive(false);
        }
    }
    /// <summary>
    /// Each Russian switch here leaves the same state: Russian text shown, English hidden, button
    /// labelled for Russian.
    /// </summary>
    public void SwitchToRussian()
    {
        RusText.SetActive(true);
        EngText.SetActive(false);
        BtnLangvich.text = " Соглашение";
    }
     public void RusAgrement()
    {
        RusText.SetActive(true);
        EngText.SetActive(false);
        BtnLangvich.text = " Соглашение".ToString();
    }
    public void EngAgrement()
    {
        RusText.SetActive(false);
        EngText.SetActive(true);
        BtnLangvich.text = " Agreement".ToString();
    }
    // Метод для закрытия окна
    public void OnCloseButtonPressed()
    {
        // PlayerPrefs keeps this across launches, so Start hides the panel next time.
        PlayerPrefs.SetInt(WelcomeWindowKey, 0); // Сохраняем, что окно закрыто
        welcomePanel.SetActive(false); // Скрываем окно
    }
    public void SwitchToRussianText()
    {
        RusText.SetActive(true);
        EngText.SetActive(false);
        BtnLangvich.text = " Соглашение";
    }
    public void DismissWelcome()
    {
        PlayerPrefs.SetInt(WelcomeWindowKey, 0); // Сохраняем, что окно закрыто
        welcomePanel.SetActive(false); // Скрываем окно
    }
    /// <summary>
    /// Mirror of the Russian switches: English shown, Russian hidden.
    /// </summary>
    public void SwitchToEnglishText()
    {
        RusText.SetActive(false);
        EngText.SetActive(true);
        BtnLangvich.text = " Agreement";
    }
    public void SwitchToRussianButton()
    {
       
        RusText.SetActive(true);
        EngText.SetActive(false);
        BtnLangvich.text = " Соглашение".ToString();
    }
        public void SwitchToRussianAlt()
    {
       
        RusText.SetActive(true);
        EngText.SetActive(false);
        BtnLangvich.text = " Соглашение".ToString();
    }
}
