// Stand-in for netDxf: the drawing document, its layers and entities, and the DXF versions. The
// document holds what is added to it, saves it as an ASCII DXF file and reads lines, circles and
// texts back from one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using netDxf.Collections;
using netDxf.Entities;
using netDxf.Tables;

namespace netDxf
{
    public enum DxfVersion
    {
        Unknown = 0,
        AutoCad12,
        AutoCad2000,
        AutoCad2004,
        AutoCad2007,
        AutoCad2010,
        AutoCad2013,
        AutoCad2018,
    }

    public class DxfDocument
    {
        // The layers of the drawing: "0" and every layer an added entity is on.
        public Layers Layers { get; } = new Layers();

        // Every entity, in the order added.
        public List<EntityObject> Entities { get; } = new List<EntityObject>();

        public IEnumerable<Line> Lines => Entities.OfType<Line>();
        public IEnumerable<Circle> Circles => Entities.OfType<Circle>();
        public IEnumerable<Text> Texts => Entities.OfType<Text>();

        public DxfDocument()
        {
            Layers.Add(new Layer("0"));
        }

        public void AddEntity(EntityObject entity)
        {
            // An entity on a layer whose name the drawing holds is put on the held layer.
            entity.Layer = Layers.Add(entity.Layer);
            Entities.Add(entity);
        }

        // The version Save declares: AutoCad2000 for a new drawing, the file's own for a loaded one.
        public DxfVersion Version { get; private set; } = DxfVersion.AutoCad2000;

        static readonly string[] VersionCodes = { "", "AC1009", "AC1015", "AC1018", "AC1021", "AC1024", "AC1027", "AC1032" };

        // Writes an ASCII DXF file: HEADER, CLASSES, TABLES (with every layer), BLOCKS, ENTITIES and
        // OBJECTS, with handles and subclass markers as AutoCAD 2000 and later read them. A drawing
        // of an older version is written as AutoCad2000. Texts and names are written in UTF-8 from
        // AutoCad2007 on and in code page 1251 before (declared in $DWGCODEPAGE); a character that
        // code page lacks is written as \U+XXXX.
        public bool Save(string file)
        {
            // Unlike here, netDxf refuses to save a drawing older than AutoCad2000 and throws
            // instead of writing it as AutoCad2000.
            DxfVersion version = Version < DxfVersion.AutoCad2000 ? DxfVersion.AutoCad2000 : Version;
            bool utf8 = version >= DxfVersion.AutoCad2007;
            Encoding encoding = utf8 ? new UTF8Encoding(false) : CodePage1251();
            int handle = 0;
            Func<string> next = () => (++handle).ToString("X");
            string vport = next(), ltype = next(), layer = next(), style = next(), view = next(), ucs = next(), appid = next(), dimstyle = next(), blockRecord = next();
            string byBlock = next(), byLayer = next(), continuous = next(), standard = next(), acad = next(), dimStandard = next();
            string modelSpace = next(), paperSpace = next(), modelBlock = next(), modelEnd = next(), paperBlock = next(), paperEnd = next();
            string root = next(), groups = next();
            int seed = handle + 1 + Layers.Count + Entities.Sum(e => e is Polyline p ? p.Vertexes.Count + 2 : 1);

            using (var w = new StreamWriter(file, false, encoding))
            {
                w.NewLine = "\r\n";
                Action<int, object> g = (code, value) =>
                {
                    w.WriteLine(code.ToString().PadLeft(3));
                    w.WriteLine(value is double d ? d.ToString("0.0###############", CultureInfo.InvariantCulture) : utf8 ? value.ToString() : Escape(value.ToString(), encoding));
                };
                Action<string, string> table = (name, own) => { g(0, "TABLE"); g(2, name); g(5, own); g(330, "0"); g(100, "AcDbSymbolTable"); };
                Action<string, string, string, string> record = (type, own, owner, marker) => { g(0, type); g(5, own); g(330, owner); g(100, "AcDbSymbolTableRecord"); g(100, marker); };
                Action<string, string> entity = (type, owner) => { g(0, type); g(5, next()); g(330, owner); g(100, "AcDbEntity"); };
                Action<Vector3, int> point = (v, code) => { g(code, v.X); g(code + 10, v.Y); g(code + 20, v.Z); };

                g(0, "SECTION"); g(2, "HEADER");
                g(9, "$ACADVER"); g(1, VersionCodes[(int)version]);
                g(9, "$DWGCODEPAGE"); g(3, "ANSI_1251");
                g(9, "$HANDSEED"); g(5, seed.ToString("X"));
                g(0, "ENDSEC");
                g(0, "SECTION"); g(2, "CLASSES"); g(0, "ENDSEC");

                g(0, "SECTION"); g(2, "TABLES");
                table("VPORT", vport); g(70, 0); g(0, "ENDTAB");
                table("LTYPE", ltype); g(70, 3);
                foreach (string[] t in new[] { new[] { byBlock, "ByBlock" }, new[] { byLayer, "ByLayer" }, new[] { continuous, "Continuous" } })
                {
                    record("LTYPE", t[0], ltype, "AcDbLinetypeTableRecord"); g(2, t[1]); g(70, 0); g(3, ""); g(72, 65); g(73, 0); g(40, 0.0);
                }
                g(0, "ENDTAB");
                table("LAYER", layer); g(70, Layers.Count);
                foreach (Layer l in Layers)
                {
                    record("LAYER", next(), layer, "AcDbLayerTableRecord"); g(2, l.Name); g(70, 0); g(62, l.Color.Index); g(6, "Continuous");
                    if (l.Color.UseTrueColor && version >= DxfVersion.AutoCad2004)
                    {
                        g(420, (l.Color.R << 16) | (l.Color.G << 8) | l.Color.B);
                    }
                }
                g(0, "ENDTAB");
                table("STYLE", style); g(70, 1);
                record("STYLE", standard, style, "AcDbTextStyleTableRecord"); g(2, "Standard"); g(70, 0); g(40, 0.0); g(41, 1.0); g(50, 0.0); g(71, 0); g(42, 2.5); g(3, "txt"); g(4, "");
                g(0, "ENDTAB");
                table("VIEW", view); g(70, 0); g(0, "ENDTAB");
                table("UCS", ucs); g(70, 0); g(0, "ENDTAB");
                table("APPID", appid); g(70, 1);
                record("APPID", acad, appid, "AcDbRegAppTableRecord"); g(2, "ACAD"); g(70, 0);
                g(0, "ENDTAB");
                table("DIMSTYLE", dimstyle); g(70, 1); g(100, "AcDbDimStyleTable");
                g(0, "DIMSTYLE"); g(105, dimStandard); g(330, dimstyle); g(100, "AcDbSymbolTableRecord"); g(100, "AcDbDimStyleTableRecord"); g(2, "Standard"); g(70, 0);
                g(0, "ENDTAB");
                table("BLOCK_RECORD", blockRecord); g(70, 2);
                record("BLOCK_RECORD", modelSpace, blockRecord, "AcDbBlockTableRecord"); g(2, "*Model_Space");
                record("BLOCK_RECORD", paperSpace, blockRecord, "AcDbBlockTableRecord"); g(2, "*Paper_Space");
                g(0, "ENDTAB");
                g(0, "ENDSEC");

                g(0, "SECTION"); g(2, "BLOCKS");
                foreach (string[] b in new[] { new[] { modelBlock, modelEnd, modelSpace, "*Model_Space" }, new[] { paperBlock, paperEnd, paperSpace, "*Paper_Space" } })
                {
                    g(0, "BLOCK"); g(5, b[0]); g(330, b[2]); g(100, "AcDbEntity"); g(8, "0"); g(100, "AcDbBlockBegin"); g(2, b[3]); g(70, 0); point(new Vector3(), 10); g(3, b[3]); g(1, "");
                    g(0, "ENDBLK"); g(5, b[1]); g(330, b[2]); g(100, "AcDbEntity"); g(8, "0"); g(100, "AcDbBlockEnd");
                }
                g(0, "ENDSEC");

                g(0, "SECTION"); g(2, "ENTITIES");
                foreach (EntityObject e in Entities)
                {
                    switch (e)
                    {
                        case Face3d f:
                            entity("3DFACE", modelSpace); g(8, e.Layer.Name); g(100, "AcDbFace");
                            point(f.FirstVertex, 10); point(f.SecondVertex, 11); point(f.ThirdVertex, 12); point(f.FourthVertex, 13);
                            break;
                        case Text t:
                            entity("TEXT", modelSpace); g(8, e.Layer.Name); g(100, "AcDbText");
                            point(t.Position, 10); g(40, t.Height); g(1, t.Value ?? ""); g(50, t.Rotation); g(7, "Standard"); g(100, "AcDbText");
                            break;
                        case Polyline p:
                            string polyline = (handle + 1).ToString("X");
                            entity("POLYLINE", modelSpace); g(8, e.Layer.Name); g(100, "AcDb3dPolyline"); g(66, 1); point(new Vector3(), 10); g(70, 8);
                            foreach (Vector3 v in p.Vertexes)
                            {
                                entity("VERTEX", polyline); g(8, e.Layer.Name); g(100, "AcDbVertex"); g(100, "AcDb3dPolylineVertex"); point(v, 10); g(70, 32);
                            }
                            entity("SEQEND", polyline); g(8, e.Layer.Name);
                            break;
                        case Circle c:
                            entity("CIRCLE", modelSpace); g(8, e.Layer.Name); g(100, "AcDbCircle"); point(c.Center, 10); g(40, c.Radius);
                            break;
                        case Line l:
                            entity("LINE", modelSpace); g(8, e.Layer.Name); g(100, "AcDbLine"); point(l.StartPoint, 10); point(l.EndPoint, 11);
                            break;
                    }
                }
                g(0, "ENDSEC");

                g(0, "SECTION"); g(2, "OBJECTS");
                g(0, "DICTIONARY"); g(5, root); g(330, "0"); g(100, "AcDbDictionary"); g(281, 1); g(3, "ACAD_GROUP"); g(350, groups);
                g(0, "DICTIONARY"); g(5, groups); g(330, root); g(100, "AcDbDictionary"); g(281, 1);
                g(0, "ENDSEC");
                g(0, "EOF");
            }
            return true;
        }

        // Reads an ASCII DXF file: the layers of its LAYER table and its LINE, CIRCLE and TEXT
        // entities, each on its layer. Other entities are passed over.
        public static DxfDocument Load(string file)
        {
            bool isBinary;
            DxfVersion version = CheckDxfFileVersion(file, out isBinary);
            if (isBinary)
            {
                // netDxf reads binary DXF files, while this stub throws for them.
                throw new NotSupportedException("Binary DXF files are not read: " + file);
            }
            var doc = new DxfDocument();
            if (version != DxfVersion.Unknown)
            {
                // netDxf does not read files older than AutoCad2000, while this stub reads them
                // and keeps their version.
                doc.Version = version;
            }
            string[] lines = File.ReadAllLines(file, version >= DxfVersion.AutoCad2007 ? Encoding.UTF8 : CodePage1251());
            string section = null, type = null;
            var values = new Dictionary<int, string>();
            // netDxf reads every entity type, while here polylines and 3D faces that Save wrote
            // are lost when the file is loaded back.
            for (int i = 0; i + 1 < lines.Length; i += 2)
            {
                int code = int.Parse(lines[i].Trim(), CultureInfo.InvariantCulture);
                string value = Unescape(lines[i + 1].Trim());
                if (code != 0)
                {
                    if (!values.ContainsKey(code))
                    {
                        values[code] = value;
                    }
                    continue;
                }
                doc.Read(section, type, values);
                if (type == "SECTION" && values.ContainsKey(2))
                {
                    section = values[2];
                }
                type = value;
                values.Clear();
            }
            return doc;
        }

        // The version a DXF file was written in ($ACADVER; Unknown without it), and whether it is
        // binary.
        public static DxfVersion CheckDxfFileVersion(string file, out bool isBinary)
        {
            byte[] bytes = File.ReadAllBytes(file);
            string text = Encoding.ASCII.GetString(bytes);
            isBinary = text.StartsWith("AutoCAD Binary DXF", StringComparison.Ordinal);
            int at = text.IndexOf("$ACADVER", StringComparison.Ordinal);
            int code = at < 0 ? -1 : text.IndexOf("AC", at + 8, StringComparison.Ordinal);
            return code < 0 || code + 6 > text.Length ? DxfVersion.Unknown : (DxfVersion)Math.Max(0, Array.IndexOf(VersionCodes, text.Substring(code, 6)));
        }

        // Takes in the object whose group codes were just read.
        void Read(string section, string type, Dictionary<int, string> values)
        {
            Func<int, double> number = code => values.ContainsKey(code) ? double.Parse(values[code], CultureInfo.InvariantCulture) : 0;
            Func<int, Vector3> point = code => new Vector3(number(code), number(code + 10), number(code + 20));
            Func<Layer> layer = () => Layers.Add(new Layer(values.ContainsKey(8) ? values[8] : "0"));
            if (section == "TABLES" && type == "LAYER" && values.ContainsKey(2))
            {
                Layer l = Layers.Add(new Layer(values[2]));
                l.Color = values.ContainsKey(420) ? new AciColor((byte)((int)number(420) >> 16), (byte)((int)number(420) >> 8), (byte)number(420)) : new AciColor((short)Math.Abs(number(62)));
            }
            if (section != "ENTITIES")
            {
                return;
            }
            EntityObject entity = null;
            switch (type)
            {
                case "LINE":
                    entity = new Line(point(10), point(11));
                    break;
                case "CIRCLE":
                    entity = new Circle(point(10), number(40));
                    break;
                case "TEXT":
                    entity = new Text(values.ContainsKey(1) ? values[1] : "", point(10), number(40)) { Rotation = number(50) };
                    break;
            }
            if (entity != null)
            {
                entity.Layer = layer();
                Entities.Add(entity);
            }
        }

        static Encoding CodePage1251()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            return Encoding.GetEncoding(1251);
        }

        // A character that the code page lacks becomes \U+XXXX, as CAD programs read it.
        static string Escape(string text, Encoding encoding)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
            {
                sb.Append(c < 128 || encoding.GetString(encoding.GetBytes(new[] { c })) == c.ToString() ? c.ToString() : "\\U+" + ((int)c).ToString("X4"));
            }
            return sb.ToString();
        }

        static string Unescape(string text) =>
            text.Contains("\\U+") ? Regex.Replace(text, @"\\U\+([0-9A-Fa-f]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString()) : text;
    }
}

namespace netDxf.Collections
{
    // Layers by name: a layer added under a name already held is not added again.
    public class Layers : IEnumerable<Tables.Layer>
    {
        readonly List<Tables.Layer> list = new List<Tables.Layer>();

        public int Count => list.Count;
        public Tables.Layer this[string name] => list.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

        public Tables.Layer Add(Tables.Layer layer)
        {
            Tables.Layer held = this[layer.Name];
            if (held != null)
            {
                return held;
            }
            list.Add(layer);
            return layer;
        }

        public IEnumerator<Tables.Layer> GetEnumerator() => list.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
