// Stand-in for BriefFiniteElementNet: the model, its nodes, loads, constraints and results. Solve
// is a linear static analysis of the one load case: it assembles the elements' global stiffness
// into a sparse matrix, drops the fixed degrees of freedom and solves the rest with a
// preconditioned conjugate gradient (Solver.cs); then each node keeps its displacement and, where
// it is held, its support reaction.
using System;
using System.Collections.Generic;
using System.Linq;
using BriefFiniteElementNet.Elements;

namespace BriefFiniteElementNet
{
    public enum BuiltInSolverType
    {
        CholeskyDecomposition,
        ConjugateGradient,
    }

    public class Model
    {
        public NodeCollection Nodes { get; } = new NodeCollection();
        public ElementCollection Elements { get; } = new ElementCollection();

        // Every solver type gives the same answer here; the conjugate gradient does the work.
        public void Solve(BuiltInSolverType solverType)
        {
            var index = new Dictionary<Node, int>();
            foreach (Node node in Nodes)
                if (!index.ContainsKey(node)) index.Add(node, index.Count);
            int size = 6 * Nodes.Count;
            var rows = new Dictionary<int, double>[size];
            for (int i = 0; i < size; i++) rows[i] = new Dictionary<int, double>();
            foreach (Element element in Elements)
            {
                var dofs = new int[6 * element.Nodes.Length];
                for (int n = 0; n < element.Nodes.Length; n++)
                {
                    if (element.Nodes[n] == null || !index.TryGetValue(element.Nodes[n], out int at))
                        throw new InvalidOperationException("Element " + element.Label + " has a node that is not in the model.");
                    for (int d = 0; d < 6; d++) dofs[6 * n + d] = 6 * at + d;
                }
                double[,] k = element.GetGlobalStiffness();
                for (int i = 0; i < dofs.Length; i++)
                    for (int j = 0; j < dofs.Length; j++)
                        if (k[i, j] != 0)
                        {
                            rows[dofs[i]].TryGetValue(dofs[j], out double old);
                            rows[dofs[i]][dofs[j]] = old + k[i, j];
                        }
            }

            var load = new double[size];
            var held = new bool[size];
            for (int n = 0; n < Nodes.Count; n++)
            {
                Node node = Nodes[n];
                foreach (NodalLoad nodal in node.Loads)
                {
                    Force f = nodal.Force;
                    double[] v = { f.Fx, f.Fy, f.Fz, f.Mx, f.My, f.Mz };
                    for (int d = 0; d < 6; d++) load[6 * n + d] += v[d];
                }
                Constraint c = node.Constraints;
                DofConstraint[] fixity = { c.DX, c.DY, c.DZ, c.RX, c.RY, c.RZ };
                for (int d = 0; d < 6; d++) held[6 * n + d] = fixity[d] == DofConstraint.Fixed;
            }

            // Free DOFs are solved for. A free DOF that no element stiffens stays at zero, unless
            // it is loaded: then the model is a mechanism.
            var free = new List<int>();
            var position = new int[size];
            for (int i = 0; i < size; i++)
            {
                position[i] = -1;
                if (held[i]) continue;
                rows[i].TryGetValue(i, out double diagonal);
                if (diagonal > 0)
                {
                    position[i] = free.Count;
                    free.Add(i);
                }
                else if (load[i] != 0)
                    throw new InvalidOperationException("Node " + Nodes[i / 6].Label + " is loaded along a degree of freedom that nothing holds.");
            }
            var matrix = new SparseRow[free.Count];
            var rhs = new double[free.Count];
            for (int r = 0; r < free.Count; r++)
            {
                var entries = rows[free[r]].Where(e => position[e.Key] >= 0).Select(e => (position[e.Key], e.Value)).OrderBy(e => e.Item1).ToArray();
                matrix[r] = new SparseRow(entries.Select(e => e.Item1).ToArray(), entries.Select(e => e.Value).ToArray());
                rhs[r] = load[free[r]];
            }
            double[] solution = ConjugateGradient.Solve(matrix, rhs);

            var displacement = new double[size];
            for (int r = 0; r < free.Count; r++) displacement[free[r]] = solution[r];
            for (int n = 0; n < Nodes.Count; n++)
            {
                var u = new double[6];
                var reaction = new double[6];
                for (int d = 0; d < 6; d++)
                {
                    int i = 6 * n + d;
                    u[d] = displacement[i];
                    // The support's force on the node: what the elements need there less what
                    // is applied there.
                    if (held[i]) reaction[d] = rows[i].Sum(e => e.Value * displacement[e.Key]) - load[i];
                }
                Nodes[n].SetResults(u, reaction);
            }
        }
    }

    // Nodes in the order they were added, found by index or by label; a label that no node
    // carries throws.
    public class NodeCollection : List<Node>
    {
        public Node this[string label] => this.FirstOrDefault(n => n.Label == label) ?? throw new KeyNotFoundException(label);
    }

    // Elements in the order they were added, found by index.
    public class ElementCollection : List<Element>
    {
    }

    public struct Point
    {
        public double X, Y, Z;

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public struct Vector
    {
        public double X, Y, Z;

        public Vector(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector operator *(double f, Vector v) => new Vector(f * v.X, f * v.Y, f * v.Z);
        public static Vector operator *(Vector v, double f) => f * v;
    }

    public enum DofConstraint
    {
        Released,
        Fixed,
    }

    public struct Constraint
    {
        public DofConstraint DX, DY, DZ, RX, RY, RZ;

        public Constraint(DofConstraint dx, DofConstraint dy, DofConstraint dz, DofConstraint rx, DofConstraint ry, DofConstraint rz)
        {
            DX = dx;
            DY = dy;
            DZ = dz;
            RX = rx;
            RY = ry;
            RZ = rz;
        }
    }

    // Forces along and moments about the three axes.
    public struct Force
    {
        public double Fx, Fy, Fz, Mx, My, Mz;

        public Force(double fx, double fy, double fz, double mx, double my, double mz)
        {
            Fx = fx;
            Fy = fy;
            Fz = fz;
            Mx = mx;
            My = my;
            Mz = mz;
        }
    }

    // Translations and rotations of a node.
    public struct Displacement
    {
        public Vector Displacements;
        public Vector Rotations;
    }

    public struct LoadCase
    {
        public static LoadCase DefaultLoadCase => new LoadCase();
    }

    public class NodalLoad
    {
        public Force Force { get; set; }

        public NodalLoad(Force force)
        {
            Force = force;
        }
    }

    public class Node
    {
        public string Label { get; set; }
        public Point Location { get; set; }
        public Constraint Constraints { get; set; }
        public List<NodalLoad> Loads { get; } = new List<NodalLoad>();

        public Node(double x, double y, double z)
        {
            Location = new Point(x, y, z);
        }

        double[] displacement, reaction;

        internal void SetResults(double[] u, double[] r)
        {
            displacement = u;
            reaction = r;
        }

        internal double[] SolvedDisplacement() => displacement ?? throw new InvalidOperationException("The model has not been solved.");

        // The force and moment the supports apply at this node; zero along released DOFs.
        public Force GetSupportReaction()
        {
            SolvedDisplacement();
            return new Force(reaction[0], reaction[1], reaction[2], reaction[3], reaction[4], reaction[5]);
        }

        public Displacement GetNodalDisplacement()
        {
            double[] u = SolvedDisplacement();
            return new Displacement { Displacements = new Vector(u[0], u[1], u[2]), Rotations = new Vector(u[3], u[4], u[5]) };
        }
    }

    public abstract class Element
    {
        public string Label { get; set; }
        public Node[] Nodes { get; protected set; }

        protected Element(int nodeCount)
        {
            Nodes = new Node[nodeCount];
        }

        // The element's stiffness in global axes, six DOFs per node in the order of Nodes.
        internal abstract double[,] GetGlobalStiffness();
    }
}
