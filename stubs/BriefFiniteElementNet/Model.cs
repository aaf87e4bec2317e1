// Stand-in for BriefFiniteElementNet: the model, its nodes, loads, constraints and results. The
// model holds what it is given; solving it is a later issue's work.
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

        public void Solve(BuiltInSolverType solverType)
        {
            throw new NotImplementedException();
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

        public Force GetSupportReaction()
        {
            throw new NotImplementedException();
        }

        public Displacement GetNodalDisplacement()
        {
            throw new NotImplementedException();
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
    }
}
