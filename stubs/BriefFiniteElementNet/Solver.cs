// Stand-in for BriefFiniteElementNet: the built-in conjugate-gradient solver that Model.Solve uses
// for the free degrees of freedom. The symmetric positive definite system is first scaled to a
// unit diagonal, then solved by conjugate gradients preconditioned with an incomplete Cholesky
// factor of the same sparsity (IC(0)), which copes with the very stiff short bars that the
// callers' models join to much softer slabs.
using System;
using System.Linq;

namespace BriefFiniteElementNet
{
    // One row of a sparse matrix: column indices in ascending order and their values.
    internal sealed class SparseRow
    {
        public readonly int[] Columns;
        public readonly double[] Values;

        public SparseRow(int[] columns, double[] values)
        {
            Columns = columns;
            Values = values;
        }
    }

    internal static class ConjugateGradient
    {
        const double Tolerance = 1e-10;

        public static double[] Solve(SparseRow[] a, double[] b)
        {
            int n = b.Length;
            var result = new double[n];
            if (n == 0 || b.All(v => v == 0)) return result;
            var scale = new double[n];
            for (int i = 0; i < n; i++) scale[i] = 1 / Math.Sqrt(a[i].Values[Array.IndexOf(a[i].Columns, i)]);
            var scaled = new SparseRow[n];
            for (int i = 0; i < n; i++)
                scaled[i] = new SparseRow(a[i].Columns, a[i].Columns.Select((c, p) => a[i].Values[p] * scale[i] * scale[c]).ToArray());
            SparseRow[] factor = null;
            foreach (double shift in new[] { 0, 1e-8, 1e-6, 1e-4, 1e-2, 1 })
                if ((factor = IncompleteCholesky(scaled, shift)) != null) break;
            if (factor == null) throw new InvalidOperationException("The stiffness matrix is not positive definite.");

            var x = new double[n];
            var r = b.Select((v, i) => v * scale[i]).ToArray();
            double target = Tolerance * Norm(r);
            var z = Precondition(factor, r);
            var p = (double[])z.Clone();
            double rz = Dot(r, z);
            for (int iteration = 0; Norm(r) > target; iteration++)
            {
                if (iteration > Math.Max(1000, 10 * n))
                    throw new InvalidOperationException("The conjugate gradient did not converge: the model may be a mechanism.");
                var q = Multiply(scaled, p);
                double alpha = rz / Dot(p, q);
                for (int i = 0; i < n; i++)
                {
                    x[i] += alpha * p[i];
                    r[i] -= alpha * q[i];
                }
                z = Precondition(factor, r);
                double next = Dot(r, z);
                for (int i = 0; i < n; i++) p[i] = z[i] + next / rz * p[i];
                rz = next;
            }
            for (int i = 0; i < n; i++) result[i] = x[i] * scale[i];
            return result;
        }

        // Rows of the lower factor L (diagonal last) with L Lᵀ ≈ A on A's lower sparsity; null if
        // a pivot is not clearly positive, and the caller retries with a larger diagonal shift.
        static SparseRow[] IncompleteCholesky(SparseRow[] a, double shift)
        {
            int n = a.Length;
            var l = new SparseRow[n];
            for (int i = 0; i < n; i++)
            {
                int count = Array.FindIndex(a[i].Columns, c => c >= i);
                var columns = a[i].Columns.Take(count).Concat(new[] { i }).ToArray();
                var values = new double[count + 1];
                double diagonal = a[i].Values[count] * (1 + shift);
                for (int p = 0; p < count; p++)
                {
                    SparseRow k = l[columns[p]];
                    double s = a[i].Values[p];
                    for (int u = 0, v = 0; u < p && v < k.Columns.Length - 1;)
                    {
                        if (columns[u] == k.Columns[v]) s -= values[u++] * k.Values[v++];
                        else if (columns[u] < k.Columns[v]) u++;
                        else v++;
                    }
                    values[p] = s / k.Values[k.Values.Length - 1];
                    diagonal -= values[p] * values[p];
                }
                if (!(diagonal > 1e-14)) return null;
                values[count] = Math.Sqrt(diagonal);
                l[i] = new SparseRow(columns, values);
            }
            return l;
        }

        // z = (L Lᵀ)⁻¹ r: forward along the rows of L, then back along its columns.
        static double[] Precondition(SparseRow[] l, double[] r)
        {
            int n = r.Length;
            var y = new double[n];
            for (int i = 0; i < n; i++)
            {
                double s = r[i];
                int last = l[i].Columns.Length - 1;
                for (int p = 0; p < last; p++) s -= l[i].Values[p] * y[l[i].Columns[p]];
                y[i] = s / l[i].Values[last];
            }
            for (int i = n - 1; i >= 0; i--)
            {
                int last = l[i].Columns.Length - 1;
                y[i] /= l[i].Values[last];
                for (int p = 0; p < last; p++) y[l[i].Columns[p]] -= l[i].Values[p] * y[i];
            }
            return y;
        }

        static double[] Multiply(SparseRow[] a, double[] x)
        {
            var y = new double[x.Length];
            for (int i = 0; i < a.Length; i++)
                for (int p = 0; p < a[i].Columns.Length; p++)
                    y[i] += a[i].Values[p] * x[a[i].Columns[p]];
            return y;
        }

        static double Dot(double[] a, double[] b)
        {
            double s = 0;
            for (int i = 0; i < a.Length; i++) s += a[i] * b[i];
            return s;
        }

        static double Norm(double[] a) => Math.Sqrt(Dot(a, a));
    }
}
