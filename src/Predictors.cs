/*
 * Evaluates a four-layer fully connected network over feature rows, on the CPU or through a
 * compute shader, and transforms points on the GPU. CpuPredictor pushes each row through four
 * weight matrices with SiLU after every layer and no biases. It stores the index of the largest
 * output together with the row's slots 17 and 18. GpuPredictor narrows inputs, weights and biases
 * to float buffers, dispatches two kernels per batch of up to 4096 rows, and clamps the first
 * value read back. GpuPointTransformer uploads points and one scale, runs one kernel and reads
 * back the results. Public fields must be set before each class's single public call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;

/// <summary>
/// All fields are public and must be set before PredictAll. Weights are indexed [input, output], so
/// each layer's row count must not exceed the length of the vector it multiplies.
/// </summary>
public class CpuPredictor
{
    public double[][] Inputs;
    public double[,] Layer1Weights;
    public double[,] Layer2Weights;
    public double[,] Layer3Weights;
    public double[,] Layer4Weights;
    public double[][] Outputs;


    /// <summary>
    /// Forward pass for one row. It reads only shared inputs and weights and writes only
    /// Outputs[idx], which lets PredictAll run rows in parallel.
    /// </summary>
    private void PredictSample(int idx)
    {
        double[] input = Inputs[idx];
        double[] hidden1 = new double[Layer1Weights.GetLength(1)];
        double[] hidden2;
        double[] hidden3;
        double[] output;

        // Первый полносвязный слой
        for (int j = 0; j < Layer1Weights.GetLength(1); j++)
        {
            double res = 0;
            for (int k = 0; k < Layer1Weights.GetLength(0); k++)
            {
                // Column j sums weight[k, j] times input[k]. With no bias term, an all-zero row
                // stays zero through every layer, and the tie rule below then picks the last
                // class.
                res += Layer1Weights[k, j] * input[k];
            }

            hidden1[j] = Activate(res);
        }

        // Второй полносвязный слой
        hidden2 = new double[Layer2Weights.GetLength(1)];
        for (int j = 0; j < Layer2Weights.GetLength(1); j++)
        {
            double res = 0;
            for (int k = 0; k < Layer2Weights.GetLength(0); k++)
            {
                res += Layer2Weights[k, j] * hidden1[k];
            }
            hidden2[j] = Activate(res);
        }

        // Третий полносвязный слой
        hidden3 = new double[Layer3Weights.GetLength(1)];
        for (int j = 0; j < Layer3Weights.GetLength(1); j++)
        {
            double res = 0;
            for (int k = 0; k < Layer3Weights.GetLength(0); k++)
            {
                res += Layer3Weights[k, j] * hidden2[k];
            }
            hidden3[j] = Activate(res);
        }

        // Выходной слой
        output = new double[Layer4Weights.GetLength(1)];
        for (int j = 0; j < Layer4Weights.GetLength(1); j++)
        {
            double res = 0;
            for (int k = 0; k < Layer4Weights.GetLength(0); k++)
            {
                res += Layer4Weights[k, j] * hidden3[k];
            }
            // The activation is applied to the output layer too, so the comparison below is
            // between activated values.
            output[j] = Activate(res);
        }

        // Находим максимальное значение и индекс
        double maxVal = output.Max();
        // FindLastIndex breaks ties toward the highest index: outputs 0.2, 0.9, 0.9 give 2.
        int maxIdx = Array.FindLastIndex(output, val => val == maxVal);

        // Результат
        double[] result = new double[3];
        // Each result is the class index as a double followed by the row's slots 17 and 18, the
        // coordinates FeatureBuilder stores there.
        result[0] = (double)maxIdx;
        result[1] = (double)Inputs[idx][17];
        result[2] = (double)Inputs[idx][18];
        Outputs[idx] = result;
    }

    // Функция активации SiLU
    private double Activate(double x)
    {
        // x times sigmoid(x): Activate(0) is 0, Activate(2) is about 1.762, and Activate(-2) is
        // about -0.238.
        return x / (1.0 + Math.Exp(-x));
    }

    public void PredictAll()
    {
        // Создаем массив для хранения результатов
        Outputs = new double[Inputs.Length][];

        // Параллельная обработка с использованием Parallel.For
        var options = new ParallelOptions
        {
            MaxDegreeOfParallelism = Environment.ProcessorCount
        };

        // Parallel.For returns only after every row is done; an exception in any row surfaces from
        // this call as an AggregateException.
        Parallel.For(0, Inputs.Length, options, idx =>
        {
            PredictSample(idx);

        });
    }
}

/// <summary>
/// Evaluates the network on the GPU with per-layer biases, converting every input, weight and bias
/// from double to float.
/// </summary>
public class GpuPredictor
{
    private ComputeBuffer inputBuffer, weights1Buffer, bias1Buffer, weights2Buffer, bias2Buffer, weights3Buffer, bias3Buffer, weights4Buffer, bias4Buffer, hiddenBuffer, outputBuffer;
    public ComputeShader Shader;

    // Входные данные
    public double[][] Inputs;  // input
    public double[,] Weights1;  // w1
    public double[,] Weights2;
    public double[,] Weights3;
    public double[,] Weights4;

    public double[] Bias1;  // b1
    public double[] Bias2;
    public double[] Bias3;
    public double[] Bias4;

    // Выходной массив для хранения результатов
    public double[][] Outputs;

    /// <summary>
    /// Applied to the first value of each row: positive values are multiplied by PositiveScale and
    /// capped at PositiveCeiling; all others are multiplied by NegativeScale and raised to at least
    /// NegativeFloor.
    /// </summary>
    public double PositiveScale = 1f; // Множитель для положительных
    public double NegativeScale = 1f; // Множитель для отрицательных
    public double NegativeFloor = 1f; // Минимальный уровень
    public double PositiveCeiling = 1f; // Максимальный уровень

    /// <summary>
    /// Every row is assumed to have Inputs[0].Length values, and Inputs must hold at least one row.
    /// </summary>
    private void CreateBuffers()
    {
        int numSamples = Inputs.Length;
        int inputDim = Inputs[0].Length;

        // Размеры весов
        int w1Rows = Weights1.GetLength(0);
        int w1Cols = Weights1.GetLength(1);

        int w2Rows = Weights2.GetLength(0);
        int w2Cols = Weights2.GetLength(1);

        int w3Rows = Weights3.GetLength(0);
        int w3Cols = Weights3.GetLength(1);

        // Buffers store 4-byte floats, so each double is narrowed before upload.
        inputBuffer = new ComputeBuffer(numSamples * inputDim, sizeof(float)); // input
        weights1Buffer = new ComputeBuffer(w1Rows * w1Cols, sizeof(float));    // w1
        bias1Buffer = new ComputeBuffer(Bias1.Length, sizeof(float));        // b1
        weights2Buffer = new ComputeBuffer(w2Rows * w2Cols, sizeof(float));    // w2
        bias2Buffer = new ComputeBuffer(Bias2.Length, sizeof(float));        // b2
        weights3Buffer = new ComputeBuffer(w3Rows * w3Cols, sizeof(float));    // w3
        bias3Buffer = new ComputeBuffer(Bias3.Length, sizeof(float));        // b3
        // Weights4.Length counts all elements of the 2D array, the same rows × columns figure the
        // other layers compute explicitly.
        weights4Buffer = new ComputeBuffer(Weights4.Length, sizeof(float));        // w4
        bias4Buffer = new ComputeBuffer(Bias4.Length, sizeof(float));        // b4

        // Scratch space for one batch: 4096 rows × w2Cols values. The 4096 matches the batch cap
        // in RunKernels, so each row of a batch has w2Cols slots.
        int maxHiddenSize = 4096;
        int maxHiddenDim = w2Cols; // для hidden2 — второго слоя
        hiddenBuffer = new ComputeBuffer(maxHiddenSize * maxHiddenDim, sizeof(float)); // глобальный hidden2 буфер

        // Three floats come back per row: the value that gets clamped, then two more copied
        // unchanged.
        outputBuffer = new ComputeBuffer(numSamples * 3, sizeof(float)); // Output

        inputBuffer.SetData(FlattenJagged(Inputs));
        weights1Buffer.SetData(Flatten2D(Weights1));
        bias1Buffer.SetData(ToFloatArray(Bias1));
        weights2Buffer.SetData(Flatten2D(Weights2));
        bias2Buffer.SetData(ToFloatArray(Bias2));
        weights3Buffer.SetData(Flatten2D(Weights3));
        bias3Buffer.SetData(ToFloatArray(Bias3));
        weights4Buffer.SetData(Flatten2D(Weights4));
        bias4Buffer.SetData(ToFloatArray(Bias4));

        Shader.SetInt(BarKeys.StringTable.bhn(), inputDim);
        Shader.SetInt(BarKeys.StringTable.bho(), w1Rows);
        Shader.SetInt(BarKeys.StringTable.bhp(), w1Cols);
        Shader.SetInt(BarKeys.StringTable.bhq(), w2Rows);
        Shader.SetInt(BarKeys.StringTable.bhr(), w2Cols);
        Shader.SetInt(BarKeys.StringTable.bhs(), w3Rows);
        Shader.SetInt(BarKeys.StringTable.bht(), w3Cols);
    }
    /// <summary>
    /// Buffers live only for this call: they are created, used by both kernels, then released, so
    /// every call uploads all weights again.
    /// </summary>
    public void Predict()
    {
        CreateBuffers();
        RunKernels();
        ReleaseBuffers();
    }
    private void ReleaseBuffers()
    {
        inputBuffer.Release();
        weights1Buffer.Release();
        bias1Buffer.Release();
        weights2Buffer.Release();
        bias2Buffer.Release();
        weights3Buffer.Release();
        bias3Buffer.Release();
        weights4Buffer.Release();
        bias4Buffer.Release();
        hiddenBuffer.Release();
        outputBuffer.Release();
    }
    private void RunKernels()
    {
        int kernelHandle = Shader.FindKernel(BarKeys.StringTable.bfs());
        int kernelHandle2 = Shader.FindKernel(BarKeys.StringTable.bft());

        // Привязка буферов
        BindBuffers(kernelHandle);
        BindBuffers(kernelHandle2);
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bfu(), hiddenBuffer);
        Shader.SetBuffer(kernelHandle2, BarKeys.StringTable.bfu(), hiddenBuffer);

        int numSamples = Inputs.Length;
        int offset = 0;

        // Rows go in batches of at most 4096, each with its own offset into the full input and
        // output buffers; 10000 rows run as 4096, 4096 and 1808.
        while (offset < numSamples)
        {
            int batch = Mathf.Min(4096, numSamples - offset);
            Shader.SetInt(BarKeys.StringTable.bfv(), batch);
            Shader.SetInt(BarKeys.StringTable.bfw(), offset);

            // 32 threads per group: a batch of 4096 needs 128 groups, and one of 1808 needs 57.
            int threadGroups = Mathf.CeilToInt((float)batch / 32);
            Shader.Dispatch(kernelHandle, threadGroups, 1, 1);
            // The second kernel is dispatched after the first on the same batch; both are bound to
            // the same hidden buffer.
            Shader.Dispatch(kernelHandle2, threadGroups, 1, 1);

            offset += batch;
        }

        // Получение результата
        float[] results = new float[numSamples * 3];
        // GetData waits for the GPU to finish and copies the whole output buffer back.
        outputBuffer.GetData(results);

        // Преобразуем обработанные результаты в double[][]
        Outputs = new double[numSamples][];
        for (int i = 0; i < numSamples; i++)
        {

            // With PositiveScale 2 and PositiveCeiling 3, 1.2 becomes 2.4 and 2 becomes 3. With
            // NegativeScale 0.5 and NegativeFloor -1, -4 becomes -1. Zero takes the negative
            // branch.
            double adjusted = results[i * 3];

            // Применяем логику изменения для положительных и отрицательных значений
            adjusted = adjusted > 0
                ? Mathf.Min((float)(adjusted * PositiveScale), (float)PositiveCeiling)  // Множитель для положительных
                : Mathf.Max((float)(adjusted * NegativeScale), (float)NegativeFloor); // Множитель для отрицательных

            Outputs[i] = new double[] { adjusted, results[i * 3 + 1], results[i * 3 + 2] };
        }
    }
    /// <summary>
    /// Row-major layout: element [i, j] lands at i × numCols + j, so with 3 columns [1, 2] goes to
    /// index 5.
    /// </summary>
    private float[] Flatten2D(double[,] inputArray)
    {
        int numRows = inputArray.GetLength(0);
        int numCols = inputArray.GetLength(1);
        float[] flatArray = new float[numRows * numCols];

        for (int i = 0; i < numRows; i++)
            for (int j = 0; j < numCols; j++)
                flatArray[i * numCols + j] = (float)inputArray[i, j];

        return flatArray;
    }

    /// <summary>
    /// Both kernels get the same ten buffers; the hidden scratch buffer is bound separately in
    /// RunKernels.
    /// </summary>
    private void BindBuffers(int kernelHandle)
    {
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgr(), inputBuffer);   // input
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgs(), weights1Buffer);   // w1
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgt(), bias1Buffer);   // b1
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgu(), weights2Buffer);   // w2
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgv(), bias2Buffer);   // b2
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgw(), weights3Buffer);   // w3
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgx(), bias3Buffer);   // b3
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgy(), weights4Buffer);   // w4
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bgz(), bias4Buffer);   // b4
        Shader.SetBuffer(kernelHandle, BarKeys.StringTable.bha(), outputBuffer); // Output
    }
    // Вспомогательные методы для преобразования массивов
    private float[] FlattenJagged(double[][] inputArray)
    {
        int numRows = inputArray.Length;
        int numCols = inputArray[0].Length;
        float[] flatArray = new float[numRows * numCols];

        for (int i = 0; i < numRows; i++)
            for (int j = 0; j < numCols; j++)
                flatArray[i * numCols + j] = (float)inputArray[i][j];

        return flatArray;
    }

    private float[] ToFloatArray(double[] inputArray)
    {
        float[] flatArray = new float[inputArray.Length];
        for (int i = 0; i < inputArray.Length; i++)
            flatArray[i] = (float)inputArray[i];

        return flatArray;
    }
}

/// <summary>
/// Uploads Points and Scale, runs one kernel that fills one Vector3 per point, and copies those
/// into Results.
/// </summary>
public class GpuPointTransformer
{
    private ComputeBuffer inputBuffer, outputBuffer, scaleBuffer;

    public ComputeShader Shader;
    public Vector3[] Points;
    public float Scale;
    public Vector3[] Results;

    private void CreateBuffers()
    {
        int len = Points.Length;

        // Создаём буферы
        inputBuffer = new ComputeBuffer(len, sizeof(float) * 3);
        outputBuffer = new ComputeBuffer(len, sizeof(float) * 3);
        // The scale is passed in a one-element buffer rather than as a shader float.
        scaleBuffer = new ComputeBuffer(1, sizeof(float));

        // Передаём данные в GPU
        inputBuffer.SetData(Points);
        scaleBuffer.SetData(new float[] { Scale });
    }
    /// <summary>
    /// Results is replaced on each call, and all three buffers are released before returning.
    /// </summary>
    public void Execute()
    {
        CreateBuffers();
        Dispatch();
        ReadResults();
        ReleaseBuffers();
    }
    private void ReleaseBuffers()
    {
        inputBuffer.Release();
        outputBuffer.Release();
        scaleBuffer.Release();
    }
    private void Dispatch()
    {
        int kernel = Shader.FindKernel(BarKeys.StringTable.bjf());

        // Привязка буферов
        Shader.SetBuffer(kernel, BarKeys.StringTable.bjg(), inputBuffer);
        Shader.SetBuffer(kernel, BarKeys.StringTable.bjh(), outputBuffer);
        Shader.SetBuffer(kernel, BarKeys.StringTable.bji(), scaleBuffer);
        Shader.SetInt(BarKeys.StringTable.bjj(), Points.Length);

        // Диспатч
        int threadGroups = Mathf.CeilToInt(Points.Length / 512f);
        Shader.Dispatch(kernel, threadGroups, 1, 1);
    }
    private void ReadResults()
    {
        Results = new Vector3[Points.Length];
        outputBuffer.GetData(Results);
    }
}
