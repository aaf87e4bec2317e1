// Stand-in for netDxf: the vectors, colours, layers and entities that src/ draws with. Each holds
// the values it is given.
using System;
using System.Collections.Generic;
using netDxf.Tables;

namespace netDxf
{
    public struct Vector2
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    // A colour: an AutoCAD colour index, or a true colour given by its red, green and blue.
    public class AciColor
    {
        public short Index { get; set; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public bool UseTrueColor { get; }

        public static AciColor Blue => new AciColor(5);
        public static AciColor DarkGray => new AciColor(8);

        public AciColor() : this(7)
        {
        }

        public AciColor(short index)
        {
            Index = index;
        }

        // A true colour also takes the nearest colour index, for files that keep only the index.
        public AciColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            UseTrueColor = true;
            int best = int.MaxValue;
            for (short i = 1; i < 256; i++)
            {
                int[] c = IndexRgb(i);
                int d = (c[0] - r) * (c[0] - r) + (c[1] - g) * (c[1] - g) + (c[2] - b) * (c[2] - b);
                if (d < best)
                {
                    best = d;
                    Index = i;
                }
            }
        }

        // Channels from 0 to 1.
        public AciColor(float r, float g, float b) : this((byte)(r * 255), (byte)(g * 255), (byte)(b * 255))
        {
        }

        // The RGB of a colour index of the standard AutoCAD palette: 1 to 9 named colours; 10 to 249
        // 24 hues 15 degrees apart, each in five shades (full, 65, 50, 30 and 15 percent), the odd
        // index of each pair half saturated; 250 to 255 greys.
        static int[] IndexRgb(short index)
        {
            int[][] named = { new[] { 255, 0, 0 }, new[] { 255, 255, 0 }, new[] { 0, 255, 0 }, new[] { 0, 255, 255 }, new[] { 0, 0, 255 }, new[] { 255, 0, 255 }, new[] { 255, 255, 255 }, new[] { 128, 128, 128 }, new[] { 192, 192, 192 } };
            if (index < 10)
            {
                return named[index - 1];
            }
            if (index >= 250)
            {
                int grey = new[] { 51, 91, 132, 173, 214, 255 }[index - 250];
                return new[] { grey, grey, grey };
            }
            double hue = (index - 10) / 10 * 15.0;
            double value = new[] { 1.0, 0.65, 0.5, 0.3, 0.15 }[(index % 10) / 2];
            double low = index % 2 == 0 ? 0 : 0.5;
            var rgb = new int[3];
            for (int k = 0; k < 3; k++)
            {
                // Distance of the hue from the channel's own (red 0, green 120, blue 240 degrees).
                double d = Math.Abs(((hue - k * 120) % 360 + 540) % 360 - 180);
                double level = d <= 60 ? 1 : d >= 120 ? low : 1 - (d - 60) / 60 * (1 - low);
                rgb[k] = (int)Math.Round(255 * value * level);
            }
            return rgb;
        }
    }
}

namespace netDxf.Tables
{
    public class Layer
    {
        public string Name { get; }
        public AciColor Color { get; set; } = new AciColor();

        public Layer(string name)
        {
            Name = name;
        }
    }
}

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        public Layer Layer { get; set; } = new Layer("0");
    }

    public class Line : EntityObject
    {
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }

        public Line(Vector3 startPoint, Vector3 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }
    }

    public class Circle : EntityObject
    {
        public Vector3 Center { get; set; }
        public double Radius { get; set; }

        public Circle(Vector3 center, double radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    // A three- or four-sided face; a triangle repeats its third corner as the fourth.
    public class Face3d : EntityObject
    {
        public Vector3 FirstVertex { get; set; }
        public Vector3 SecondVertex { get; set; }
        public Vector3 ThirdVertex { get; set; }
        public Vector3 FourthVertex { get; set; }

        public Face3d(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex) : this(firstVertex, secondVertex, thirdVertex, thirdVertex)
        {
        }

        public Face3d(Vector3 firstVertex, Vector3 secondVertex, Vector3 thirdVertex, Vector3 fourthVertex)
        {
            FirstVertex = firstVertex;
            SecondVertex = secondVertex;
            ThirdVertex = thirdVertex;
            FourthVertex = fourthVertex;
        }
    }

    public class Polyline : EntityObject
    {
        public List<Vector3> Vertexes { get; } = new List<Vector3>();

        public Polyline(IEnumerable<Vector3> vertexes)
        {
            Vertexes.AddRange(vertexes);
        }
    }

    public class Text : EntityObject
    {
        public string Value { get; set; }
        public Vector3 Position { get; set; }
        public double Height { get; set; }
        // Degrees, counter-clockwise.
        public double Rotation { get; set; }

        public Text(string text, Vector2 position, double height) : this(text, new Vector3(position.X, position.Y, 0), height)
        {
        }

        public Text(string text, Vector3 position, double height)
        {
            Value = text;
            Position = position;
            Height = height;
        }
    }
}
