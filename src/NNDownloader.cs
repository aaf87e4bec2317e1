/*
 * Downloads six Excel workbooks of network weights and biases into a folder under persistent data,
 * parses them on worker threads into three sets of four weight matrices and four bias vectors, and
 * hands every array to a FemNetController. DownLoadNN starts the run. A coroutine waits for all
 * downloads, then waits for the parsing task, then copies the fields to the target, updating the
 * button, progress bar and status text along the way. The parsed arrays sit in this component's
 * fields between the background parse and the main-thread assignment. A failed download or parse
 * turns the bar red and re-enables the button without assigning anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ExcelDataReader;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class NNDownloader : MonoBehaviour
{
    /// <summary>
    /// When left empty in the inspector, Awake falls back to a FemNetController on the same
    /// GameObject.
    /// </summary>
    [SerializeField] FemNetController target;
    [SerializeField] Button downloadButton;
    [SerializeField] Image progressBar;
    [SerializeField] TMP_Text statusText;
    string folderPath_Nueral;
    /// <summary>
    /// Three sets of four layers each: the unsuffixed, Mx and My groups, each filled by one of the
    /// LoadAndAssignTensor_weights loaders.
    /// </summary>
    double[,] weights1, weights2, weights3, weights4, weights1Mx, weights2Mx, weights3Mx, weights4Mx, weights1My, weights2My, weights3My, weights4My;
    double[] bias1, bias2, bias3, bias4, bias1Mx, bias2Mx, bias3Mx, bias4Mx, bias1My, bias2My, bias3My, bias4My;
    /// <summary>
    /// Set by DownloadNeuronFiles and read by UpLoadNeuronWeight as soon as the downloads finish.
    /// </summary>
    bool downloadFailed;


    void Awake()
    {
        folderPath_Nueral = Path.Combine(Application.persistentDataPath, "NueralNetwork");
        // CreateDirectory does nothing when the folder already exists, and every
        // DownloadHandlerFile below writes into this folder.
        Directory.CreateDirectory(folderPath_Nueral);

        if (!target) target = GetComponent<FemNetController>();
        // Makes code-page encodings available to ExcelDataReader, which relies on them when it
        // reads workbooks.
        Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    public void DownLoadNN()
    {
        // Without a licence the method returns before it touches the UI or starts any download.
        if (!LicenseGate.IsLicensed()) return;

        if (downloadButton)
        {
            // Disabled so a second run cannot start while one is in progress; both the failure
            // path and the finished path turn it back on.
            downloadButton.interactable = false;
        }

        if (progressBar)
        {
            progressBar.color = Color.white;
            progressBar.fillAmount = 0f;
        }

        if (statusText)
        {
            statusText.text = "Downloading Neuron's Weigth...";
        }

        StartCoroutine(UpLoadNeuronWeight());
    }

    /// <summary>
    /// Runs the whole sequence on the main thread: the downloads fill the bar up to 0.6, the bar
    /// jumps to 0.6 at assigning, and it reaches 1 when finished.
    /// </summary>
    IEnumerator UpLoadNeuronWeight()
    {
        // Every file must be on disk before the import reads it. Failed downloads are logged,
        // and the import does not run.
        yield return StartCoroutine(DownloadNeuronFiles());
        if (downloadFailed)
        {
            ReportFailure();
            yield break;
        }


        if (statusText)
        {
            statusText.text = "Assigning...";
        }
        if (progressBar)
        {
            progressBar.fillAmount = 0.6f;
        }

        // Parsing runs on thread-pool threads, and polling IsCompleted once per frame keeps the
        // main thread responsive meanwhile.
        var task = DownloadAndImportAsync();
        yield return new WaitUntil(() => task.IsCompleted);

        // A failed import is logged and nothing is assigned to the controller.
        if (task.Exception != null)
        {
            Debug.LogException(task.Exception);
            ReportFailure();
            yield break;
        }

        // Called only after all three parse jobs have succeeded, so the controller never receives
        // a partly filled set.
        AssignTensorToTarget();


        if (progressBar)
        {
            progressBar.fillAmount = 1f;
            progressBar.color = Color.green;
        }

        if (statusText)
        {
            statusText.text = "Finished";
        }

        if (downloadButton)
        {
            downloadButton.interactable = true;
        }
    }


    void ReportFailure()
    {
        if (progressBar) progressBar.color = Color.red;
        if (statusText) statusText.text = "Failed";
        if (downloadButton) downloadButton.interactable = true;
    }

    IEnumerator DownloadNeuronFiles()
    {
        // Reset so that a failure from an earlier run does not stop this one.
        downloadFailed = false;
        // Each request saves its body as the first argument plus .xlsx, and the loaders later open
        // the files under those same first arguments.
        var requests = new List<UnityWebRequest>
        {
            GetNNWeightRequest(BarKeys.StringTable.tz(), BarKeys.StringTable.ua()),
            GetNNWeightRequest(BarKeys.StringTable.ub(), BarKeys.StringTable.uc()),
            GetNNWeightRequest(BarKeys.StringTable.ud(), BarKeys.StringTable.ue()),
            GetNNWeightRequest(BarKeys.StringTable.uf(), BarKeys.StringTable.ug()),
            GetNNWeightRequest(BarKeys.StringTable.uh(), BarKeys.StringTable.ui()),
            GetNNWeightRequest(BarKeys.StringTable.uj(), BarKeys.StringTable.uk())
        };

        foreach (var request in requests)
        {
            // All six requests are sent at once and run concurrently; the loop below polls them
            // instead of yielding on each one.
            request.SendWebRequest();
        }

        while (requests.Any(r => !r.isDone))
        {
            if (progressBar)
            {
                // Averages all six requests. Example: three finished and three at half give (3 +
                // 1.5) / 6 = 0.75, so the bar shows 0.45.
                float progress = requests.Sum(r => r.downloadProgress) / requests.Count;
                progressBar.fillAmount = progress * 0.6f;
            }
            yield return null;
        }

        // Failures are reported and flagged here. Nothing retries.
        foreach (var request in requests.Where(r => r.result != UnityWebRequest.Result.Success))
        {
            downloadFailed = true;
            Debug.LogError(BarKeys.StringTable.ul() + request.url + BarKeys.StringTable.um() + request.error);
        }
    }

    UnityWebRequest GetNNWeightRequest(string excelName, string url)
    {
        var folderPath_Nueral = Path.Combine(this.folderPath_Nueral, excelName + ".xlsx");
        var request = UnityWebRequest.Get(url);

        // removeFileOnAbort deletes a partly written file if the request is aborted.
        request.downloadHandler = new DownloadHandlerFile(folderPath_Nueral)
        {
            removeFileOnAbort = true
        };
        return request;
    }

    IEnumerator NNWeight(string excelName, string url)
    {
        var folderPath_Nueral = Path.Combine(this.folderPath_Nueral, excelName + ".xlsx");
        var request = UnityWebRequest.Get(url);
    
        request.downloadHandler = new DownloadHandlerFile(folderPath_Nueral)
        {
            removeFileOnAbort = true
        };  //자동으로 다운로드 해주는 핸들러를 할당한다.
    
        yield return request.SendWebRequest();
    }




    async Task DownloadAndImportAsync()
    {
        // Each loader writes only its own group of fields, so the three can run in parallel; if
        // any of them throws, the returned task faults and carries the exception.
        await Task.WhenAll(Task.Run(LoadAndAssignTensor_weights1), 
                           Task.Run(LoadAndAssignTensor_weights2), 
                           Task.Run(LoadAndAssignTensor_weights3));
    }



    void AssignTensorToTarget()
    {
        if (!target)
        {
            Debug.LogWarning("FemNetController 컴포넌트를 찾지 못했습니다. 1)Neuron 클래스가 씬에 포함되어 있는지, " + "2)FemNetController가 해당 representer에 포함되어 있는지 확인하세요.");
            return;
        }

        // Arrays are reference types, so the controller and this component end up holding the same
        // arrays rather than copies.
        target.weights1 = weights1;
        target.weights2 = weights2;
        target.weights3 = weights3;
        target.weights4 = weights4;
        target.bias1 = bias1;
        target.bias2 = bias2;
        target.bias3 = bias3;
        target.bias4 = bias4;          
        target.weights1Mx = weights1Mx;
        target.weights2Mx = weights2Mx;
        target.weights3Mx = weights3Mx;
        target.weights4Mx = weights4Mx;
        target.bias1Mx = bias1Mx;
        target.bias2Mx = bias2Mx;
        target.bias3Mx = bias3Mx;
        target.bias4Mx = bias4Mx;
        target.weights1My = weights1My;
        target.weights2My = weights2My;
        target.weights3My = weights3My;
        target.weights4My = weights4My;
        target.bias1My = bias1My;
        target.bias2My = bias2My;
        target.bias3My = bias3My;
        target.bias4My = bias4My;
    }


    List<double[,]> GetTensors(string s)
    {
        var pathToSave = Path.Combine(folderPath_Nueral, s + ".xlsx");

        var data = new List<double[,]>();
        using var stream = File.Open(pathToSave, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        // Produces one matrix per sheet, in sheet order. The second and third dash-separated parts
        // of the sheet name give the size, so a sheet named a-3-4 yields a 3 by 4 matrix.
        do
        {
            var parts = reader.Name.Split('-');
            int rows = int.Parse(parts[1]);
            int cols = int.Parse(parts[2]);
            var mat = new double[rows, cols];
            
            for (int i = 0; i < rows; i++)
            {
                // If the sheet has fewer rows than its name states, the remaining rows of the
                // matrix stay zero.
                if (!reader.Read()) break;
                // Empty cells read as 0, and columns beyond cols are ignored.
                for (int j = 0; j < cols; j++)
                    mat[i, j] =  reader.IsDBNull(j)? 0: reader.GetDouble(j);
            }
            data.Add(mat);
        } while (reader.NextResult());

        return data;
    }


    List<double[]> GetBiases(string s)
    {
        var pathToSave = Path.Combine(folderPath_Nueral, s + ".xlsx");

        var data = new List<double[]>();
        using var stream = File.Open(pathToSave, FileMode.Open, FileAccess.Read, FileShare.Read);
        using var reader = ExcelReaderFactory.CreateReader(stream);

        do
        {
            // Only the first column is read, and the vector length comes from the second
            // dash-separated part of the sheet name.
            int size = int.Parse(reader.Name.Split('-')[1]);
            var vec = new double[size];
            int idx = 0;
            // Stops at size values or at the end of the sheet, whichever comes first; a short
            // sheet leaves trailing zeros.
            while (reader.Read() && idx < size)
                vec[idx++] =  reader.IsDBNull(0)? 0: reader.GetDouble(0);
            data.Add(vec);
        } while (reader.NextResult());
        return data;
    }


    /// <summary>
    /// Needs the downloaded &lt;s&gt;.xlsx and &lt;b&gt;.xlsx with at least four sheets each, or
    /// indexing throws. Sheet order sets layer order.
    /// </summary>
    void LoadAndAssignTensor(string s, string b, out double[,] weights1, out double[,] weights2, out double[,] weights3, out double[,] weights4, out double[] bias1, out double[] bias2, out double[] bias3, out double[] bias4)
    {
        var weights = GetTensors(s);
        var biases  = GetBiases(b);
        weights1 = weights[0];
        weights2 = weights[1];
        weights3 = weights[2];
        weights4 = weights[3];
        bias1 = biases[0];
        bias2 = biases[1];
        bias3 = biases[2];
        bias4 = biases[3];
    }

    /// <summary>
    /// The first two downloads fill the unsuffixed set, the next two the Mx set and the last two the
    /// My set, read under the names DownloadNeuronFiles saved them as.
    /// </summary>
    void LoadAndAssignTensor_weights1() => LoadAndAssignTensor(BarKeys.StringTable.tz(), BarKeys.StringTable.ub(), out weights1, out weights2, out weights3, out weights4, out bias1, out bias2, out bias3, out bias4);
    void LoadAndAssignTensor_weights2() => LoadAndAssignTensor(BarKeys.StringTable.ud(), BarKeys.StringTable.uf(), out weights1Mx, out weights2Mx, out weights3Mx, out weights4Mx, out bias1Mx, out bias2Mx, out bias3Mx, out bias4Mx);
    void LoadAndAssignTensor_weights3() => LoadAndAssignTensor(BarKeys.StringTable.uh(), BarKeys.StringTable.uj(), out weights1My, out weights2My, out weights3My, out weights4My, out bias1My, out bias2My, out bias3My, out bias4My);
}
