// Stand-in for BriefFiniteElementNet: the bar and triangle elements, their materials and sections,
// and the internal forces and stresses read from a solved model. A bar is a 3D Euler-Bernoulli
// frame element; a triangle is a flat shell: a constant-strain membrane, a discrete-Kirchhoff (DKT)
// plate and a small drilling stiffness. Each element gives Model.Solve its stiffness in global axes
// and works its results out from the displacements that Solve leaves on its nodes.
using System;
using BriefFiniteElementNet.Materials;
using BriefFiniteElementNet.Sections;

namespace BriefFiniteElementNet.Elements
{
    // A two-node frame element: axial force, torsion and bending about its two local axes.
    // Local x runs from the start node to the end node; local y is horizontal (global Z × x, or
    // global X for a vertical bar) and local z = x × y.
    public class BarElement : Element
    {
        public BaseMaterial Material { get; set; }
        public Base1DSection Section { get; set; }

        public BarElement(Node start, Node end) : base(2)
        {
            Nodes[0] = start;
            Nodes[1] = end;
        }

        double[,] Axes(out double length)
        {
            double[] x = Geo.Between(Nodes[0].Location, Nodes[1].Location);
            length = Geo.Norm(x);
            if (length == 0) throw new InvalidOperationException("Bar element " + Label + " has zero length.");
            x = Geo.Unit(x);
            double[] y = Geo.Unit(Geo.Cross(Math.Abs(x[2]) > 0.999 ? new double[] { 0, 1, 0 } : new double[] { 0, 0, 1 }, x));
            return Geo.Rows(x, y, Geo.Cross(x, y));
        }

        // Local DOFs per node: u, v, w, θx, θy, θz. The section gives A, Iy and Iz; it gives no
        // torsion constant, so J = Iy + Iz (the polar moment, as for a round section) is used,
        // with G = E / (2 (1 + ν)) from the material.
        double[,] LocalStiffness(double l)
        {
            var material = (UniformIsotropicMaterial)Material;
            var section = (UniformParametric1DSection)Section;
            double e = material.YoungModulus, g = e / (2 * (1 + material.PoissonRatio));
            var k = new double[12, 12];
            double l2 = l * l;
            Geo.Put(k, new[] { 0, 6 }, new double[,] { { 1, -1 }, { -1, 1 } }, e * section.A / l);
            Geo.Put(k, new[] { 3, 9 }, new double[,] { { 1, -1 }, { -1, 1 } }, g * (section.Iy + section.Iz) / l);
            // Bending in the x-y plane (v, θz = dv/dx) and in the x-z plane (w, θy = -dw/dx).
            Geo.Put(k, new[] { 1, 5, 7, 11 }, new double[,] { { 12, 6 * l, -12, 6 * l }, { 6 * l, 4 * l2, -6 * l, 2 * l2 }, { -12, -6 * l, 12, -6 * l }, { 6 * l, 2 * l2, -6 * l, 4 * l2 } }, e * section.Iz / (l2 * l));
            Geo.Put(k, new[] { 2, 4, 8, 10 }, new double[,] { { 12, -6 * l, -12, -6 * l }, { -6 * l, 4 * l2, 6 * l, 2 * l2 }, { -12, 6 * l, 12, 6 * l }, { -6 * l, 2 * l2, 6 * l, 4 * l2 } }, e * section.Iy / (l2 * l));
            return k;
        }

        internal override double[,] GetGlobalStiffness()
        {
            double[,] axes = Axes(out double l);
            return Geo.ToGlobal(LocalStiffness(l), axes);
        }

        // The internal force at an isoparametric point along the bar (-1 at the start, 1 at the
        // end), in the bar's local axes: the force and moment that the part beyond the point
        // exerts on the part before it, so Fx > 0 is tension. The bar carries no load between its
        // nodes, so this follows from the start node's end forces and the lever arm.
        public Force GetExactInternalForceAt(double xi)
        {
            double[,] axes = Axes(out double l);
            double[] f = Geo.Multiply(LocalStiffness(l), Geo.ToLocal(Geo.Displacements(Nodes), axes));
            double x = (xi + 1) / 2 * l;
            return new Force(-f[0], -f[1], -f[2], -f[3], -f[4] - x * f[2], -f[5] + x * f[1]);
        }
    }

    // A three-node flat shell element. Local x runs from node 0 to node 1; local z is the normal
    // (node 1 - node 0) × (node 2 - node 0), so the winding of the nodes says which face is up.
    public class TriangleElement : Element
    {
        public BaseMaterial Material { get; set; }
        public Base2DSection Section { get; set; }

        public TriangleElement() : base(3)
        {
        }

        // The local axes (rows) and the nodes' local in-plane coordinates.
        double[,] Frame(out double[] x, out double[] y)
        {
            double[] ex = Geo.Between(Nodes[0].Location, Nodes[1].Location), e2 = Geo.Between(Nodes[0].Location, Nodes[2].Location);
            double[] ez = Geo.Cross(ex, e2);
            if (Geo.Norm(ez) == 0) throw new InvalidOperationException("Triangle element " + Label + " has no area.");
            ex = Geo.Unit(ex);
            ez = Geo.Unit(ez);
            double[,] axes = Geo.Rows(ex, Geo.Cross(ez, ex), ez);
            x = new double[3];
            y = new double[3];
            for (int i = 1; i < 3; i++)
            {
                double[] d = Geo.Between(Nodes[0].Location, Nodes[i].Location);
                x[i] = d[0] * axes[0, 0] + d[1] * axes[0, 1] + d[2] * axes[0, 2];
                y[i] = d[0] * axes[1, 0] + d[1] * axes[1, 1] + d[2] * axes[1, 2];
            }
            return axes;
        }

        // The plane-stress matrix E/(1-ν²) [1 ν 0; ν 1 0; 0 0 (1-ν)/2] and the thickness.
        double[,] Elasticity(out double t, out double e)
        {
            var material = (UniformIsotropicMaterial)Material;
            double nu = material.PoissonRatio, f = material.YoungModulus / (1 - nu * nu);
            t = ((UniformParametric2DSection)Section).T;
            e = material.YoungModulus;
            return new double[,] { { f, f * nu, 0 }, { f * nu, f, 0 }, { 0, 0, f * (1 - nu) / 2 } };
        }

        // Constant-strain membrane: strains from (u0, v0, u1, v1, u2, v2).
        static double[,] MembraneB(double[] x, double[] y, out double area)
        {
            area = (x[1] * y[2] - x[2] * y[1]) / 2;
            var b = new double[3, 6];
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3, k = (i + 2) % 3;
                double bi = (y[j] - y[k]) / (2 * area), ci = (x[k] - x[j]) / (2 * area);
                b[0, 2 * i] = bi;
                b[1, 2 * i + 1] = ci;
                b[2, 2 * i] = ci;
                b[2, 2 * i + 1] = bi;
            }
            return b;
        }

        // DKT plate: curvatures (βx,x, βy,y, βx,y + βy,x) from (w, θx, θy) of the three nodes at
        // the point with area coordinates (1 - ξ - η, ξ, η). The slopes β vary quadratically
        // (six-node shape functions); at the corners β = ∇w, i.e. βx = -θy and βy = θx; at each
        // mid-side the tangential slope equals that of the cubic w along the edge and the normal
        // slope is the mean of the corner ones.
        static double[,] BendingB(double[] x, double[] y, double xi, double eta)
        {
            double area2 = x[1] * y[2] - x[2] * y[1];
            double[] dLdx = new double[3], dLdy = new double[3], l = { 1 - xi - eta, xi, eta };
            for (int i = 0; i < 3; i++)
            {
                int j = (i + 1) % 3, k = (i + 2) % 3;
                dLdx[i] = (y[j] - y[k]) / area2;
                dLdy[i] = (x[k] - x[j]) / area2;
            }
            // Slopes at the six points (corners 0-2, mid-sides 3: 1-2, 4: 2-0, 5: 0-1) as
            // coefficients of the nine DOFs, and the shape functions' derivatives there.
            var bx = new double[6, 9];
            var by = new double[6, 9];
            double[] dNdx = new double[6], dNdy = new double[6];
            for (int i = 0; i < 3; i++)
            {
                bx[i, 3 * i + 2] = -1;
                by[i, 3 * i + 1] = 1;
                dNdx[i] = (4 * l[i] - 1) * dLdx[i];
                dNdy[i] = (4 * l[i] - 1) * dLdy[i];
            }
            for (int m = 0; m < 3; m++)
            {
                int i = (m + 1) % 3, j = (m + 2) % 3;
                double dx = x[j] - x[i], dy = y[j] - y[i], len = Math.Sqrt(dx * dx + dy * dy);
                double cx = dx / len, cy = dy / len, nx = cy, ny = -cx;
                for (int d = 0; d < 9; d++)
                {
                    double si = bx[i, d] * cx + by[i, d] * cy, sj = bx[j, d] * cx + by[j, d] * cy;
                    double ni = bx[i, d] * nx + by[i, d] * ny, nj = bx[j, d] * nx + by[j, d] * ny;
                    double s = -(si + sj) / 4 + (d == 3 * j ? 1.5 / len : 0) - (d == 3 * i ? 1.5 / len : 0);
                    double n = (ni + nj) / 2;
                    bx[3 + m, d] = s * cx + n * nx;
                    by[3 + m, d] = s * cy + n * ny;
                }
                dNdx[3 + m] = 4 * (l[i] * dLdx[j] + l[j] * dLdx[i]);
                dNdy[3 + m] = 4 * (l[i] * dLdy[j] + l[j] * dLdy[i]);
            }
            var b = new double[3, 9];
            for (int a = 0; a < 6; a++)
                for (int d = 0; d < 9; d++)
                {
                    b[0, d] += dNdx[a] * bx[a, d];
                    b[1, d] += dNdy[a] * by[a, d];
                    b[2, d] += dNdy[a] * bx[a, d] + dNdx[a] * by[a, d];
                }
            return b;
        }

        static readonly int[] MembraneDofs = { 0, 1, 6, 7, 12, 13 }, BendingDofs = { 2, 3, 4, 8, 9, 10, 14, 15, 16 };

        internal override double[,] GetGlobalStiffness()
        {
            double[,] axes = Frame(out double[] x, out double[] y);
            double[,] c = Elasticity(out double t, out double e);
            double[,] bm = MembraneB(x, y, out double area);
            var k = new double[18, 18];
            Geo.Put(k, MembraneDofs, Geo.BtCB(bm, c), t * area);
            // Three-point rule, exact for the quadratic integrand of the linear DKT curvatures.
            foreach (double[] p in new[] { new[] { 1 / 6.0, 1 / 6.0 }, new[] { 2 / 3.0, 1 / 6.0 }, new[] { 1 / 6.0, 2 / 3.0 } })
                Geo.Put(k, BendingDofs, Geo.BtCB(BendingB(x, y, p[0], p[1]), c), t * t * t / 12 * area / 3);
            // The membrane gives the in-plane rotation (drilling) no stiffness; a small spring
            // on the three nodes' differences keeps the system regular without resisting a
            // common rotation.
            double drill = 1e-3 * e * t * area;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    k[6 * i + 5, 6 * j + 5] += drill * ((i == j ? 1 : 0) - 1 / 3.0);
            return Geo.ToGlobal(k, axes);
        }

        public TransformManagerL2G GetTransformationManager()
        {
            return new TransformManagerL2G(Frame(out _, out _));
        }

        // The stress at an isoparametric point (ξ, η, ζ) in the element's local axes: ξ and η are
        // the area coordinates of nodes 1 and 2, ζ runs from -1 on the lower face to 1 on the
        // upper face (along local z). Membrane stress plus bending stress -z C κ.
        public CauchyStressTensor GetLocalInternalStress(LoadCase loadCase, params double[] isoCoords)
        {
            double[,] axes = Frame(out double[] x, out double[] y);
            double[,] c = Elasticity(out double t, out _);
            double[] u = Geo.ToLocal(Geo.Displacements(Nodes), axes);
            double[] membrane = Geo.Multiply(c, Geo.Multiply(MembraneB(x, y, out _), Geo.Pick(u, MembraneDofs)));
            double[] curvature = Geo.Multiply(BendingB(x, y, isoCoords[0], isoCoords[1]), Geo.Pick(u, BendingDofs));
            double[] bending = Geo.Multiply(c, curvature);
            double z = (isoCoords.Length > 2 ? isoCoords[2] : 0) * t / 2;
            return new CauchyStressTensor { S11 = membrane[0] - z * bending[0], S22 = membrane[1] - z * bending[1], S12 = membrane[2] - z * bending[2] };
        }
    }
}

namespace BriefFiniteElementNet
{
    // A symmetric stress tensor: S11, S22, S33 normal, S12, S23, S31 shear.
    public struct CauchyStressTensor
    {
        public double S11, S22, S33, S12, S23, S31;
    }

    // Turns values between an element's local axes and the global axes.
    public class TransformManagerL2G
    {
        readonly double[,] axes;

        internal TransformManagerL2G(double[,] axes)
        {
            this.axes = axes;
        }

        // σ_global = Rᵀ σ_local R, where the rows of R are the local axes in global terms.
        public CauchyStressTensor TransformLocalToGlobal(CauchyStressTensor tensor)
        {
            double[,] s = { { tensor.S11, tensor.S12, tensor.S31 }, { tensor.S12, tensor.S22, tensor.S23 }, { tensor.S31, tensor.S23, tensor.S33 } };
            var g = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    for (int a = 0; a < 3; a++)
                        for (int b = 0; b < 3; b++)
                            g[i, j] += axes[a, i] * s[a, b] * axes[b, j];
            return new CauchyStressTensor { S11 = g[0, 0], S22 = g[1, 1], S33 = g[2, 2], S12 = g[0, 1], S23 = g[1, 2], S31 = g[2, 0] };
        }
    }

    // Small dense helpers for the elements: vectors as double[3], axes as the rows of a 3×3.
    internal static class Geo
    {
        public static double[] Between(Point a, Point b) => new[] { b.X - a.X, b.Y - a.Y, b.Z - a.Z };
        public static double Norm(double[] v) => Math.Sqrt(v[0] * v[0] + v[1] * v[1] + v[2] * v[2]);
        public static double[] Unit(double[] v) { double n = Norm(v); return new[] { v[0] / n, v[1] / n, v[2] / n }; }
        public static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        public static double[,] Rows(double[] x, double[] y, double[] z) => new[,] { { x[0], x[1], x[2] }, { y[0], y[1], y[2] }, { z[0], z[1], z[2] } };
        public static double[] Pick(double[] v, int[] at) { var r = new double[at.Length]; for (int i = 0; i < at.Length; i++) r[i] = v[at[i]]; return r; }

        public static void Put(double[,] k, int[] dofs, double[,] m, double factor)
        {
            for (int i = 0; i < dofs.Length; i++)
                for (int j = 0; j < dofs.Length; j++)
                    k[dofs[i], dofs[j]] += factor * m[i, j];
        }

        public static double[] Multiply(double[,] m, double[] v)
        {
            var r = new double[m.GetLength(0)];
            for (int i = 0; i < r.Length; i++)
                for (int j = 0; j < v.Length; j++)
                    r[i] += m[i, j] * v[j];
            return r;
        }

        public static double[,] BtCB(double[,] b, double[,] c)
        {
            int n = b.GetLength(1);
            var r = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    for (int p = 0; p < 3; p++)
                        for (int q = 0; q < 3; q++)
                            r[i, j] += b[p, i] * c[p, q] * b[q, j];
            return r;
        }

        // The six displacements of each node, one node after another, in global axes.
        public static double[] Displacements(Node[] nodes)
        {
            var u = new double[6 * nodes.Length];
            for (int i = 0; i < nodes.Length; i++) Array.Copy(nodes[i].SolvedDisplacement(), 0, u, 6 * i, 6);
            return u;
        }

        // Global to local for a vector of 3-component groups: local = R global.
        public static double[] ToLocal(double[] u, double[,] axes)
        {
            var r = new double[u.Length];
            for (int g = 0; g < u.Length; g += 3)
                for (int i = 0; i < 3; i++)
                    r[g + i] = axes[i, 0] * u[g] + axes[i, 1] * u[g + 1] + axes[i, 2] * u[g + 2];
            return r;
        }

        // K_global = Tᵀ K_local T with T = diag(R, R, ...).
        public static double[,] ToGlobal(double[,] k, double[,] axes)
        {
            int n = k.GetLength(0);
            var t = new double[n, n];
            var r = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    for (int a = 0; a < 3; a++)
                        t[i, j] += k[i, j - j % 3 + a] * axes[a, j % 3];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    for (int a = 0; a < 3; a++)
                        r[i, j] += axes[a, i % 3] * t[i - i % 3 + a, j];
            return r;
        }
    }
}

namespace BriefFiniteElementNet.Materials
{
    public abstract class BaseMaterial
    {
    }

    // The same elastic properties everywhere.
    public class UniformIsotropicMaterial : BaseMaterial
    {
        public double YoungModulus { get; set; }
        public double PoissonRatio { get; set; }

        public static UniformIsotropicMaterial CreateFromYoungPoisson(double e, double nu)
        {
            return new UniformIsotropicMaterial { YoungModulus = e, PoissonRatio = nu };
        }
    }
}

namespace BriefFiniteElementNet.Sections
{
    public abstract class Base1DSection
    {
    }

    public abstract class Base2DSection
    {
    }

    // A bar cross-section given by its area and second moments of area.
    public class UniformParametric1DSection : Base1DSection
    {
        public double A { get; set; }
        public double Iy { get; set; }
        public double Iz { get; set; }

        public UniformParametric1DSection(double a, double iy, double iz)
        {
            A = a;
            Iy = iy;
            Iz = iz;
        }
    }

    // A shell section of one thickness.
    public class UniformParametric2DSection : Base2DSection
    {
        public double T { get; set; }

        public UniformParametric2DSection(double t)
        {
            T = t;
        }
    }
}
