// Stand-in for netDxf: the vectors, colours, layers and entities that src/ draws with. Each holds
// the values it is given.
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

        public AciColor(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
            UseTrueColor = true;
        }

        // Channels from 0 to 1.
        public AciColor(float r, float g, float b) : this((byte)(r * 255), (byte)(g * 255), (byte)(b * 255))
        {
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
