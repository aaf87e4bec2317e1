// The player: the console program that does the engine's part for the project's scripts (scenes
// are not written). It reads commands, one a line, from a script file or standard input, and
// prints Debug.Log output, exceptions and what it is asked. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Runs a line-by-line command script against the project's scripts in place of the Unity player.
/// Run parses each line and reaches scene objects by name or type through reflection. EngineLoop
/// drives the Awake, Start and frame calls. Unlike Unity, no scene file is read: "open" and "new"
/// build the objects directly, and unassigned object references are filled by FillPlaceholders.
/// </summary>
public static class Player
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // The project's scripts, as the engine loads them.
    static Player() => Assembly.Load("Assembly-CSharp");

    public static int Main(string[] args)
    {
        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Run(line); }
            catch (Exception e) { EngineLoop.LogException(e); }
        }
        return 0;
    }

    public static void Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "open": foreach (string t in words.Skip(1)) Open(FindType(t)); break;
            // What the physics engine does at a contact (the stand-in simulates none): collide <a> <b> [x,y,z].
            case "collide": Collide(Root(words[1]), Root(words[2]), words.Length > 3 ? (Vector3?)Convert(words[3], typeof(Vector3)) : null); break;
            case "new":
                var go = new GameObject(words[1]);
                go.SetActive(false);
                foreach (string t in words.Skip(2)) FillPlaceholders(go.AddComponent(FindType(t)));
                go.SetActive(true);
                EngineLoop.RunStarts();
                break;
            // Components added to a scene object; on an inactive one they wake and start when it is activated.
            case "add":
                foreach (string t in words.Skip(2)) FillPlaceholders(((GameObject)Root(words[1])).AddComponent(FindType(t)));
                EngineLoop.RunStarts();
                break;
            case "set":
                {
                    string path = words[1];
                    string value = rest.Substring(path.Length).Trim();
                    Assign(path, value);
                    break;
                }
            case "call": Call(words[1], rest.Substring(words[1].Length).Trim()); break;
            case "click": Click(Resolve(words[1])); break;
            case "frames": for (int i = int.Parse(words[1]); i > 0; i--) EngineLoop.Frame(); break;
            case "wait":
                {
                    float until = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture);
                    while (Time.time < until) EngineLoop.Frame();
                    break;
                }
            case "mouse":
                Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0f);
                if (words.Length > 3) Input.Press(KeyCode.Mouse0, words[3]);
                break;
            case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words.Length > 2 ? words[2] : "down"); break;
            case "get": Console.WriteLine(words[1] + " = " + Show(Resolve(words[1]))); break;
            case "scene": PrintScene(words.Length > 1 ? words[1] : ""); break;
            case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]); break;
            // What closing the window does: the program may hold the quit (Application.wantsToQuit).
            case "close": Application.Quit(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
    }

    // An engine or project type by its name, scene objects' types first.
    static Type FindType(string name)
    {
        Type[] found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => t.FullName == name || t.Name == name).ToArray();
        return found.FirstOrDefault(typeof(Object).IsAssignableFrom) ?? found.FirstOrDefault() ?? throw new ArgumentException("no type " + name);
    }
    static IEnumerable<Type> Types(Assembly a)
    {
        try { return a.GetTypes(); }
        catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
    }

    // A scene object per type, named after it, its null references filled, then Awake, OnEnable
    // and Start, as at a scene load.
    public static Component Open(Type type)
    {
        var go = new GameObject(type.Name);
        go.SetActive(false);
        Component c = go.AddComponent(type);
        FillPlaceholders(c);
        go.SetActive(true);
        EngineLoop.RunStarts();
        return c;
    }

    // Null serialized references stand for scene objects whose layout was not written.
    static void FillPlaceholders(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                object value = f.GetValue(c);
                Type ft = f.FieldType;
                if (value is Object o && o) continue;
                // A Unity player leaves an unassigned serialized Object reference null. Here it
                // gets a placeholder instead: an object found by the field's name or newly made.
                // The defaults below for null strings, one-dimensional arrays, lists and
                // serializable classes match what Unity's serializer gives such fields.
                if (typeof(Object).IsAssignableFrom(ft)) f.SetValue(c, Placeholder(ft, f.Name));
                else if (value != null) continue;
                else if (ft == typeof(string)) f.SetValue(c, "");
                else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft.IsClass && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
            }
    }

    static Object Placeholder(Type type, string name)
    {
        if (type == typeof(GameObject) || type == typeof(Transform))
        {
            GameObject go = GameObject.Find(name) ?? new GameObject(name);
            SetPlaceholder(go);
            return type == typeof(GameObject) ? (Object)go : go.transform;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // The scene's one object of a project type, also while it is being set up (inactive).
            Object existing = typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly != typeof(Object).Assembly
                ? Object.FindObjectsOfType<Component>(true).FirstOrDefault(type.IsInstanceOfType) : null;
            if (existing) return existing;
            GameObject go = GameObject.Find(name);
            if (go != null && go.GetComponent(type) != null) return go.GetComponent(type);
            go = new GameObject(name);
            go.SetActive(false);
            SetPlaceholder(go);
            Component c = type.IsAbstract ? go.AddComponent(ConcreteFor(type)) : go.AddComponent(type);
            FillPlaceholders(c);
            go.SetActive(true);
            return c;
        }
        if (type == typeof(Shader)) return Shader.Find(name);
        if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
        if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
        ConstructorInfo ctor = type.GetConstructor(Members, null, Type.EmptyTypes, null);
        if (ctor == null || type.IsAbstract) return null;
        var obj = (Object)ctor.Invoke(null);
        obj.name = name;
        return obj;
    }
    static Type ConcreteFor(Type type) =>
        AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).First(t => type.IsAssignableFrom(t) && !t.IsAbstract);
    static void SetPlaceholder(GameObject go) => go.placeholder = true;

    // <object>.<member>...: a scene object's name or a component type name, then fields, properties
    // or components by type name.
    static object Resolve(string path)
    {
        string[] parts = path.Split('.');
        object current = Root(parts[0]);
        foreach (string p in parts.Skip(1)) current = Member(current, p, out _);
        return current;
    }
    static object Root(string name)
    {
        GameObject go = GameObject.Find(name) ?? Object.FindObjectsOfType<GameObject>(true).FirstOrDefault(g => g.name == name);
        if (go != null) return go;
        Object c = Object.FindObjectsOfType(FindType(name)).FirstOrDefault();
        if (c == null) throw new ArgumentException("no object or component " + name);
        return c;
    }
    static MemberInfo FieldOrProperty(object target, string name) =>
        (MemberInfo)target.GetType().GetField(name, Members) ?? target.GetType().GetProperty(name, Members);
    // The target itself when it has the member, else the first of its object's components that has it.
    static object OwnerOf(object target, string name)
    {
        if (FieldOrProperty(target, name) != null) return target;
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        return go?.GetComponents<Component>().FirstOrDefault(c => FieldOrProperty(c, name) != null) ?? target;
    }
    static object Member(object target, string name, out MemberInfo member)
    {
        target = OwnerOf(target, name);
        member = FieldOrProperty(target, name);
        if (member is FieldInfo f) return f.GetValue(target);
        if (member is PropertyInfo p) return p.GetValue(target);
        if (int.TryParse(name, out int index) && target is IList list) return list[index];
        // The component of that type.
        Component c = (target as GameObject ?? (target as Component)?.gameObject)?.GetComponent(FindType(name));
        if (c != null) return c;
        throw new ArgumentException("no member " + name + " on " + target.GetType().Name);
    }

    static void Assign(string path, string text)
    {
        string[] parts = path.Split('.');
        // Walk keeping each step, so that a struct changed in place is written back up the chain.
        var chain = new List<(object owner, MemberInfo member)>();
        object current = Root(parts[0]);
        foreach (string p in parts.Skip(1).Take(parts.Length - 2))
        {
            object next = Member(current, p, out MemberInfo m);
            chain.Add((OwnerOf(current, p), m));
            current = next;
        }
        string last = parts[parts.Length - 1];
        current = OwnerOf(current, last);
        MemberInfo leaf = FieldOrProperty(current, last) ?? throw new ArgumentException("no member " + last + " on " + current.GetType().Name);
        Type type = leaf is FieldInfo lf ? lf.FieldType : ((PropertyInfo)leaf).PropertyType;
        SetMember(current, leaf, Convert(text, type));
        for (int i = chain.Count - 1; i >= 0 && current.GetType().IsValueType; i--)
        {
            if (chain[i].member != null) SetMember(chain[i].owner, chain[i].member, current);
            current = chain[i].owner;
        }
    }
    static void SetMember(object target, MemberInfo m, object value)
    {
        if (m is FieldInfo f) f.SetValue(target, value);
        else ((PropertyInfo)m).SetValue(target, value);
    }

    static void Call(string path, string argText)
    {
        int dot = path.LastIndexOf('.');
        // A static class's method (ProceduralPrimitiveFactory.CreatePrimitive): no object to call it on.
        Type statics = path.IndexOf('.') == dot ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(t => t.Name == path.Substring(0, dot) && t.IsAbstract && t.IsSealed) : null;
        object target = statics != null ? null : Resolve(path.Substring(0, dot));
        string name = path.Substring(dot + 1);
        string[] args = argText.Length == 0 ? new string[0] : argText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Func<object, MethodInfo> find = o => (o?.GetType() ?? statics).GetMethods(Members | BindingFlags.Static).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
        if (find(target) == null && target is GameObject go)
            target = go.GetComponents<Component>().FirstOrDefault(c => find(c) != null) ?? target;
        MethodInfo m = find(target)
            ?? throw new ArgumentException("no method " + name + " with " + args.Length + " arguments on " + (target?.GetType() ?? statics).Name);
        object[] values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
        object result;
        try { result = m.Invoke(target, values); }
        catch (TargetInvocationException e) { EngineLoop.LogException(e.InnerException); return; }
        if (m.ReturnType != typeof(void)) Console.WriteLine(name + " returned " + Show(result));
    }

    // A UI event: a Button's onClick, a Toggle's or Dropdown's onValueChanged.
    static void Click(object target)
    {
        if (target is GameObject go)
            target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetProperty("onClick") != null || c.GetType().GetField("onValueChanged") != null || c.GetType().GetProperty("onValueChanged") != null) ?? target;
        Type t = target.GetType();
        if (t.GetProperty("onClick") != null) { Invoke(t.GetProperty("onClick").GetValue(target)); return; }
        PropertyInfo isOn = t.GetProperty("isOn");
        if (isOn != null) { isOn.SetValue(target, !(bool)isOn.GetValue(target)); return; }
        object evt = t.GetProperty("onValueChanged")?.GetValue(target) ?? t.GetField("onValueChanged")?.GetValue(target);
        object value = t.GetProperty("value")?.GetValue(target);
        if (evt == null) throw new ArgumentException(t.Name + " has no onClick or onValueChanged");
        Invoke(evt, value);
    }
    static void Invoke(object evt, params object[] args)
    {
        MethodInfo m = evt.GetType().GetMethods().First(x => x.Name == "Invoke" && x.GetParameters().Length == args.Length);
        m.Invoke(evt, args);
    }

    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type == typeof(bool)) return bool.Parse(text);
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector3) || type == typeof(Vector2))
        {
            float[] v = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0f);
        }
        // An argument left out ("null": a reference or an optional value), an optional value, a colour r,g,b[,a].
        if (text == "null" && (!type.IsValueType || Nullable.GetUnderlyingType(type) != null)) return null;
        if (Nullable.GetUnderlyingType(type) != null) return Convert(text, Nullable.GetUnderlyingType(type));
        if (type == typeof(Color))
        {
            float[] c = text.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            return new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            object o = Root(text);
            return type.IsInstanceOfType(o) ? o : (object)(o as GameObject)?.GetComponent(type) ?? (o as Component)?.gameObject;
        }
        if (type.IsArray)
            return ToArray(text.Split(',').Select(s => Convert(s, type.GetElementType())).ToList(), type.GetElementType());
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            // Items that hold commas themselves (vectors, lists) are separated by ';' (lists of lists by '|').
            Type item = type.GetGenericArguments()[0];
            char separator = item.IsGenericType ? '|' : item == typeof(Vector3) || item == typeof(Vector2) ? ';' : ',';
            foreach (string s in text.Split(separator)) list.Add(Convert(s, item));
            return list;
        }
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }
    // OnCollisionEnter on each of the two objects, told of the other's collider, with one contact at
    // the given point or else on b's collider nearest to a.
    static void Collide(object a, object b, Vector3? at)
    {
        GameObject ga = a as GameObject ?? ((Component)a).gameObject, gb = b as GameObject ?? ((Component)b).gameObject;
        Collider ca = ga.GetComponents<Collider>().FirstOrDefault() ?? throw new ArgumentException(ga.name + " has no collider");
        Collider cb = gb.GetComponents<Collider>().FirstOrDefault() ?? throw new ArgumentException(gb.name + " has no collider");
        // Unity's physics reports contacts by itself. Here they come only from this command: one
        // contact point, either given or taken from Collider.ClosestPoint, and sent as
        // OnCollisionEnter to both objects.
        var contact = new ContactPoint { point = at ?? cb.ClosestPoint(ga.transform.position) };
        foreach (MonoBehaviour mb in ga.GetComponents<MonoBehaviour>()) EngineLoop.Send(mb, "OnCollisionEnter", new Collision(cb, contact));
        foreach (MonoBehaviour mb in gb.GetComponents<MonoBehaviour>()) EngineLoop.Send(mb, "OnCollisionEnter", new Collision(ca, contact));
    }

    static Array ToArray(List<object> items, Type element)
    {
        Array a = Array.CreateInstance(element, items.Count);
        for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
        return a;
    }

    static string Show(object value)
    {
        if (value == null || (value is Object o && !o)) return "null";
        if (value is string s) return s;
        if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
        if (value is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]";
        return value.ToString();
    }

    // The hierarchy: name, active, position, scale, components, mesh vertex and triangle counts.
    static void PrintScene(string prefix)
    {
        foreach (GameObject go in Object.FindObjectsOfType<GameObject>(true))
            if (go.transform.parent == null && go.name.StartsWith(prefix)) Print(go, 0);
    }
    static void Print(GameObject go, int depth)
    {
        var parts = new List<string> { new string(' ', depth * 2) + go.name, go.activeSelf ? "active" : "inactive",
            "pos " + Show(go.transform.position), "scale " + Show(go.transform.localScale) };
        var comps = go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
        if (comps.Count > 0) parts.Add("[" + string.Join(", ", comps) + "]");
        Mesh mesh = go.GetComponents<MeshFilter>().FirstOrDefault()?.sharedMesh; // GetComponents: a placeholder adds none
        if (mesh != null) parts.Add("mesh " + mesh.vertexCount + " vertices " + mesh.triangles.Length / 3 + " triangles");
        Console.WriteLine(string.Join("  ", parts));
        foreach (Transform child in go.transform) Print(child.gameObject, depth + 1);
    }
}
