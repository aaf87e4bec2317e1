/*
 * Handles menu buttons: scene switches, links chosen by language, and creation of data folders
 * under Application.persistentDataPath. Several scene switches first delete a save file when the
 * SaveOptions toggle is off, so leaving the toggle on keeps that file. Each link handler reads a
 * stored language index from a file through ReadIntArray and keeps it in DropLanguage. It then
 * opens one of two URLs for index 0 or 1. The folder methods create each directory only when its
 * existence check fails.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class MainMenuController : MonoBehaviour
{
    public Dropdown Langvich;
    /// <summary>
    /// Holds the language index read by the most recent link handler. Every such call overwrites
    /// it, and only that same call reads it.
    /// </summary>
    int DropLanguage;
    public Toggle SaveOptions;
    public void ExitToMainMenu()
    {
        // With the toggle off, the save is discarded before the scene loads. File.Exists keeps
        // Delete from running on a missing file, and the scene loads either way.
        if (!SaveOptions.isOn)
        {
            string SaveFile = System.IO.Path.Combine(Application.persistentDataPath, BarKeys.StringTable.bpl());
            if (System.IO.File.Exists(SaveFile))
                System.IO.File.Delete(SaveFile);
        }


        SceneManager.LoadScene(BarKeys.StringTable.bpm());
    }
    /// <summary>
    /// Unlike most other scene switches here, this one leaves save files in place.
    /// </summary>
    public void RunMenu()
    {

        // Menu


        SceneManager.LoadScene(BarKeys.StringTable.bpn());
    }
    public void RunEdotor()
    {
        // Редактор чертежей


        if (!SaveOptions.isOn)
        {
            string SaveFile22 = System.IO.Path.Combine(Application.persistentDataPath, BarKeys.StringTable.bpo());
            if (System.IO.File.Exists(SaveFile22))
                System.IO.File.Delete(SaveFile22);
        }


        SceneManager.LoadScene(BarKeys.StringTable.bpp());
    }
    /// <summary>
    /// Parses the byte layout that BinaryFormatter writes for a single int array, as
    /// RatePromptController saves it. The layout is a 0 header marker, 16 header bytes, a 15
    /// array-record marker, an object id, the element count, an 8 element-type marker, then the
    /// ints. A wrong marker throws SerializationException.
    /// </summary>
    private static int[] ReadIntArray(System.IO.Stream stream)
    {
        System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
        if (reader.ReadByte() != 0)
            throw new System.Runtime.Serialization.SerializationException();
        // The values of these header bytes are never checked.
        reader.ReadBytes(16);
        if (reader.ReadByte() != 15)
            throw new System.Runtime.Serialization.SerializationException();
        // The array's object id is read and discarded.
        reader.ReadInt32();
        int length = reader.ReadInt32();
        // The count must fit in the unread bytes at four per int, so a corrupt count cannot force
        // a huge allocation. For example, with 4 bytes left, length 1 passes and length 2 throws.
        if (reader.ReadByte() != 8 || length < 0 || length > (stream.Length - stream.Position) / 4)
            throw new System.Runtime.Serialization.SerializationException();
        int[] values = new int[length];
        // Values are read as little-endian int32s, BinaryReader's fixed byte order.
        for (int i = 0; i < length; i++)
            values[i] = reader.ReadInt32();
        return values;
    }
    public void OpenPrimaryLink()
    {
        // The one-element array is replaced by ReadIntArray's result. FileMode.Open throws
        // FileNotFoundException if the language file is absent, and an empty array makes
        // Language[0] throw IndexOutOfRangeException.
        int[] Language = new int[1];
        // The path is persistentDataPath with the table string appended directly, unlike the
        // deletes above that use Path.Combine, so any separator must come from the string.
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bpq(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        // Indexes 0 and 1 each pick their own URL. Any other stored value falls through, and
        // nothing opens.
        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bpr());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bps());

        }
    }
    public void telegramLoading()
    {
        int[] Language = new int[1];
        // This handler takes its language-file path from a different table entry than
        // OpenPrimaryLink.
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bpt());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bpu());

        }
    }
    public void Instruction()
    {

        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];
        // Both branches open the same table entry, so the language only decides whether a link
        // opens at all.
        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bpv());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bpv());

        }

    }
    /// <summary>
    /// Like RunMenu, this switch deletes no save file.
    /// </summary>
    public void LoadGameScene()
    {
        SceneManager.LoadScene(BarKeys.StringTable.bpw());
    }
    /// <summary>
    /// Follows the same discard-then-load pattern as ExitToMainMenu, with its own save-file and
    /// scene entries.
    /// </summary>
    public void ClearSaveAndLoadScene()
    {
        if (!SaveOptions.isOn)
        {
            string SaveFile22 = System.IO.Path.Combine(Application.persistentDataPath, BarKeys.StringTable.bpx());
            if (System.IO.File.Exists(SaveFile22))
                System.IO.File.Delete(SaveFile22);
        }


        SceneManager.LoadScene(BarKeys.StringTable.bpy());
    }
    /// <summary>
    /// Each existence check and its CreateDirectory call take separate table entries, so the
    /// directory created is the one named by the second entry. Directory.CreateDirectory also
    /// creates missing parent folders and does nothing if the folder already exists.
    /// </summary>
    public void EnsureDataFolders()
    {
        bool isExists = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bpz());
        if (!isExists)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqa());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqb()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqc());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqd()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqe());


        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqf()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqg());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqh()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqi());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqj()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqk());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bql()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqm());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqn()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqo());

        bool isExists2 = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqp());
        if (!isExists2)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqq());

        bool isExists3 = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bqr());
        if (!isExists3)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bqs());
    }
    /// <summary>
    /// Reads the same language entry as telegramLoading and Instruction.
    /// </summary>
    public void HelpButton()
    {
        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.hm(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bqt());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bqu());

        }
    }
    public void ClearSaveAndLoadLevel()
    {
        if (!SaveOptions.isOn)
        {
            string SaveFile = System.IO.Path.Combine(Application.persistentDataPath, BarKeys.StringTable.bqv());
            if (System.IO.File.Exists(SaveFile))
                System.IO.File.Delete(SaveFile);
        }


        SceneManager.LoadScene(BarKeys.StringTable.bqw());
    }
    public void ClearSaveAndLoadIntro()
    {
        if (!SaveOptions.isOn)
        {
            string SaveFile = System.IO.Path.Combine(Application.persistentDataPath, BarKeys.StringTable.bqx());
            if (System.IO.File.Exists(SaveFile))
                System.IO.File.Delete(SaveFile);
        }


        SceneManager.LoadScene(BarKeys.StringTable.bqy());
    }
    /// <summary>
    /// OpenLinkSetOne through OpenLinkSetFour follow the OpenPrimaryLink pattern, each with its own
    /// language-file entry and URL pair.
    /// </summary>
    public void OpenLinkSetOne()
    {
        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bqz(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.bra());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.brb());

        }
    }
    public void OpenLinkSetTwo()
    {
        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.brc(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.brd());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.bre());

        }
    }
    public void OpenLinkSetThree()
    {
        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.brf(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.brg());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.brh());

        }
    }
    public void OpenLinkSetFour()
    {
        int[] Language = new int[1];
        System.IO.FileStream open1 = new System.IO.FileStream(Application.persistentDataPath + BarKeys.StringTable.bri(), System.IO.FileMode.Open);
        Language = ReadIntArray(open1);
        open1.Close();
        DropLanguage = Language[0];

        if (DropLanguage == 0)
        {

            Application.OpenURL(BarKeys.StringTable.brj());

        }
        if (DropLanguage == 1)
        {

            Application.OpenURL(BarKeys.StringTable.brk());

        }
    }
    /// <summary>
    /// Performs the same folder setup as EnsureDataFolders, but here most checks and creates reuse
    /// one table entry per folder.
    /// </summary>
    public void CreatFolders()
    {
        bool isExists = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.brl());
        if (!isExists)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.brl());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.brm()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.brm());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.kt()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.kt());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.brn()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.ky());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.bro()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.bro());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.db()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.db());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.brp()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.brp());

        if (!System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.brq()))
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.brq());

        bool isExists2 = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.qd());
        if (!isExists2)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.qd());

        bool isExists3 = System.IO.Directory.Exists(Application.persistentDataPath + BarKeys.StringTable.yy());
        if (!isExists3)
            System.IO.Directory.CreateDirectory(Application.persistentDataPath + BarKeys.StringTable.yy());
    }

}
