// Stand-in for the Unity engine: GameObject, the scene object that holds a Transform and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        // Every live scene object, in creation order.
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool dontDestroyOnLoad;
        bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            All.Add(this);
            AttachComponent(new Transform());
            foreach (Type t in components) AddComponent(t);
        }
        // A GameObject whose layout was not written; the player fills null references with one.
        internal bool placeholder;

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here, including one never defined in the project; Unity
        /// throws a UnityException when assigned a tag that is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => Alive(this) && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (was != now) EngineLoop.ActivationChanged(this, now);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in ((RequireComponent)a).types)
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            Component c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Awaken(mb);
            return c;
        }
        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            if (c is Transform t && components.Count > 0)
            {
                // A RectTransform takes the place of the plain Transform.
                Transform old = (Transform)components[0];
                t.CopyFrom(old);
                components[0] = t;
                old.destroyed = true;
                return;
            }
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            Component found = components.FirstOrDefault(c => type.IsInstanceOfType(c) && Alive(c));
            // On a placeholder object, a missing concrete component type is added and returned, so
            // such a lookup is never empty; Unity's GetComponent only searches and returns null
            // when nothing matches.
            if (found == null && placeholder && !type.IsInterface && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
                found = AddComponent(type);
            return found;
        }
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type && Alive(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.Where(c => c is T && Alive(c)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && Alive(c)).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }
        /// <summary>
        /// Inactive objects are searched too here; Unity's GetComponentInParent without
        /// includeInactive skips components on inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb) EngineLoop.Send(mb, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] path = name.TrimStart('/').Split('/');
                foreach (GameObject root in All.ToArray())
                    if (root.transform.parent == null && root.name == path[0] && root.activeInHierarchy)
                    {
                        Transform t = path.Length == 1 ? root.transform : root.transform.Find(string.Join("/", path.Skip(1)));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return All.FirstOrDefault(g => Alive(g) && g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// A tag not defined in the project is matched like any other string here, so FindWithTag
        /// gives null or the array is empty; Unity throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(g => Alive(g) && g.tag == tag && g.activeInHierarchy).ToArray();

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject go = new GameObject(type.ToString());
            Mesh mesh = PrimitiveMeshes.Build(type);
            go.AddComponent<MeshFilter>().sharedMesh = mesh;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            switch (type)
            {
                case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule:
                case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
                default: go.AddComponent<MeshCollider>().sharedMesh = mesh; break;
            }
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            if (activeInHierarchy) EngineLoop.ActivationChanged(this, false);
            foreach (Component c in components.ToArray()) EngineLoop.Destroyed(c);
            foreach (Component c in components) c.destroyed = true;
            components.RemoveRange(1, components.Count - 1);
            transform.Detach();
            destroyed = true;
            All.Remove(this);
        }

        // Instantiate: a deep copy of the hierarchy and its components. References that point into
        // the copied hierarchy are pointed at the copies, as the engine does.
        internal static GameObject CloneHierarchy(GameObject original, string name)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = name;
            foreach (var pair in map)
                if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            copy.transform.SetParent(null, false);
            copy.transform.localPosition = original.transform.position;
            copy.transform.localRotation = original.transform.rotation;
            copy.transform.localScale = original.transform.lossyScale;
            foreach (var pair in map)
                if (pair.Value is MonoBehaviour mb && mb.gameObject.activeInHierarchy) EngineLoop.Awaken(mb);
            return copy;
        }
        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { layer = original.layer, tag = original.tag, active = original.active, isStatic = original.isStatic };
            map[original] = go;
            Transform ot = original.transform;
            if (ot is RectTransform) go.AttachComponent(new RectTransform());
            go.transform.CopyFrom(ot);
            map[ot] = go.transform;
            foreach (Component c in original.components.Skip(1))
            {
                if (!Alive(c)) continue;
                Component cc = (Component)c.CloneAsset();
                cc.name = c.name;
                if (cc is MonoBehaviour mb) mb.ResetEngineState();
                go.AttachComponent(cc);
                map[c] = cc;
            }
            foreach (Transform child in ot.children.ToArray())
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(go.transform, false);
                cg.transform.CopyFrom(child);
            }
            return go;
        }
        /// <summary>
        /// References are redirected in every instance field declared below Component, public or
        /// private, serialized or not; Unity's Instantiate redirects only references held in
        /// serialized fields.
        /// </summary>
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
                    else if (v is Array arr && !(v is string) && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        Array copy = (Array)arr.Clone();
                        for (int i = 0; i < copy.Length; i++)
                            if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
                        f.SetValue(c, copy);
                    }
                    else if (v is IList list && f.FieldType.IsGenericType && !f.IsInitOnly)
                    {
                        IList copy = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object e in list) copy.Add(e is Object eo && map.TryGetValue(eo, out Object m) ? m : e);
                        f.SetValue(c, copy);
                    }
                }
        }
    }
}
