/*
 * Shows a rating panel once after enough launches and opens links from its buttons. Start calls
 * UpdateRateCounter, which keeps a launch count in a file under persistentDataPath. It reads the
 * count with ReadIntArray and writes it back with BinaryFormatter as a one-element int array. Most
 * link buttons pick between two URLs by the Langvich dropdown's selected index. The dismiss, close
 * and hide handlers deactivate RatePanel, and some of them then open a link.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RatePromptController : MonoBehaviour
{
    public GameObject RatePanel;

    public Dropdown Langvich;
    void Start()
    {

        UpdateRateCounter();

    }
    public void HelpButton()
    {

        // value is the dropdown's selected option index, and options past the second open nothing.
        if (Langvich.value == 0)
        {

            Application.OpenURL(BarKeys.StringTable.brr());

        }
        if (Langvich.value == 1)
        {

            Application.OpenURL(BarKeys.StringTable.brs());

        }
    }
    public void OpenLanguageLinkOne()
    {
        if (Langvich.value == 0)
        {

            Application.OpenURL(BarKeys.StringTable.brt());

        }
        if (Langvich.value == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bru());

        }

    }
    /// <summary>
    /// Uses the same counting scheme as UpdateRateCounter, with a 6 to 60 window and 63 stored as
    /// the after-prompt value. Its existence check, read, write and create each use their own table
    /// entry.
    /// </summary>
    public void TrackRateLaunchCount()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + BarKeys.StringTable.brv()))
        {
            int[] RateGame = new int[1];
            System.IO.FileStream open4 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.brw(), System.IO.FileMode.Open);
            RateGame = ReadIntArray(open4);
            open4.Close();
            int RateGameObook = RateGame[0];
            RateGameObook++;
            // 63 stays above the window on every later increment, so the count never re-enters it.
            if (RateGameObook > 5 && RateGameObook < 61)
            {
                RatePanel.SetActive(true);
                RateGameObook = 63;
            }

            int[] rateObook = new int[1];
            rateObook[0] = RateGameObook;
            // FileMode.Open writes the new array over the old bytes from the start without
            // truncating the file.
            System.IO.FileStream save44 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.brx(), System.IO.FileMode.Open);
            (new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()).Serialize(save44, rateObook);
            save44.Close();
        }
        else
        {



            int[] valx = new int[1];
            valx[0] = 1;
            System.IO.FileStream save22 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bry(), System.IO.FileMode.Create);
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(save22, valx);
            save22.Close();

        }


    }


    /// <summary>
    /// Duplicates MainMenuController's parser for the BinaryFormatter int-array layout and reads
    /// back what this class serializes.
    /// </summary>
    private static int[] ReadIntArray(System.IO.Stream stream)
    {
        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        if (reader.ReadByte() != 0)
            throw new System.Runtime.Serialization.SerializationException();
        reader.ReadBytes(16);
        if (reader.ReadByte() != 15)
            throw new System.Runtime.Serialization.SerializationException();
        reader.ReadInt32();
        int length = reader.ReadInt32();
        if (reader.ReadByte() != 8 || length < 0 || length > (stream.Length - stream.Position) / 4)
            throw new System.Runtime.Serialization.SerializationException();
        int[] values = new int[length];
        for (int i = 0; i < length; i++)
            values[i] = reader.ReadInt32();
        return values;
    }

    public void DismissRatePanel()
    {

        RatePanel.SetActive(false);

    }

    public void HideRatePanelAndOpenLink()
    {
        RatePanel.SetActive(false);

        Application.OpenURL(BarKeys.StringTable.brz());

    }
    public void OpenLanguageLinkTwo()
    {
        if (Langvich.value == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bsa());

        }
        if (Langvich.value == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bsb());

        }
    }
    public void OpenStoreLink()
    {
        Application.OpenURL(BarKeys.StringTable.bsc());
    }
    public void OpenLanguageLinkThree()
    {
        if (Langvich.value == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bsd());

        }
        if (Langvich.value == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bse());

        }
    }
    public void HideRatePanelAndOpenSupport()
    {
        RatePanel.SetActive(false);

        Application.OpenURL(BarKeys.StringTable.bsf());

    }
    public void CloseRatePanel()
    {

        RatePanel.SetActive(false);

    }

    /// <summary>
    /// Counts launches in one file. A missing file gets 1; otherwise the stored value is
    /// incremented. The second launch reads 1 and stores 2. The sixth reads 5, reaches 6, shows
    /// RatePanel and stores 101.
    /// </summary>
    public void UpdateRateCounter()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + BarKeys.StringTable.bsh()))
        {
            int[] RateGame = new int[1];
            System.IO.FileStream open4 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bsh(), System.IO.FileMode.Open);
            RateGame = ReadIntArray(open4);
            open4.Close();
            int RateGameObook = RateGame[0];
            RateGameObook++;
            // 101 is above the 6 to 99 window and only grows, so the panel is shown once per
            // counter file. A deleted file restarts the count at 1.
            if (RateGameObook > 5 && RateGameObook < 100)
            {
                RatePanel.SetActive(true);
                RateGameObook = 101;
            }

            int[] rateObook = new int[1];
            rateObook[0] = RateGameObook;
            System.IO.FileStream save44 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bsh(), System.IO.FileMode.Open);
            (new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter()).Serialize(save44, rateObook);
            save44.Close();
        }
        else
        {



            int[] valx = new int[1];
            valx[0] = 1;
            // FileMode.Create makes the file, or truncates an existing one, before the first count
            // is written.
            System.IO.FileStream save22 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bsh(), System.IO.FileMode.Create);
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(save22, valx);
            save22.Close();

        }

    }
    public void HideRatePanel()
    {

        RatePanel.SetActive(false);

    }
    public void OpenLanguageLinkFour()
    {

        if (Langvich.value == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bsi());

        }
        if (Langvich.value == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bsj());

        }
    }
    public void OpenFeedbackLink()
    {
        Application.OpenURL(BarKeys.StringTable.bsg());
    }
    /// <summary>
    /// Opens the same table entry as OpenStoreLink after hiding the panel.
    /// </summary>
    public void HideRatePanelAndOpenStore()
    {
        RatePanel.SetActive(false);

        Application.OpenURL(BarKeys.StringTable.bsc());
    }
}
