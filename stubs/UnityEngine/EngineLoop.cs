// Stand-in for the Unity engine: the player loop. It calls the MonoBehaviour messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), steps coroutines and
// invokes, and destroys objects at the end of the frame. The player (stubs/Player) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal bool finished;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Holds(IEnumerator routine) => stack.Contains(routine);
    }

    public static class EngineLoop
    {
        public const float FrameTime = 1f / 60f;
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        class Invocation { public MonoBehaviour owner; public string method; public float at; public float repeat; }

        // What the player prints for Debug.Log and for exceptions the engine catches.
        public static Action<string> Output = Console.WriteLine;

        public static void LogException(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Output(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
        }

        // Looked up once per type and message: the loop asks for them every frame.
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return messages[(type, name)] = found;
        }
        // Calls a message; an IEnumerator Start runs as a coroutine, as the engine does.
        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null && arg != null)
                m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message that returns an IEnumerator is started as a coroutine here, Update
                // and LateUpdate included, where Unity refuses those as coroutines and logs an
                // error.
                if (r is IEnumerator routine && Object.Alive(mb)) mb.StartCoroutine(routine);
            }
            catch (Exception e) { LogException(e); }
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
            if (mb.enabled && Object.Alive(mb)) Send(mb, "OnEnable");
        }
        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.awoken) { Awaken(mb); return; }
            Send(mb, enabled ? "OnEnable" : "OnDisable");
        }
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour mb in Behaviours(go))
            {
                if (active) { if (!mb.awoken) Awaken(mb); else if (mb.enabled) Send(mb, "OnEnable"); }
                else
                {
                    foreach (Coroutine co in mb.coroutines) co.finished = true;
                    if (mb.awoken && mb.enabled) Send(mb, "OnDisable");
                }
            }
        }
        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && Object.Alive(mb)) yield return mb;
            foreach (Transform t in go.transform.children.ToArray())
                if (t.gameObject.activeSelf) foreach (MonoBehaviour mb in Behaviours(t.gameObject)) yield return mb;
        }
        internal static void Destroyed(Component c)
        {
            if (c is MonoBehaviour mb && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
            }
            invokes.RemoveAll(i => i.owner == c);
        }
        internal static void QueueDestroy(Object obj, float at) => destroyQueue.Add((obj, at));

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) =>
            invokes.Add(new Invocation { owner = mb, method = method, at = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) =>
            invokes.RemoveAll(i => i.owner == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.owner == mb && i.method == method);

        static IEnumerable<MonoBehaviour> Live() =>
            GameObject.All.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>()
                .Where(mb => Object.Alive(mb) && mb.enabled && mb.awoken).ToArray();

        // Start runs once, before a behaviour's first Update.
        public static void RunStarts()
        {
            foreach (MonoBehaviour mb in Live()) if (!mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
        }

        // One frame of the engine.
        public static void Frame()
        {
            // Frames run as fast as they can, but while a web request is on the network a frame
            // takes its real time, so that waits and time-outs measured in game time hold.
            if (UnityEngine.Networking.UnityWebRequest.inFlight > 0) System.Threading.Thread.Sleep((int)(FrameTime * 1000));
            // Game time always advances by exactly FrameTime a frame, however long the frame takes
            // in real time, where Unity measures each frame's deltaTime.
            Time.BeginFrame(FrameTime);
            RunStarts();
            // FixedUpdate runs exactly once each frame here, on the same step as Update; Unity
            // runs it zero or more times a frame on its own fixed time step.
            foreach (MonoBehaviour mb in Live()) if (mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
            MouseDown();
            foreach (MonoBehaviour mb in Live()) if (mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (Object.Alive(i.owner) && i.owner.isActiveAndEnabled) Send(i.owner, i.method);
            }
            StepCoroutines(false);
            foreach (MonoBehaviour mb in Live()) if (mb.started && Object.Alive(mb) && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            // Nothing is rendered, so coroutines waiting on WaitForEndOfFrame resume right after
            // LateUpdate; Unity resumes them after the frame's rendering.
            StepCoroutines(true);
            foreach (var d in destroyQueue.ToArray())
            {
                if (d.at > Time.time) continue;
                destroyQueue.Remove(d);
                d.obj.DestroyNow();
            }
            Input.EndFrame();
        }

        // The left button pressed over a collider (a ray from the main camera): OnMouseDown on its
        // object's behaviours, as the engine sends it before Update.
        static void MouseDown()
        {
            Camera cam = Camera.main;
            if (!Input.GetMouseButtonDown(0) || cam == null || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit)) return;
            foreach (MonoBehaviour mb in hit.collider.gameObject.GetComponents<MonoBehaviour>())
                if (Object.Alive(mb) && mb.isActiveAndEnabled) Send(mb, "OnMouseDown");
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (GameObject go in GameObject.All.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.coroutines.RemoveAll(co => co.finished);
                        foreach (Coroutine co in mb.coroutines.ToArray())
                            if (!co.finished && (co.waitingOn is WaitForEndOfFrame) == endOfFrame && Ready(co)) Step(co);
                    }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingOn)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= w.until;
                case WaitForSecondsRealtime w: return Time.realtimeSinceStartup >= w.until;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine inner: return inner.finished;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // Runs a coroutine up to its next yield.
        internal static void Step(Coroutine co)
        {
            co.waitingOn = null;
            while (!co.finished && co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.finished = true; return; }
                if (!Object.Alive(co.owner)) { co.finished = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                if (y is WaitForSecondsRealtime r) r.until = Time.realtimeSinceStartup + r.seconds;
                co.waitingOn = y;
                if (y is CustomYieldInstruction c && !c.keepWaiting) continue;
                return;
            }
            co.finished = true;
        }

        // What SceneManager.LoadScene does: every object not kept by DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (GameObject go in GameObject.All.ToArray())
                if (Object.Alive(go) && go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
        }
    }
}
