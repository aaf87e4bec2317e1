// Stand-in for the trained weights of the program's two classifiers, which can't be had: generated
// (not trained) workbooks of the shapes their loaders read (DistanceRecorder.ReadMatrixSheetsDefault,
// NeuralClassifier.Classify): one sheet "name-rows-cols" per layer, in layer order, a matrix row per
// sheet row, no biases.
using System;
using System.IO;

namespace StandIn
{
    public static class ClassifierWeights
    {
        public static void Write(string folder)
        {
            // DistanceRecorder.LoadNNData downloads its network from the URL qc() into
            // excels/qg().xlsx: 8 distance features in, 5 outputs.
            Network(Path.Combine(folder, "qc"), 8, 5);
            // NeuralClassifier.Classify's network ships with the program instead: Network(path,
            // 48, 5) wrote Resources/NeuralClassifier.bytes once (48 ray lengths in, classes 0-4 out).
        }

        // Three hidden layers of 16, weights drawn evenly in +-1/sqrt(rows) from a fixed seed.
        static void Network(string path, int inputs, int outputs)
        {
            Random random = new Random(inputs);
            int[] sizes = { inputs, 16, 16, 16, outputs };
            var sheets = new (string sheet, object[,] cells)[sizes.Length - 1];
            for (int l = 0; l < sheets.Length; l++)
            {
                object[,] cells = new object[sizes[l], sizes[l + 1]];
                for (int r = 0; r < sizes[l]; r++)
                    for (int c = 0; c < sizes[l + 1]; c++)
                        cells[r, c] = Math.Round((random.NextDouble() * 2 - 1) / Math.Sqrt(sizes[l]), 6);
                sheets[l] = ("w" + (l + 1) + "-" + sizes[l] + "-" + sizes[l + 1], cells);
            }
            Workbook.Write(path, sheets);
        }
    }
}
