// Stand-in for the trained FEMnet weights, which can't be had: the six workbooks that
// FemNetController (DownLoadNN, BeginWeightUpload, StartDownload) and NNDownloader download, with
// the sheet names and shapes their loaders read. Values are generated (seeded), not trained.
using System;
using System.IO;

namespace StandIn
{
    public static class FemNetWeights
    {
        // The download URLs, BarKeys.StringTable ua() ... uk(): weights and biases of the
        // deflection, Mx and My networks in turn.
        static readonly string[] Urls = { "ua", "uc", "ue", "ug", "ui", "uk" };

        // 17 inputs (FeatureBuilder's 16 plan offsets to the supports and the distance to the
        // contour; x and z ride along in slots 17 and 18), three hidden layers, 41 outputs: the
        // class whose output is largest is CpuPredictor's value (0 to 40).
        static readonly int[] Sizes = { 17, 32, 32, 16, 41 };

        // Weights sheets "w<layer>-<rows>-<columns>", [input, output] as CpuPredictor multiplies
        // them (FemNetController.ReadMatrixSheets, NNDownloader.GetTensors); bias sheets
        // "b<layer>-<count>", one value a row in column 0 (ReadSheetRows, GetBiases).
        public static void Write(string folder)
        {
            for (int net = 0; net < 3; net++)
            {
                Random random = new Random(net + 1);
                var weights = new (string, object[,])[Sizes.Length - 1];
                var biases = new (string, object[,])[Sizes.Length - 1];
                for (int layer = 0; layer < Sizes.Length - 1; layer++)
                {
                    int rows = Sizes[layer], cols = Sizes[layer + 1];
                    // Uniform in +-3/sqrt(inputs): the features are tenths of metres, so the
                    // first layer's spread lets the chosen class follow where a point lies.
                    double spread = 3.0 / Math.Sqrt(rows);
                    object[,] w = new object[rows, cols];
                    for (int r = 0; r < rows; r++)
                        for (int c = 0; c < cols; c++)
                            w[r, c] = Math.Round((random.NextDouble() * 2 - 1) * spread, 6);
                    object[,] b = new object[cols, 1];
                    for (int c = 0; c < cols; c++)
                        b[c, 0] = Math.Round((random.NextDouble() * 2 - 1) * 0.1, 6);
                    weights[layer] = ($"w{layer + 1}-{rows}-{cols}", w);
                    biases[layer] = ($"b{layer + 1}-{cols}", b);
                }
                Workbook.Write(Path.Combine(folder, Urls[2 * net]), weights);
                Workbook.Write(Path.Combine(folder, Urls[2 * net + 1]), biases);
            }
        }
    }
}
