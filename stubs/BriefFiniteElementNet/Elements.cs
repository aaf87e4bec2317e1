// Stand-in for BriefFiniteElementNet: the bar and triangle elements, their materials and sections,
// and the stresses read from a solved model. Elements hold their nodes, material and section; the
// internal forces and stresses come from solving, a later issue's work.
using System;
using BriefFiniteElementNet.Materials;
using BriefFiniteElementNet.Sections;

namespace BriefFiniteElementNet.Elements
{
    // A two-node frame element.
    public class BarElement : Element
    {
        public BaseMaterial Material { get; set; }
        public Base1DSection Section { get; set; }

        public BarElement(Node start, Node end) : base(2)
        {
            Nodes[0] = start;
            Nodes[1] = end;
        }

        // The internal force at an isoparametric point along the bar (-1 at the start, 1 at the end).
        public Force GetExactInternalForceAt(double xi)
        {
            throw new NotImplementedException();
        }
    }

    // A three-node flat shell element.
    public class TriangleElement : Element
    {
        public BaseMaterial Material { get; set; }
        public Base2DSection Section { get; set; }

        public TriangleElement() : base(3)
        {
        }

        public TransformManagerL2G GetTransformationManager()
        {
            throw new NotImplementedException();
        }

        // The stress at an isoparametric point (xi, eta, zeta) in the element's local axes.
        public CauchyStressTensor GetLocalInternalStress(LoadCase loadCase, params double[] isoCoords)
        {
            throw new NotImplementedException();
        }
    }
}

namespace BriefFiniteElementNet
{
    public struct CauchyStressTensor
    {
        public double S11, S22, S33, S12, S23, S31;
    }

    // Turns values between an element's local axes and the global axes.
    public class TransformManagerL2G
    {
        public CauchyStressTensor TransformLocalToGlobal(CauchyStressTensor tensor)
        {
            throw new NotImplementedException();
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
