/*
 * Sets three TextMeshPro labels plus a fourth on InfoDate, and shows one of two GameObjects,
 * according to which of two options a Unity Dropdown holds. The choice is kept as a one-element
 * int array in a BinaryFormatter file under Application.persistentDataPath. Start either writes
 * that file from the dropdown's current value or restores the dropdown from it, then calls
 * ChoseLangvich to fill the labels. The five text methods share one pattern: each builds four
 * two-entry string lists from BarKeys.StringTable and copies entry 0 or entry 1. RecordLangVal
 * writes the dropdown's current value back over the stored one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using TMPro;

public class LanguageSelector : MonoBehaviour
{
    /// <summary>
    /// Only option values 0 and 1 map to strings; any other value leaves every label and both
    /// objects as they were.
    /// </summary>
    public Dropdown Langvich;
    /// <summary>
    /// Set from the stored array only when Start finds an existing file; otherwise it stays at the
    /// int default of 0.
    /// </summary>
    int languageIndex;
    public TextMeshProUGUI text1;
    public TextMeshProUGUI text2;
    public TextMeshProUGUI text3;
    /// <summary>
    /// Its TextMeshProUGUI component receives the Info string and is fetched with GetComponent on
    /// every call.
    /// </summary>
    public GameObject InfoDate;
    /// <summary>
    /// Telegram and Linkedin are shown one at a time: value 0 activates Telegram, value 1 activates
    /// Linkedin.
    /// </summary>
    public GameObject Telegram;
    public GameObject Linkedin;
    public void ChoseLangvich()
    {
        // Each list holds one string per option, with index 0 for dropdown value 0 and index 1 for
        // value 1. Start calls this method, so these are the strings shown on launch.
        List<string> Sub = new List<string> { BarKeys.StringTable.bsq(), BarKeys.StringTable.bsr() };
        List<string> Title = new List<string> { BarKeys.StringTable.bss(), BarKeys.StringTable.bst() };
        List<string> Description = new List<string> { BarKeys.StringTable.bsu(), BarKeys.StringTable.bsv() };
        List<string> Info = new List<string> { BarKeys.StringTable.bsw(), BarKeys.StringTable.bsx() };
        // The two checks are separate ifs, but a dropdown value matches at most one, so one block
        // runs or none does.
        if (Langvich.value == 0)
        {
            text1.text = Sub[0];
            text2.text = Title[0];
            text3.text = Description[0];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[0];
            Telegram.SetActive(true);
            Linkedin.SetActive(false);
        }
        if (Langvich.value == 1)
        {
            text1.text = Sub[1];
            text2.text = Title[1];
            text3.text = Description[1];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[1];
            Telegram.SetActive(false);
            Linkedin.SetActive(true);

        }

    }

    /// <summary>
    /// Uses the same mapping as ChoseLangvich with another set of strings. It reads Langvich.value
    /// at call time and never touches the saved file.
    /// </summary>
    public void ApplyHeaderTexts()
    {
        List<string> Sub = new List<string> { BarKeys.StringTable.bsy(), BarKeys.StringTable.bsz() };
        List<string> Title = new List<string> { BarKeys.StringTable.bta(), BarKeys.StringTable.btb() };
        List<string> Description = new List<string> { BarKeys.StringTable.btc(), BarKeys.StringTable.btd() };
        List<string> Info = new List<string> { BarKeys.StringTable.bte(), BarKeys.StringTable.btf() };
        if (Langvich.value == 0)
        {
            text1.text = Sub[0];
            text2.text = Title[0];
            text3.text = Description[0];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[0];
            Telegram.SetActive(true);
            Linkedin.SetActive(false);
        }
        if (Langvich.value == 1)
        {
            text1.text = Sub[1];
            text2.text = Title[1];
            text3.text = Description[1];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[1];
            Telegram.SetActive(false);
            Linkedin.SetActive(true);

        }
    }

    /// <summary>
    /// Same value-to-index mapping as the other text methods, with its own strings.
    /// </summary>
    public void ApplyMenuTexts()
    {
        List<string> Sub = new List<string> { BarKeys.StringTable.btg(), BarKeys.StringTable.bth() };
        List<string> Title = new List<string> { BarKeys.StringTable.bti(), BarKeys.StringTable.btj() };
        List<string> Description = new List<string> { BarKeys.StringTable.btk(), BarKeys.StringTable.btl() };
        List<string> Info = new List<string> { BarKeys.StringTable.btm(), BarKeys.StringTable.btn() };
        if (Langvich.value == 0)
        {
            text1.text = Sub[0];
            text2.text = Title[0];
            text3.text = Description[0];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[0];
            Telegram.SetActive(true);
            Linkedin.SetActive(false);
        }
        if (Langvich.value == 1)
        {
            text1.text = Sub[1];
            text2.text = Title[1];
            text3.text = Description[1];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[1];
            Telegram.SetActive(false);
            Linkedin.SetActive(true);

        }
    }

    /// <summary>
    /// Same value-to-index mapping as the other text methods, with its own strings.
    /// </summary>
    public void ApplyFormTexts()
    {
        List<string> Sub = new List<string> { BarKeys.StringTable.bto(), BarKeys.StringTable.btp() };
        List<string> Title = new List<string> { BarKeys.StringTable.btq(), BarKeys.StringTable.btr() };
        List<string> Description = new List<string> { BarKeys.StringTable.bts(), BarKeys.StringTable.btt() };
        List<string> Info = new List<string> { BarKeys.StringTable.btu(), BarKeys.StringTable.btv() };
        if (Langvich.value == 0)
        {
            text1.text = Sub[0];
            text2.text = Title[0];
            text3.text = Description[0];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[0];
            Telegram.SetActive(true);
            Linkedin.SetActive(false);
        }
        if (Langvich.value == 1)
        {
            text1.text = Sub[1];
            text2.text = Title[1];
            text3.text = Description[1];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[1];
            Telegram.SetActive(false);
            Linkedin.SetActive(true);

        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // When no file exists yet, the dropdown's current value becomes the stored choice and the
        // dropdown itself is left unchanged.
        if (!File.Exists(Application.persistentDataPath + BarKeys.StringTable.hm()))
        {
            int[] vjv = new int[1];
            vjv[0] = Langvich.value;
            // FileMode.Create makes a new file or truncates an old one, so the serialized array is
            // the whole content.
            FileStream sdsa = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Create);
            // Written as the int[] that every screen's Start reads back with BinaryFormatter.
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(sdsa, vjv);
            sdsa.Close();

        }
        else
        {
            int[] savedLanguage = new int[1];

            FileStream m = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);
            // The cast needs the file to hold a serialized int[], which is the shape both the
            // branch above and RecordLangVal write.
            savedLanguage = (int[])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(m);
            m.Close();

            languageIndex = savedLanguage[0];

            if (Langvich != null)
            {
                // Example: a stored 1 moves the dropdown to its second option before ChoseLangvich
                // runs, so the labels get entry 1 and Linkedin is shown.
                Langvich.value = savedLanguage[0];
            }
        }
        // Runs after either branch, so the labels match the dropdown once Start finishes, as long
        // as the value is 0 or 1.
        ChoseLangvich();
    }

    public void ApplyFooterTexts()
    { List<string> Sub = new List<string> { BarKeys.StringTable.buc(), BarKeys.StringTable.bud() };
        List<string> Title = new List<string> { BarKeys.StringTable.bue(), BarKeys.StringTable.buf() };
        List<string> Description = new List<string> { BarKeys.StringTable.bug(), BarKeys.StringTable.buh() };
        List<string> Info = new List<string> { BarKeys.StringTable.bui(), BarKeys.StringTable.buj() };
        if (Langvich.value == 0)
        {
            text1.text = Sub[0];
            text2.text = Title[0];
            text3.text = Description[0];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[0];
            Telegram.SetActive(true);
            Linkedin.SetActive(false);
        }
        if (Langvich.value == 1)
        {
            text1.text = Sub[1];
            text2.text = Title[1];
            text3.text = Description[1];
            InfoDate.GetComponent<TextMeshProUGUI>().text = Info[1];
            Telegram.SetActive(false);
            Linkedin.SetActive(true);

        }
    }

    /// <summary>
    /// Saves the current dropdown value over the file's int[].
    /// </summary>
    public void RecordLangVal()
    {
        // Keeps the one-element shape that Start deserializes and reads at index 0.
        int[] vjv = new int[1];
        vjv[0] = Langvich.value;
        // FileMode.Open writes from the start of the existing file without truncating it.
        FileStream sdsa = new FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), FileMode.Open);
        new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(sdsa, vjv);
        sdsa.Close();
    }
}
