// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object. It compares
// equal to null and converts to false once destroyed, as the engine's objects do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        static int nextInstanceId = 1;
        int instanceId = nextInstanceId++;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => instanceId;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null)) return !Alive(b);
            if (ReferenceEquals(b, null)) return !Alive(a);
            return false;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Destroy takes effect at the end of the frame (or after t seconds of game time).
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            EngineLoop.QueueDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// Unity refuses to destroy an asset unless allowDestroyingAssets is true. This stub
        /// ignores the flag and destroys any live object.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!Alive(obj)) return;
            obj.DestroyNow();
        }
        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies DontDestroyOnLoad only to root objects and warns when given a child.
            // This stub marks the topmost ancestor instead, so the whole hierarchy from that root
            // is kept.
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            T copy = (T)Clone(original, null);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null) go.transform.SetParent(parent, worldPositionStays);
            return copy;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)Clone(original, null);
            GameObject go = copy as GameObject ?? (copy as Component)?.gameObject;
            if (go != null)
            {
                if (parent != null) go.transform.SetParent(parent, false);
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            return copy;
        }
        public static Object Instantiate(Object original) => Clone(original, null);

        static Object Clone(Object original, Transform parent)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject go) return GameObject.CloneHierarchy(go, (go.name ?? "") + "(Clone)");
            if (original is Component c)
            {
                GameObject copy = GameObject.CloneHierarchy(c.gameObject, c.gameObject.name + "(Clone)");
                return copy.GetComponents(c.GetType())[Array.IndexOf(c.gameObject.GetComponents(c.GetType()), c)];
            }
            Object o = original.CloneAsset();
            o.name = original.name + "(Clone)";
            return o;
        }
        internal virtual Object CloneAsset()
        {
            Object o = (Object)MemberwiseClone();
            o.instanceId = nextInstanceId++;
            return o;
        }

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sortMode);
        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            IEnumerable<T> found = Find<T>(findObjectsInactive == FindObjectsInactive.Include);
            return found.OrderBy(o => o.GetInstanceID()).ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.InstanceID);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            FindObjectsByType<T>(includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude, FindObjectsSortMode.InstanceID);
        public static Object[] FindObjectsOfType(Type type) =>
            Find<Object>(false).Where(type.IsInstanceOfType).OrderBy(o => o.GetInstanceID()).ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindFirstObjectByType<T>() where T : Object => FindObjectOfType<T>();
        public static T FindAnyObjectByType<T>() where T : Object => FindObjectOfType<T>();

        static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                if (!Alive(go) || (!includeInactive && !go.activeInHierarchy)) continue;
                if (go is T t) yield return t;
                foreach (Component c in go.components.ToArray())
                    if (c is T tc && Alive(c)) yield return tc;
            }
        }
    }
}
