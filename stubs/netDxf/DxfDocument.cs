// Stand-in for netDxf: the drawing document, its layers and entities, and the DXF versions. The
// document holds what is added to it; writing and reading DXF files is a later issue's work.
using System;
using System.Collections.Generic;
using System.Linq;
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

        public bool Save(string file)
        {
            throw new NotImplementedException();
        }

        public static DxfDocument Load(string file)
        {
            throw new NotImplementedException();
        }

        // The version a DXF file was written in, and whether it is binary.
        public static DxfVersion CheckDxfFileVersion(string file, out bool isBinary)
        {
            throw new NotImplementedException();
        }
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
