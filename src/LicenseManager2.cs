/*
 * Drives a license screen: it downloads a spreadsheet to persistentDataPath, and Update polls for
 * that file so that ActivateLicense checks it as soon as it appears and then deletes it.
 * Activation_licence scans every sheet for a row whose column 5 matches this device's unique
 * identifier or its domain-and-user string, and decides from that row's start date and day count
 * whether to enable the RunBIM button. The ImportLicenseFile methods run the same check on files
 * at other fixed names. The Show methods either print an identity string or reset the status text
 * and restart the download. All user-facing text comes from two-entry lists chosen by the Langvich
 * dropdown value.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using TMPro;
using ExcelDataReader;
using System.Security.Cryptography;

public class LicenseManager2 : MonoBehaviour
{
    public Dropdown Langvich;
    public GameObject ButtomRun;

    public TMP_InputField serialID;
    public GameObject RunBIM;

    public GameObject InfoDate;
    public GameObject Infotech;
    public GameObject ButtonLic;
    public GameObject TextButton;

    public GameObject StatusConnect;

    public TMP_InputField UserDomainInput;
    public TMP_InputField UserNameInput;
    public TMP_InputField MachineNameInput;

    public TextMeshProUGUI test;

    /// <summary>
    /// Each list below gets exactly two entries in the constructor and is indexed by
    /// Langvich.value, so any dropdown value above 1 would throw ArgumentOutOfRangeException.
    /// </summary>
    private List<string> Connect_to;
    private List<string> listCondition;
    private List<string> listConnectCheck;
    private List<string> listConnectCouna;
    private List<string> listActivationActive;
    private List<string> listActivationUnactive;
    private List<string> listActivationDateOld;

    /// <summary>
    /// Joins domain and user with the cuz separator; only the cwi separator used by
    /// ShowLicenseIdentity matches what Activation_licence compares against.
    /// </summary>
    public void ShowDeviceIdentity()
    {
        string combinedValue = Environment.UserDomainName + BarKeys.StringTable.cuz() + Environment.UserName;
        test.text = combinedValue;
    }

    /// <summary>
    /// Update calls this as soon as the downloaded file exists; it checks the file, enables RunBIM
    /// on success and then removes the file.
    /// </summary>
    public void ActivateLicense()
    {
        serialID.text = SystemInfo.deviceUniqueIdentifier;//ID

        InfoDate.GetComponent<TextMeshProUGUI>().text = listConnectCheck[Langvich.value];//condition 
        int flag_1 = Activation_licence(Application.persistentDataPath + BarKeys.StringTable.cuy());
        StatusConnect.GetComponent<TextMeshProUGUI>().text = listCondition[Langvich.value];//condition
        if (flag_1 == 1)
        {

            RunBIM.GetComponent<Button>().interactable = true;
        }
        // Deleting the file is what stops Update from calling this method again on every following
        // frame; a new download recreates it.
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cuy()))//delete
        {
            File.Delete(Application.persistentDataPath + BarKeys.StringTable.cuy());
        }
    }

    void Start ()
    {
        serialID.text = SystemInfo.deviceUniqueIdentifier;//ID
        Debug.Log(SystemInfo.operatingSystem);
        UserDomainInput.text = Environment.UserDomainName;
        UserNameInput.text = Environment.UserName;
        MachineNameInput.text = Environment.MachineName;
        // Clearing an earlier download first means Update only reacts to a file written by the
        // request started below.
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cuy()))//delete
        {
            File.Delete(Application.persistentDataPath + BarKeys.StringTable.cuy());
        }
        StatusConnect.GetComponent<TextMeshProUGUI>().text = Connect_to[Langvich.value] + BarKeys.StringTable.cum();//condition

        StartCoroutine(GetRequestsTextures());

        // The license file comes from GetRequestsTextures; each of the three calls below saves
        // another response under a name built from its first argument.
        string panelName = BarKeys.StringTable.qc();
        StartCoroutine(GetRequests(BarKeys.StringTable.qg(), panelName));

        string urlRulesOfConstruction = BarKeys.StringTable.cvp();
        StartCoroutine(GetRequests(BarKeys.StringTable.wq(), urlRulesOfConstruction));

        string urlStandamProjects = BarKeys.StringTable.cvq();
        StartCoroutine(GetRequests(BarKeys.StringTable.zf(), urlStandamProjects));

    }
    /// <summary>
    /// Sends a request with the method from qf() and streams the body straight into the file that
    /// Update polls, and removeFileOnAbort deletes the partial file if the request is aborted. The
    /// coroutine ends once the request completes, without checking its result.
    /// </summary>
    private IEnumerator GetRequestsTextures()
    {

        string url = BarKeys.StringTable.cux();
        string path = Application.persistentDataPath + BarKeys.StringTable.cuy();
        UnityWebRequest Session = new UnityWebRequest(url);
        Session.method = BarKeys.StringTable.qf();
        DownloadHandlerFile downloadHandlerFile = new DownloadHandlerFile(path);
        downloadHandlerFile.removeFileOnAbort = true;
        Session.downloadHandler = downloadHandlerFile;
        yield return Session.SendWebRequest();
    }

    /// <summary>
    /// The first argument only builds the file name (qd prefix, then the name, then qe suffix) and
    /// the second is the request URL, so the callers in Start pass the URL second.
    /// </summary>
    private IEnumerator GetRequests(string panelName, string url)
    {

        string path = Application.persistentDataPath + BarKeys.StringTable.qd() + panelName + BarKeys.StringTable.qe();
        
        UnityWebRequest Session = new UnityWebRequest(url);
        Session.method = BarKeys.StringTable.qf();
        DownloadHandlerFile downloadHandlerFile = new DownloadHandlerFile(path);
        downloadHandlerFile.removeFileOnAbort = true;
        Session.downloadHandler = downloadHandlerFile;
        yield return Session.SendWebRequest();
    }
    /// <summary>
    /// Restarting the download recreates the file, which Update then hands to ActivateLicense.
    /// </summary>
    public void RetryLicenseDownload()
    {
        StatusConnect.GetComponent<TextMeshProUGUI>().text = Connect_to[Langvich.value] + BarKeys.StringTable.cvr();//condition

        StartCoroutine(GetRequestsTextures());

    }

    /// <summary>
    /// Same steps as ActivateLicense but reads the cvs file, which Update does not poll, so it runs
    /// only when called; the existence check and the delete use their own keys.
    /// </summary>
    public void ImportLicenseFile()
    {
        serialID.text = SystemInfo.deviceUniqueIdentifier;//ID

        InfoDate.GetComponent<TextMeshProUGUI>().text = listConnectCheck[Langvich.value];//condition 
        int flag_1 = Activation_licence(Application.persistentDataPath + BarKeys.StringTable.cvs());
        StatusConnect.GetComponent<TextMeshProUGUI>().text = listCondition[Langvich.value];//condition
        if (flag_1 == 1)
        {

            RunBIM.GetComponent<Button>().interactable = true;
        }
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cvt()))//delete
        {
            File.Delete(Application.persistentDataPath + BarKeys.StringTable.cvu());
        }
    }
    public void ShowOfflineStatus()
    {
        StatusConnect.GetComponent<TextMeshProUGUI>().text = Connect_to[Langvich.value] + BarKeys.StringTable.cum();//condition

        StartCoroutine(GetRequestsTextures());

    }

    /// <summary>
    /// The lists are built in the constructor, so they exist before Start and before any UI
    /// callback; entries 0 and 1 are the two variants picked by the dropdown value.
    /// </summary>
    public LicenseManager2()
    {
        List<string> list1 = new List<string>();
        list1.Add(BarKeys.StringTable.cvv());
        list1.Add(BarKeys.StringTable.cuq());
        this.Connect_to = list1;
        List<string> list2 = new List<string>();
        list2.Add(BarKeys.StringTable.cvw());
        list2.Add(BarKeys.StringTable.cus());
        this.listCondition = list2;
        List<string> list3 = new List<string>();
        list3.Add(BarKeys.StringTable.cvx());
        list3.Add(BarKeys.StringTable.cvy());
        this.listConnectCheck = list3;
        List<string> list4 = new List<string>();
        list4.Add(BarKeys.StringTable.cut());
        list4.Add(BarKeys.StringTable.cuu());
        this.listConnectCouna = list4;
        List<string> list5 = new List<string>();
        list5.Add(BarKeys.StringTable.cvz());
        list5.Add(BarKeys.StringTable.cwa());
        this.listActivationActive = list5;
        List<string> list6 = new List<string>();
        list6.Add(BarKeys.StringTable.cwb());
        list6.Add(BarKeys.StringTable.cwc());
        this.listActivationUnactive = list6;
        List<string> list7 = new List<string>();
        list7.Add(BarKeys.StringTable.bsw());
        list7.Add(BarKeys.StringTable.bsx());
        this.listActivationDateOld = list7;
    }

    /// <summary>
    /// Like ShowOfflineStatus and ShowTimeoutStatus, only the status suffix differs, and each
    /// restarts the license download.
    /// </summary>
    public void ShowFailedStatus()
    {
        StatusConnect.GetComponent<TextMeshProUGUI>().text = Connect_to[Langvich.value] + BarKeys.StringTable.cwd();//condition

        StartCoroutine(GetRequestsTextures());

    }
    public void ShowRegistrationIdentity()
    {
        string combinedValue = Environment.UserDomainName + BarKeys.StringTable.cwe() + Environment.UserName;
        test.text = combinedValue;
    }
    public void ShowTimeoutStatus()
    {
        StatusConnect.GetComponent<TextMeshProUGUI>().text = Connect_to[Langvich.value] + BarKeys.StringTable.cwf();//condition

        StartCoroutine(GetRequestsTextures());

    }
    public void ShowSessionIdentity()
    {
        string combinedValue = Environment.UserDomainName + BarKeys.StringTable.cwg() + Environment.UserName;
        test.text = combinedValue;
    }

    /// <summary>
    /// Returns 1 when the last row matching this machine still has days left, otherwise 0, and
    /// updates InfoDate, Infotech and the license button along the way. File.Open throws
    /// FileNotFoundException if nothing exists at path.
    /// </summary>
    int Activation_licence(string path)
    {
        InfoDate.GetComponent<TextMeshProUGUI>().text = listConnectCheck[Langvich.value];//condition 
        int flag_1 = 0;
        FileInfo file = new FileInfo(path);
        using (var stream = File.Open(path, FileMode.Open, FileAccess.Read))//read file
        {
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                // NextResult moves through every worksheet, not just the first, and a later
                // matching row overwrites what an earlier one set, so the last match decides the
                // result.
                do
                {
                    while (reader.Read()) //Each ROW
                    {

                        // Each row needs values in columns 3, 4 and 5; an empty cell yields null,
                        // and ToString on it would throw.
                        string device_id = reader.GetValue(5).ToString();
                        // The alternative identity is domain, the cwi separator and the user name,
                        // the same string ShowLicenseIdentity displays.
                        string ID_ = Environment.UserDomainName + BarKeys.StringTable.cwi() + Environment.UserName;
                        if (device_id == SystemInfo.deviceUniqueIdentifier.ToString() || device_id == ID_)
                        {
                            // Column 3 is the start date, parsed with the current culture, and
                            // column 4 is the allowed number of days. Example: a start date ten
                            // days before today and 30 in column 4 give days 10 and days_2 30, so
                            // the license is active and InfoDate shows 20 followed by the
                            // listConnectCouna text.
                            DateTime first = DateTime.Parse(reader.GetValue(3).ToString());
                            TimeSpan second = DateTime.Today - first;
                            double days = second.TotalDays;
                            double days_2 = Convert.ToDouble(reader.GetValue(4).ToString());
                            if (days_2 > days)
                            {
                                flag_1 = 1;
                                InfoDate.GetComponent<TextMeshProUGUI>().text = (((days_2 - days)).ToString() + listConnectCouna[Langvich.value]);
                                Infotech.GetComponent<TextMeshProUGUI>().text = BarKeys.StringTable.hh();
                                ButtonLic.GetComponent<Image>().color = Color.green;
                                TextButton.GetComponent<TextMeshProUGUI>().text = listActivationActive[Langvich.value];

                            }
                            // Reaching the allowed count counts as expired: with 30 allowed and 30
                            // elapsed, days_2 > days is false and this branch sets flag_1 to 0.
                            if (days_2 <= days)
                            {
                                flag_1 = 0;
                                InfoDate.GetComponent<TextMeshProUGUI>().text = listActivationUnactive[Langvich.value];
                                Infotech.GetComponent<TextMeshProUGUI>().text = listActivationDateOld[Langvich.value];
                            }
                        }
                    }
                } while (reader.NextResult());
            }
        }
        // This also covers the case where no row matched at all, so Infotech then shows the
        // expired text.
        if (flag_1 == 0)
        {
            Infotech.GetComponent<TextMeshProUGUI>().text = listActivationDateOld[Langvich.value];
        }
        return flag_1;
    }
    public void ShowLicenseIdentity()
    {
        string combinedValue = Environment.UserDomainName + BarKeys.StringTable.cwi() + Environment.UserName;
        test.text = combinedValue;
    }

    /// <summary>
    /// Polls every frame; the file appears once the download started in Start, RetryLicenseDownload
    /// or a Show status method creates it.
    /// </summary>
    void Update()
    {
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cuy()))
        {
            ActivateLicense();
        }
    }

    /// <summary>
    /// Variant of ImportLicenseFile that reads the cwm file and checks and deletes with keys cwn
    /// and cwo.
    /// </summary>
    public void ImportLicenseFileC()
    {
        serialID.text = SystemInfo.deviceUniqueIdentifier;//ID

        InfoDate.GetComponent<TextMeshProUGUI>().text = listConnectCheck[Langvich.value];//condition 
        int flag_1 = Activation_licence(Application.persistentDataPath + BarKeys.StringTable.cwm());
        StatusConnect.GetComponent<TextMeshProUGUI>().text = listCondition[Langvich.value];//condition
        if (flag_1 == 1)
        {

            RunBIM.GetComponent<Button>().interactable = true;
        }
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cwn()))//delete
        {
            File.Delete(Application.persistentDataPath + BarKeys.StringTable.cwo());
        }
    }

    /// <summary>
    /// Variant of ImportLicenseFile that reads the cwp file and checks and deletes with keys cwq
    /// and cwr.
    /// </summary>
    public void ImportLicenseFileD()
    {
        serialID.text = SystemInfo.deviceUniqueIdentifier;//ID

        InfoDate.GetComponent<TextMeshProUGUI>().text = listConnectCheck[Langvich.value];//condition 
        int flag_1 = Activation_licence(Application.persistentDataPath + BarKeys.StringTable.cwp());
        StatusConnect.GetComponent<TextMeshProUGUI>().text = listCondition[Langvich.value];//condition
        if (flag_1 == 1)
        {

            RunBIM.GetComponent<Button>().interactable = true;
        }
        if (File.Exists(Application.persistentDataPath + BarKeys.StringTable.cwq()))//delete
        {
            File.Delete(Application.persistentDataPath + BarKeys.StringTable.cwr());
        }
    }
}
