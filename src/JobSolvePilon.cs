/*
 * Searches by random sampling for a rectangular reinforced-concrete pylon section that passes a
 * set of strength, strain, buckling and detailing checks. It draws height, width, bar count and
 * bar diameter from given lists and returns the passing candidate with the lowest reinforcement
 * percentage. Each draw computes a steel ratio and an axial-capacity ratio, then solves a
 * ten-strip section for axis strain and curvature. It then derives a buckling load that amplifies
 * the moment, and checks moment capacity and a slab ratio. JobSolvePilon works serially on its own
 * fields; JobSolvePilon2 runs draws in parallel on local copies. Both return the same ten-value
 * row.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;
using System.Data;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using ExcelDataReader;
using System.Diagnostics;
using netDxf.Entities;
using BriefFiniteElementNet;
using Debug = UnityEngine.Debug;
using BriefFiniteElementNet.Common;
using Unity.Mathematics;
using System.Threading.Tasks;
using Color = UnityEngine.Color;
using MathN = Unity.Mathematics.math;
using Unity.Collections;
/// <summary>
/// Holds the inputs and the per-draw results of the serial search; FindOptimalDesign overwrites the
/// section, steel and result fields on every draw, so after it returns they hold values from the
/// last draw, on the variable the method was called on.
/// </summary>
public struct JobSolvePilon
{
    public float SectionHeight;
    public float SectionWidth;
    /// <summary>
    /// Used as the effective length in the buckling load π²·D/HP², so doubling it quarters Ncr1.
    /// </summary>
    public float HP;//высота пилона
    /// <summary>
    /// Sets the steel levels ±(h/2 − CoverDepth), the effective depth h − CoverDepth and the lever
    /// arm h − 2·CoverDepth.
    /// </summary>
    public float CoverDepth;//защитный слой
    public float ArmPercentLimit;
    /// <summary>
    /// Bars along one face: the section check counts 2·BarCount bars and bar spacing is
    /// SectionHeight/(BarCount − 1).
    /// </summary>
    public int BarCount;//количество стержней пилона
    public float BarDiameter;//диаметр стержней пилона
    public float BarDiameterTier1;//диаметр спиральной арматуры
    public float STR1;
    public float Rs;//расчетное сопротивление арматуры
    /// <summary>
    /// Restored and then scaled by 0.81 on each draw for the moment-capacity check; the axial
    /// capacity uses the unscaled value.
    /// </summary>
    public float Rb;//расчетное сопротивление бетона
    public float Rsgatie;
    /// <summary>
    /// Set twice per draw: first to 2·BarCount bars for ratio and strain checks, then to two bars
    /// for buckling stiffness and moment capacity.
    /// </summary>
    public float SteelArea;
    public float ConcreteArea;
    /// <summary>
    /// Divides the concrete modulus only in the strain solve; the buckling stiffness uses the
    /// unreduced 3.25E+06.
    /// </summary>
    public float Fibcr;//коэффициент ползучести
    public float MaxCurvatureFactor;
    public float EffectiveDepthFactor;
    /// <summary>
    /// Made non-negative on each draw before the buckling and capacity steps.
    /// </summary>
    public float AxialForce;//Продольная сила от длительного воздействия
    public float BendingMoment;//Расчетное значение изгибающего момента от действия полной нагрузки
    /// <summary>
    /// Adds N·e to the moment and, as e/h clamped to 0.15…1.5, lowers the buckling stiffness.
    /// </summary>
    public float EccentricityBase;//случайный эксцентриситет
    /// <summary>
    /// Larger steel-level strain divided by 0.025; reported but not checked.
    /// </summary>
    public float DefArm;//максимальное относительное удлинение арматуры
    /// <summary>
    /// Larger edge strain over an interpolated limit; a candidate needs it below 1.
    /// </summary>
    public float BetaDeflection;//максимальное относительное укорочение бетона
    /// <summary>
    /// A ratio of amplified moment to resisting moment, stored in slot 4 of the result row.
    /// </summary>
    public float Mmax;//Максимальный момент
    public float ProcArm;//процент армирования
    /// <summary>
    /// Ratio of N to the 0.85-scaled axial capacity; it must lie strictly between minNmax and
    /// maxNmax.
    /// </summary>
    public float Nmax;
    /// <summary>
    /// An empty candidate list makes Random.Next(0, 0) return 0 and the indexing then throws.
    /// </summary>
    public List<float> hlist;
    public List<float> blist;
    public List<float> Darm;//все варианты диаметров
    public List<int> Narm;//все варианты количества стержней
    /// <summary>
    /// NumLevel, Hplite and RbtPliti feed only the slab ratio y20.
    /// </summary>
    public float NumLevel;
    public float Hplite;
    public float RbtPliti;
    public float Karkasi;


    /// <summary>
    /// Runs iterations rounds of up to a million draws; a round stops at its first passing draw and
    /// stores that row, so the list holds at most iterations rows. The winner is the row with the
    /// smallest slot 0, the last one on ties. designMode 1 also requires y20 &lt; 0.8, 0 omits that
    /// check, and any other value accepts no draw.
    /// </summary>
    public List<float> FindOptimalDesign(int iterations, float minProcArm, float minNmax, float maxNmax, float minWidth, float maxWidth, float minHeight, float maxHeight, int designMode)
    {

        // Base values kept so each draw can restore the fields it changes.
        float Rbn = Rb;//Характеристическая сжатия
        float Mbase = BendingMoment;
        float Nbase = AxialForce;

        System.Random rnd1 = new System.Random();//генератор рандомных
        // Seeded from rnd1 so the four index streams differ even when created in the same instant.
        System.Random rnd2 = new System.Random(rnd1.Next());//генератор рандомных
        System.Random rnd3 = new System.Random(rnd1.Next());//генератор рандомных
        System.Random rnd4 = new System.Random(rnd1.Next());//генератор рандомных
        List<List<float>> list = new List<List<float>>();
        List<float> list2 = new List<float>();
        for (int iter1 = 0; iter1 < iterations; iter1++)
        {
            for (int iter2 = 0; iter2 < 1000000; iter2++)
            {
                // Rb is scaled below, BendingMoment is amplified below and AxialForce is made
                // unsigned below, so all three are reset here.
                // Without this the factors would compound over the draws.
                Rb = Rbn;
                BendingMoment = Mbase;
                AxialForce = Nbase;

                // Each of the four lists gets an independent uniform index, so every combination
                // can be drawn.
                int randomh = rnd1.Next(0, hlist.Count);//рандомное целое
                int randomb = rnd2.Next(0, blist.Count);//рандомное целое
                int randomdrx = rnd3.Next(0, Darm.Count);//рандомное целое
                int randomndrx = rnd4.Next(0, Narm.Count);//рандомное целое
                SectionHeight = hlist[randomh];
                SectionWidth = blist[randomb];
                BarCount = Narm[randomndrx];
                BarDiameter = Darm[randomdrx];

                // Area of 2·BarCount bars with π taken as 3.14: 4 bars per face of 0.02 give
                // 0.002512; on a 0.6 × 0.3 section ProcArm is about 1.40.
                SteelArea = BarCount * 2f * BarDiameter * BarDiameter * 3.14f / 4;
                ConcreteArea = SectionHeight * SectionWidth;
                ProcArm = (float)(SteelArea / ConcreteArea * 100);


                // Axial capacity of steel plus unscaled concrete, reduced by 0.85.
                Rsgatie = (SteelArea * Rs + ConcreteArea * Rbn) * 0.85f;

                float Nmaxx = (float)(Math.Abs(AxialForce) / Math.Abs(Rsgatie));//Расчетная продольная сила, приложенная к стойке, P
                MaxCurvatureFactor = 50;//'Максимально возможное гибкость стойки

                EffectiveDepthFactor = 1f;
                // Ten equal strips of area Ab/10 with centroids h·(0.5 − (i − 0.5)/10), from
                // +0.45h down to −0.45h; for h = 0.6 that is 0.27, 0.21, … −0.27.
                float dlst = 10;
                float stanz = ConcreteArea / dlst;//статический момент
                float y1 = SectionHeight * (0.5f - 0.5f / dlst);
                float y2 = SectionHeight * (0.5f - 1.5f / dlst);
                float y3 = SectionHeight * (0.5f - 2.5f / dlst);
                float y4 = SectionHeight * (0.5f - 3.5f / dlst);
                float y5 = SectionHeight * (0.5f - 4.5f / dlst);
                float y6 = SectionHeight * (0.5f - 5.5f / dlst);
                float y7 = SectionHeight * (0.5f - 6.5f / dlst);
                float y8 = SectionHeight * (0.5f - 7.5f / dlst);
                float y9 = SectionHeight * (0.5f - 8.5f / dlst);
                float y10 = SectionHeight * (0.5f - 9.5f / dlst);

                float gammab1 = 0.9f;
                float gammab2 = 0.9f;

                float gammab3 = 1.0f;
                float gammab5 = 1.0f;
                // 0.9 · 0.9 · 1 · 1 = 0.81 of the design strength.
                Rb = Rb * gammab1 * gammab2 * gammab3 * gammab5;



                float El = 3.25E+06f / (1 + Fibcr);//модуль упругости бетона
                float Es = 2E+07f;//модуль упругости арматуры
                // With gammab1 fixed at 0.9 this holds, so the strain solve runs on every draw.
                if (gammab1 < 1)
                {
                    float Mfull = Math.Abs(AxialForce) * EccentricityBase + Math.Abs(BendingMoment);//полное значение момента
                    float ebultimate = 0.0034f;
                    float ebt = 0.0048f;
                    float seffk = 0.025f;

                    // Sbred1 sums El·A·y² over the strips (bending stiffness), Sbred2 sums El·A·y
                    // (close to zero by symmetry) and Sbred3 is El·Ab (axial stiffness).
                    float Sbred1 = El * stanz * y1 * y1 * 1 + El * stanz * y2 * y2 * 1 + El * stanz * y3 * y3 * 1 + El * stanz * y4 * y4 * 1 +
                        El * stanz * y5 * y5 * 1 + El * stanz * y6 * y6 * 1 + El * stanz * y7 * y7 * 1 + El * stanz * y8 * y8 * 1 + El * stanz * y9 * y9 * 1 +
                        El * stanz * y10 * y10 * 1;
                    float Sbred2 = El * stanz * y1 * 1 + El * stanz * y2 * 1 + El * stanz * y3 * 1 + El * stanz * y4 * 1 +
                     El * stanz * y5 * 1 + El * stanz * y6 * 1 + El * stanz * y7 * 1 + El * stanz * y8 * 1 + El * stanz * y9 * 1 +
                     El * stanz * y10 * 1;
                    float Sbred3 = El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 +
                    El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 +
                    El * stanz * 1;
                    float abp = SectionHeight / 2 - CoverDepth;
                    float abn = -SectionHeight / 2 + CoverDepth;

                    // All of SteelArea is lumped at the lower level abn in the three section sums.
                    float Sred1 = Sbred1 + Es * (SteelArea * (abn * abn) * 1);
                    float Sred2 = Sbred2 + Es * (SteelArea * abn * 1);
                    float Sred3 = Sbred3 + Es * (SteelArea * 1);
                    // Solves [Sred1 Sred2; Sred2 Sred3]·[curv; eaxis] = [Mfull; N] by Cramer's
                    // rule.
                    float det = Sred1 * Sred3 - Sred2 * Sred2;
                    float curv = (Sred3 * Mfull - Sred2 * AxialForce) / det;
                    float eaxis = (Sred1 * AxialForce - Sred2 * Mfull) / det;

                    // Strains at the two steel levels; the larger magnitude over 0.025 becomes
                    // DefArm.
                    float eArm1 = eaxis + curv * abp;
                    float eArm2 = eaxis + curv * abn;

                    if (Math.Abs(eArm1) > Math.Abs(eArm2))
                    {
                        DefArm = Math.Abs(eArm1) / seffk;
                    }
                    else
                    {
                        DefArm = Math.Abs(eArm2) / seffk;
                    }

                    float e01 = eaxis + curv * SectionHeight / 2;
                    float e02 = eaxis + curv * -SectionHeight / 2;
                    // Limit strain interpolated on the edge-strain ratio: a ratio of 1 gives
                    // 0.0034 and 0 gives 0.0048.
                    float e03 = ebt - (ebt - ebultimate) * e01 / e02;
                    if (Math.Abs(e01) > Math.Abs(e02))
                    {

                        BetaDeflection = Math.Abs(e01) / Math.Abs(e03);
                    }
                    else
                    {
                        BetaDeflection = Math.Abs(e02) / Math.Abs(e03);
                    }

                }


                // From here only two bars count, and El drops its creep reduction.
                SteelArea = 2 * BarDiameter * BarDiameter * 3.14f / 4;
                El = 3.25E+06f;

                BendingMoment = (float)Math.Abs(BendingMoment);
                AxialForce = (float)Math.Abs(AxialForce);
                // With M = 100, N = 1000, h = 0.6, CoverDepth = 0.05: N·0.225 = 225, M1p = 325, M1
                // = 550, dlt = 1 + 550/325 ≈ 2.69.
                float M1p = BendingMoment + AxialForce * (SectionHeight - 3 * CoverDepth) / 2;//Момент от длительного действия нагрузок
                float M1 = M1p + AxialForce * (SectionHeight - 3 * CoverDepth) / 2;

                float dlt = 1 + M1 / M1p;
                // e = 0.02 on h = 0.6 gives 0.033, which is raised to 0.15.
                float dlt1 = EccentricityBase / SectionHeight;
                if (dlt1 >= 1.5)
                {
                    dlt1 = 1.5f;
                }
                if (dlt1 < 0.15)
                {
                    dlt1 = 0.15f;
                }
                // Stiffness D: a concrete term reduced by dlt and dlt1 plus a steel term of
                // modular ratio times two-bar steel ratio, scaled by ((h − a)/h)².
                float Iredt = El * SectionWidth * SectionHeight * SectionHeight * SectionHeight * (float)Math.Abs(0.0125f / (dlt * (0.3f + dlt1)) + 0.175f * (SteelArea * Es / (SectionWidth * SectionHeight * El)) * ((SectionHeight - CoverDepth) / SectionHeight) * ((SectionHeight - CoverDepth) / SectionHeight));




                // Euler load π²·D/HP² with π² written as 3.14².
                float Ncr1 = 9.859601f * Iredt / (HP * HP);
                // N at or above Ncr1 buckles the pylon: the draw fails.
                if (AxialForce >= Ncr1)
                {
                    continue;
                }
                // This is the amplification factor. N/Ncr1 = 0.5 gives 2.
                float y7k = 1 / (1 - AxialForce / Ncr1);
                // The moment is amplified first, and N·e is added after, unamplified.
                BendingMoment *= y7k;
                BendingMoment = (float)Math.Abs(AxialForce) * EccentricityBase + Math.Abs(BendingMoment);



                // The (h − a) factors cancel, so this is N/(Rb·b), the compressed depth under the
                // 0.81-scaled strength.
                float y13 = (float)Math.Abs(AxialForce / (Rb * SectionWidth * (SectionHeight - CoverDepth)) * (SectionHeight - CoverDepth));
                // Resisting moment: concrete block about the effective depth plus steel force less
                // N/2 over the lever arm h − 2·CoverDepth.
                float y14 = Rb * SectionWidth * y13 * (SectionHeight - CoverDepth - y13 / 2) + (Rs * SteelArea - AxialForce / 2) * (SectionHeight - 2 * CoverDepth);

                Mmax = (float)Math.Abs(BendingMoment) / (float)Math.Abs(y14);
                Nmax = Nmaxx;

                // Bar spacing along the height; BarCount of 1 divides by zero, gives infinity and
                // fails y16 < 0.5.
                float y16 = SectionHeight / (BarCount - 1);
                float y17 = SectionHeight / 3f;

                // N spread over NumLevel levels and divided by 0.9.
                float Marm = AxialForce / NumLevel;
                Marm /= 0.9f;
                // Perimeter of the section widened by d = Hplite − CoverDepth in each dimension,
                // then times d: with d = 0.2 on 0.6 × 0.3, (0.8·2 + 0.5·2)·0.2 = 0.52.
                float y18 = ((Hplite - CoverDepth) * 0.5f * 2 + SectionHeight) * 2 + ((Hplite - CoverDepth) * 0.5f * 2 + SectionWidth) * 2;

                y18 *= (Hplite - CoverDepth);
                float y19 = RbtPliti * y18;
                float y20 = Marm / y19;


                if (designMode == 1)
                {
                    // ProcArm in (minProcArm, 5], Nmax in (minNmax, maxNmax), spacing between 0.07
                    // and 0.5 and below h/3, concrete strain ratio below 1, size bounds inclusive,
                    // slab ratio below 0.8.
                    if (ProcArm > minProcArm && ProcArm <= 5
                        && Nmax > minNmax && Nmax < maxNmax
                         && y16 > 0.07f && y16 < 0.5f && y16 < y17
                        && BetaDeflection < 1 && SectionWidth >= minWidth && SectionWidth <= maxWidth && SectionHeight >= minHeight && SectionHeight <= maxHeight
                        && y20 < 0.8f)
                    {
                        // Row layout: ratio, axial ratio, DefArm, BetaDeflection, Mmax, h, b, bar
                        // count, diameter, y20.
                        list2 = new List<float>(10);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2[0] = ProcArm;
                        list2[1] = Nmax;
                        list2[2] = DefArm;
                        list2[3] = BetaDeflection;
                        list2[4] = Mmax;
                        list2[5] = SectionHeight;
                        list2[6] = SectionWidth;
                        list2[7] = BarCount;
                        list2[8] = BarDiameter;
                        list2[9] = y20;
                        list.Add(list2);
                        // Ends the round at its first accepted draw.
                        break;
                    }
                }
                else if (designMode == 0)
                {
                    // Same checks as mode 1 without the slab ratio.
                    if (ProcArm > minProcArm && ProcArm <= 5
                         && Nmax > minNmax && Nmax < maxNmax
                          && y16 > 0.07f && y16 < 0.5f && y16 < y17
                         && BetaDeflection < 1 && SectionWidth >= minWidth && SectionWidth <= maxWidth && SectionHeight >= minHeight && SectionHeight <= maxHeight)
                    {
                        list2 = new List<float>(10);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2[0] = ProcArm;
                        list2[1] = Nmax;
                        list2[2] = DefArm;
                        list2[3] = BetaDeflection;
                        list2[4] = Mmax;
                        list2[5] = SectionHeight;
                        list2[6] = SectionWidth;
                        list2[7] = BarCount;
                        list2[8] = BarDiameter;
                        list2[9] = y20;
                        list.Add(list2);
                        break;
                    }
                }
            }
        }

        // If no round accepted a draw, Min throws InvalidOperationException on the empty sequence.
        float valmi = list.Select(j2 => j2[0])
          .Min();
        int ind = 0;

        // Overwrites ind on each match, so the last row with the smallest ratio is returned.
        for (int ilist = 0; ilist < list.Count; ilist++)
        {
            if (valmi == list[ilist][0])
            {
                ind = ilist;
            }
        }



        return list[ind];



    }
}
/// <summary>
/// Same inputs as JobSolvePilon; FindOptimalDesignParallel only reads these fields and keeps every
/// result in locals.
/// </summary>
public struct JobSolvePilon2
{
    public float SectionHeight;//глубина сечения(высота пилона)
    public float SectionWidth;//ширина
    public float HP;//высота пилона
    public float CoverDepth;//защитный слой бетона
    public float ArmPercentLimit;
    public int BarCount;//количество стержней пилона
    public float BarDiameter;//диаметр стержней пилона
    public float BarDiameterTier1;//диаметр спиральной арматуры
    public float STR1;
    public float Rs;//расчетное сопротивление арматуры
    public float Rb;//расчетное сопротивление бетона
    public float Rsgatie;
    public float SteelArea;
    public float ConcreteArea;
    public float Fibcr;//коэффициент ползучести
    public float MaxCurvatureFactor;
    public float EffectiveDepthFactor;
    public float AxialForce;//Продольная сила от длительного воздействия
    public float BendingMoment;//Расчетное значение изгибающего момента от действия полной нагрузки
    public float EccentricityBase;//случайный эксцентриситет
    public float DefArm;//максимальное относительное удлинение арматуры
    public float BetaDeflection;//максимальное относительное укорочение бетона
    public float Mmax;//Максимальный момент
    public float ProcArm;//процент армирования
    public float Nmax;
    public List<float> hlist;
    public List<float> blist;
    public List<float> Darm;//все варианты диаметров
    public List<int> Narm;//все варианты количества стержней
    public float NumLevel;
    public float Hplite;
    public float RbtPliti;
    public float Karkasi;

    /// <summary>
    /// A lambda inside a struct instance method cannot use this, so the needed fields are copied to
    /// locals first. The return sits inside the outer loop, so only the first round of a million
    /// parallel draws runs, and every passing draw of it is kept. With iterations of zero or less
    /// the empty list is returned; if no draw passes, Min throws.
    /// </summary>
    public List<float> FindOptimalDesignParallel(int iterations, float minProcArm, float minNmax, float maxNmax, float minWidth, float maxWidth, float minHeight, float maxHeight, int designMode)
    {

        // Rss and Rssss are unscaled; Rbn is scaled into Rbd per draw, so nothing needs restoring.
        float Rss = Rs;
        float Rssss = Rb;
        float Rbn = Rb;//Характеристическая сжатия
        System.Random rnd1 = new System.Random();//генератор рандомных
        System.Random rnd2 = new System.Random(rnd1.Next());//генератор рандомных
        System.Random rnd3 = new System.Random(rnd1.Next());//генератор рандомных
        System.Random rnd4 = new System.Random(rnd1.Next());//генератор рандомных

        // Both lists grow under the same lock, so index i of list22 is the ratio of row i of list.
        List<List<float>> list = new List<List<float>>();
        List<float> list22 = new List<float>();

        float[] hlist1 = hlist.ToArray();
        float[] blist1 = blist.ToArray();
        float[] Darm1 = Darm.ToArray();
        int[] Narm1 = Narm.ToArray();
        float NumLevel1 = NumLevel;
        float Hplite1 = Hplite;
        float a1 = this.CoverDepth;
        float RbtPliti1 = RbtPliti;
        float e01 = EccentricityBase;
        float HP1 = HP;
        float N1 = AxialForce;
        float M1 = BendingMoment;
        float Fibcr1 = Fibcr;

        // ParallelOptions caps the worker count at the processor count.
        for (int iter1 = 0; iter1 < iterations; iter1++)
        {
            var options1 = new ParallelOptions() { MaxDegreeOfParallelism = Environment.ProcessorCount };


            // Each draw uses only locals, except for the two result lists.
            Parallel.For(0, 1000000, options1, iter2 =>
            {

                int randomh = rnd1.Next(0, hlist1.Length);//рандомное целое
                int randomb = rnd2.Next(0, blist1.Length);//рандомное целое
                int randomdrx = rnd3.Next(0, Darm1.Length);//рандомное целое
                int randomndrx = rnd4.Next(0, Narm1.Length);//рандомное целое
                float h9 = hlist1[randomh];
                float b9 = blist1[randomb];
                float NRX9 = Narm1[randomndrx];
                float DRX9 = Darm1[randomdrx];


                float As9 = NRX9 * 2f * DRX9 * DRX9 * 3.14f / 4;
                float Ab9 = h9 * b9;
                float ProcArm9 = (float)(As9 / Ab9 * 100);
                // Same axial capacity as the serial version, using unscaled Rb.
                float Rsgatie9 = (As9 * Rss + Ab9 * Rssss) * 0.85f;

                float Nmaxx = (float)(Math.Abs(N1) / Math.Abs(Rsgatie9));

                float dlst = 10;
                float stanz = Ab9 / dlst;//статический момент
                float y1 = h9 * (0.5f - 0.5f / dlst);
                float y2 = h9 * (0.5f - 1.5f / dlst);
                float y3 = h9 * (0.5f - 2.5f / dlst);
                float y4 = h9 * (0.5f - 3.5f / dlst);
                float y5 = h9 * (0.5f - 4.5f / dlst);
                float y6 = h9 * (0.5f - 5.5f / dlst);
                float y7 = h9 * (0.5f - 6.5f / dlst);
                float y8 = h9 * (0.5f - 7.5f / dlst);
                float y9 = h9 * (0.5f - 8.5f / dlst);
                float y10 = h9 * (0.5f - 9.5f / dlst);

                float gammab1 = 0.9f;
                float gammab2 = 0.9f;

                float gammab3 = 1.0f;
                float gammab5 = 1.0f;
                float Rbd = Rbn * gammab1 * gammab2 * gammab3 * gammab5;


                float El = 3.25E+06f / (1 + Fibcr1);//модуль упругости бетона
                float Es = 2E+07f;//модуль упругости арматуры

                // Start at zero so they are definitely assigned; the block below sets both on each
                // draw.
                float DefArm9 = 0f;
                float DefBet9 = 0f;

                if (gammab1 < 1)
                {
                    float Mfull = Math.Abs(N1) * e01 + Math.Abs(M1);//полное значение момента
                    float ebultimate = 0.0034f;
                    float ebt = 0.0048f;
                    float seffk = 0.025f;

                    float Sbred1 = El * stanz * y1 * y1 * 1 + El * stanz * y2 * y2 * 1 + El * stanz * y3 * y3 * 1 + El * stanz * y4 * y4 * 1 +
                        El * stanz * y5 * y5 * 1 + El * stanz * y6 * y6 * 1 + El * stanz * y7 * y7 * 1 + El * stanz * y8 * y8 * 1 + El * stanz * y9 * y9 * 1 +
                        El * stanz * y10 * y10 * 1;
                    float Sbred2 = El * stanz * y1 * 1 + El * stanz * y2 * 1 + El * stanz * y3 * 1 + El * stanz * y4 * 1 +
                     El * stanz * y5 * 1 + El * stanz * y6 * 1 + El * stanz * y7 * 1 + El * stanz * y8 * 1 + El * stanz * y9 * 1 +
                     El * stanz * y10 * 1;
                    float Sbred3 = El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 +
                    El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 + El * stanz * 1 +
                    El * stanz * 1;
                    float abp = h9 / 2 - a1;
                    float abn = -h9 / 2 + a1;

                    float Sred1 = Sbred1 + Es * (As9 * (abn * abn) * 1);
                    float Sred2 = Sbred2 + Es * (As9 * abn * 1);
                    float Sred3 = Sbred3 + Es * (As9 * 1);
                    float det = Sred1 * Sred3 - Sred2 * Sred2;
                    float curv = (Sred3 * Mfull - Sred2 * N1) / det;
                    float eaxis = (Sred1 * N1 - Sred2 * Mfull) / det;

                    float eArm1 = eaxis + curv * abp;
                    float eArm2 = eaxis + curv * abn;

                    if (Math.Abs(eArm1) > Math.Abs(eArm2))
                    {
                        DefArm9 = Math.Abs(eArm1) / seffk;
                    }
                    else
                    {
                        DefArm9 = Math.Abs(eArm2) / seffk;
                    }

                    float e1k = eaxis + curv * h9 / 2;
                    float e2k = eaxis + curv * -h9 / 2;
                    // Same interpolation as the serial version: an edge-strain ratio of 1 gives
                    // 0.0034.
                    float eblim = ebt - (ebt - ebultimate) * e1k / e2k;

                    if (Math.Abs(e1k) > Math.Abs(e2k))
                    {

                        DefBet9 = Math.Abs(e1k) / Math.Abs(eblim);
                    }
                    else
                    {
                        DefBet9 = Math.Abs(e2k) / Math.Abs(eblim);
                    }

                }


                // Two bars and the creep-free modulus for stiffness and capacity, as in the serial
                // version.
                As9 = 2 * DRX9 * DRX9 * 3.14f / 4;
                El = 3.25E+06f;

                // Working copies; M1 and N1 stay unchanged for other draws.
                float Mcur = (float)Math.Abs(M1);
                float Ncur = (float)Math.Abs(N1);

                float M1p = Mcur + Ncur * (h9 - 3 * a1) / 2;//Момент от длительного действия нагрузок
                float M11 = M1p + Ncur * (h9 - 3 * a1) / 2;


                float dlt = 1 + M11 / M1p;
                float dlt1 = e01 / h9;
                if (dlt1 >= 1.5)
                {
                    dlt1 = 1.5f;
                }
                if (dlt1 < 0.15)
                {
                    dlt1 = 0.15f;
                }
                float Iredt = El * b9 * h9 * h9 * h9 * (float)Math.Abs(0.0125f / (dlt * (0.3f + dlt1)) + 0.175f * (As9 * Es / (b9 * h9 * El)) * ((h9 - a1) / h9) * ((h9 - a1) / h9));




                float Ncr1 = 9.859601f * Iredt / (HP1 * HP1);
                if (Ncur >= Ncr1)
                {
                    // Leaves this draw only; the loop goes on with the next index.
                    return;
                }
                // N/Ncr1 = 0.25 gives 1/0.75 ≈ 1.33.
                float y7k = 1 / (1 - Ncur / Ncr1);
                Mcur *= y7k;
                Mcur = (float)Math.Abs(Ncur) * e01 + Math.Abs(Mcur);



                // Reduces to Ncur/(Rbd·b), the compressed depth.
                float y13 = (float)Math.Abs(Ncur / (Rbd * b9 * (h9 - a1)) * (h9 - a1));
                float y14 = Rbd * b9 * y13 * (h9 - a1 - y13 / 2) + (Rss * As9 - Ncur / 2) * (h9 - 2 * a1);

                float yy15 = Math.Abs(Mcur) / Math.Abs(y14);
                float yy16 = Nmaxx;

                // NRX9 is a float, so a count of 1 yields infinity and fails the spacing check.
                float y16 = h9 / (NRX9 - 1);
                float y17 = h9 / 3f;

                float Marm = Ncur / NumLevel1;//гарантия минимального армирования спирального каркаса
                Marm /= 0.9f;
                float y18 = ((Hplite1 - a1) * 0.5f * 2 + h9) * 2 + ((Hplite1 - a1) * 0.5f * 2 + b9) * 2;

                y18 *= (Hplite1 - a1);
                float y19 = RbtPliti1 * y18;
                float y20 = Marm / y19;

                // The else branch covers every designMode other than 1.
                if (designMode == 1)
                {
                    if (ProcArm9 > minProcArm && ProcArm9 <= 5
                        && yy16 > minNmax && yy16 < maxNmax
                         && y16 > 0.07f && y16 < 0.5f && y16 < y17
                        && DefBet9 < 1 && b9 >= minWidth && b9 <= maxWidth && h9 >= minHeight && h9 <= maxHeight
                        && y20 < 0.8f)
                    {
                        List<float> list2 = new List<float>(10);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);

                        list2[0] = ProcArm9;
                        list2[1] = yy16;
                        list2[2] = DefArm9;
                        list2[3] = DefBet9;
                        list2[4] = Math.Abs(yy15);
                        list2[5] = h9;
                        list2[6] = b9;
                        list2[7] = NRX9;
                        list2[8] = DRX9;
                        list2[9] = y20;
                        // Locking list guards the appends to both lists from concurrent draws.
                        lock (list)
                        {
                            list.Add(list2);
                            list22.Add(ProcArm9);
                        }
                    }
                }
                else
                {
                    if (ProcArm9 > minProcArm && ProcArm9 <= 5
                         && yy16 > minNmax && yy16 < maxNmax
                          && y16 > 0.07f && y16 < 0.5f && y16 < y17
                         && DefBet9 < 1 && b9 >= minWidth && b9 <= maxWidth && h9 >= minHeight && h9 <= maxHeight)
                    {
                        List<float> list2 = new List<float>(10);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2.Add(0);
                        list2[0] = ProcArm9;
                        list2[1] = yy16;
                        list2[2] = DefArm9;
                        list2[3] = DefBet9;
                        list2[4] = Math.Abs(yy15);
                        list2[5] = h9;
                        list2[6] = b9;
                        list2[7] = NRX9;
                        list2[8] = DRX9;
                        list2[9] = y20;
                        lock (list)
                        {
                            list.Add(list2);
                            list22.Add(ProcArm9);
                        }
                    }
                }
            });

            float valmi = list22
          .Min();
            // IndexOf returns the first row with the smallest ratio.
            int ind = list22.IndexOf(valmi);

            return list[ind];

        }
        // Reached only when the outer loop does not run.
        return new List<float>();


    }
}
