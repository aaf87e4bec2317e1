/*
 * Turns a square grid of plate deflections into the bending moments Mx and My and the twisting
 * moment Mxy, using thin-plate formulas with central finite differences, then logs every value.
 * Points are sorted by X and then by Y to lay them out on the grid, and the material constants are
 * fixed inside the method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class PlateBendingSolver : MonoBehaviour
{
    public void Main(List<Displacement> displacements)
    {
        
        List<Displacement> sortedDisplacements = displacements.OrderBy(d => d.PositionX).ThenBy(d => d.PositionY).ToList();

        // Assumes a square grid: 9 points give width 3, and sorted point 5 lands at x = 1, y = 2.
        int width = (int)Math.Sqrt(sortedDisplacements.Count);
        int height = width;
        double[,] W = new double[width, height];
        
        // Sorted by X first, each run of width points shares one X, so the run number is the X index.
        for (int i = 0; i < sortedDisplacements.Count; i++)
        {
            int x = i / width;
            int y = i % width;
            W[x, y] = sortedDisplacements[i].Deflection;
        }
        
        double E = 2.1e11;
        double nu = 0.3;
        double h = 0.1;
        // Flexural rigidity. With these values, D = 2.1e11 * 0.001 / (12 * 0.91) ≈ 1.92e7.
        double D = E * Math.Pow(h, 3) / (12 * (1 - Math.Pow(nu, 2)));

        
        double[,] bendingMomentX = new double[width, height];
        double[,] bendingMomentY = new double[width, height];
        double[,] twistingMoment = new double[width, height];


        // Spacing between neighbouring grid points, taken as one unit in both directions.
        double dx = 1;

        // Border cells lack a neighbour on one side, so their moments stay at zero.
        for (int x = 1; x < width - 1; x++)
        {
            for (int y = 1; y < height - 1; y++)
            {
                double d2W_dx2 = (W[x + 1, y] - 2 * W[x, y] + W[x - 1, y]) / Math.Pow(dx, 2);
                double d2W_dy2 = (W[x, y + 1] - 2 * W[x, y] + W[x, y - 1]) / Math.Pow(dx, 2);
                double d2W_dxdy = (W[x + 1, y + 1] - W[x + 1, y - 1] - W[x - 1, y + 1] + W[x - 1, y - 1]) / (4 * Math.Pow(dx, 2));

                bendingMomentX[x, y] = -D * (d2W_dx2 + nu * d2W_dy2);
                bendingMomentY[x, y] = -D * (d2W_dy2 + nu * d2W_dx2);
                twistingMoment[x, y] = -D * (1 - nu) * d2W_dxdy;
            }
        }

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                Debug.Log($"Bending Moment X at ({x}, {y}): {bendingMomentX[x, y]}");
                Debug.Log($"Bending Moment Y at ({x}, {y}): {bendingMomentY[x, y]}");
                Debug.Log($"Twisting Moment at ({x}, {y}): {twistingMoment[x, y]}");
            }
        }
    }


    public struct Displacement
    {
        public double PositionX;
        public double PositionY;
        public double Deflection; 
    }

}
