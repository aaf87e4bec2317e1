/*
 * Times the same number of work items, read from the NumIter input field, in three ways and writes
 * each elapsed time in whole milliseconds to its own label. The CPU test loops over the items on
 * one thread. The multi-core test hands each index to WorkerState.RunBusyLoop through
 * Parallel.For. The GPU test fills a buffer and dispatches the CSMain kernel of computeShader.
 * Each test method stands alone and reads DateTime.UtcNow before and after its work.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using System;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Unity.Collections;
using System.Windows.Forms;
using UnityEngine.UI;

public class BenchmarkController : MonoBehaviour
{
    public ComputeShader computeShader;

    public TMP_InputField NumIter;

    public TextMeshProUGUI TimerGPU;
    public TextMeshProUGUI TimerCPU;
    public TextMeshProUGUI TimerMultiCPU;

    public void TestCpuLoopFloat()
    {
        System.DateTime startTime = System.DateTime.UtcNow;
        // int.Parse throws if the trimmed field does not hold an integer, and a negative count
        // throws when the array is allocated.
        float[] data = new float[int.Parse(NumIter.text.Trim())];
        for (int i = 1; i < data.Length; i++)
        {
            float tmp = data[i];
            // Every item runs the same fixed number of float multiplications, so the measured time
            // grows linearly with the item count.
            for (int n = 1; n < 404800000; n++)
                tmp *= 1.0001f;
        }
        System.DateTime endTime = System.DateTime.UtcNow;
        double time = (endTime - startTime).TotalMilliseconds;
        TimerCPU.text = ((int)time).ToString();
    }

    public void TestMultiCPU()
    {
        WorkerState computer = new WorkerState();
        System.DateTime startTime = System.DateTime.UtcNow;
        int count = int.Parse(NumIter.text.Trim());
        computer.Data = new float[count];
        // Caps the worker count at the logical processor count. The range starts at 1, so index 0
        // is not run, the same as in the single-threaded loop.
        var option = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
        Parallel.For(1, computer.Data.Length, option, computer.RunBusyLoop);

        System.DateTime endTime = System.DateTime.UtcNow;
        double time = (endTime - startTime).TotalMilliseconds;
        TimerMultiCPU.text = ((int)time).ToString();
    }

    public void TestGPU()
    {
        // prep test values
        System.DateTime startTime = System.DateTime.UtcNow;
        float[] values = new float[int.Parse(NumIter.text.Trim())];
        for (int i = 1; i < values.Length; i++)
            values[i] = i;

        // init an input buffer
        var inBuffer = new ComputeBuffer(values.Length, sizeof(float));
        inBuffer.SetData(values);

        // init und output buffer
        var outBuffer = new ComputeBuffer(values.Length, sizeof(float));

        // kernel
        var kernel = computeShader.FindKernel("CSMain");

        // prepare remaining computeshader static values
        computeShader.SetBuffer(kernel, "bitchBuffin", inBuffer);
        computeShader.SetBuffer(kernel, "tetchBuffout", outBuffer);

        // Uses one thread group per 20480 values, rounded up: 50000 values give ceil(2.44) = 3
        // groups.
        int tGroups = Mathf.CeilToInt(values.Length / 20480.0f);
        computeShader.Dispatch(kernel, tGroups, 1, 1);

        // get data from GPU
        var devValues = new float[values.Length];
        // GetData waits for the dispatched work to finish, so the timing includes the GPU run and
        // the readback.
        outBuffer.GetData(devValues);

        // cleanup
        inBuffer.Release();
        outBuffer.Release();

        System.DateTime endTime = System.DateTime.UtcNow;
        double time = (endTime - startTime).TotalMilliseconds;
        TimerGPU.text = ((int)time).ToString();
    }

    /// <summary>
    /// Holds the array that Parallel.For workers index into; each call only reads its own element.
    /// </summary>
    private sealed class WorkerState
    {
        public float[] Data;

        internal void RunBusyLoop(int index)
        {
            float tmp = Data[index];
            for (int n = 1; n < 404800000; n++)
                tmp *= 1.0001f; //this slows it down a lot
        }
    }
}
