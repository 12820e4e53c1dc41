// Stands in for the Unity player loop: scenes, messages, the frame loop, coroutines, destruction and Instantiate (hooks for the host and tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<GameObject> built;
        static string pendingScene;
        static float fixedClock;
        static int fixedSteps;
        static bool inFixed;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string name) => pendingScene = name;

        public static IEnumerable<GameObject> SceneObjects
        {
            get
            {
                var r = new List<GameObject>();
                foreach (var g in all) if (!g.destroyed && !g.IsAsset) r.Add(g);
                return r;
            }
        }

        public static GameObject FindAny(string name)
        {
            GameObject any = null;
            foreach (var g in SceneObjects)
                if (g.name == name)
                {
                    if (g.activeInHierarchy) return g;
                    any ??= g;
                }
            return any;
        }

        // go and its descendants become an asset: no messages, not in the scene.
        public static GameObject MakePrefab(GameObject go)
        {
            if (go.transform.parent != null) go.transform.SetParent(null, true);
            go.prefab = true;
            RefreshTree(go);
            return go;
        }

        public static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
            all.Clear(); doomed.Clear(); routines.Clear();
            built = null; pendingScene = null; fixedClock = 0; fixedSteps = 0;
            Time.timeScale = 1; Time.time = 0; Time.frameCount = 0; Time.deltaTime = 0;
            Application.loadedLevelName = "";
            Input.Reset();
            Physics.Reset();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            // Every frame advances a fixed 1/60 s scaled by Time.timeScale, whereas Unity measures
            // real elapsed time and caps it with Time.maximumDeltaTime. Nothing caps the
            // fixed-step loop below, so a timeScale of 10 with fixedDeltaTime at 1/60 runs about
            // ten FixedUpdate passes each frame.
            float dt = 1f / 60 * Time.timeScale;
            Time.deltaTime = dt;
            Time.unscaledDeltaTime = 1f / 60;
            Time.time += dt;
            Time.frameCount++;

            foreach (var m in Behaviours(false))
                if (m.live && !m.started) { m.started = true; Send(m, "Start"); }

            fixedClock += dt;
            while (fixedClock >= Time.fixedDeltaTime - 1e-5f)
            {
                fixedClock -= Time.fixedDeltaTime;
                fixedSteps++;
                inFixed = true;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (var m in Behaviours(true)) if (m.live) Send(m, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                foreach (var co in routines.ToArray())
                    if (!co.done && co.wait is WaitForFixedUpdate && co.fixedStep < fixedSteps) Step(co);
                inFixed = false;
                Time.deltaTime = dt;
            }

            foreach (var m in Behaviours(true)) if (m.live) Send(m, "Update");

            foreach (var co in routines.ToArray())
            {
                if (co.done || co.wait is WaitForFixedUpdate) continue;
                bool ready = co.wait is Coroutine inner ? inner.done
                    : co.frame < Time.frameCount && (!(co.wait is WaitForSeconds) || Time.time >= co.until);
                if (ready) Step(co);
            }

            while (doomed.Count > 0)
            {
                var batch = doomed.ToArray();
                doomed.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            Input.EndFrame();
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                ApplyScene(s);
            }
        }

        static List<MonoBehaviour> Behaviours(bool startedOnly)
        {
            var r = new List<MonoBehaviour>();
            foreach (var g in all)
                if (!g.destroyed && !g.IsAsset)
                    foreach (var c in g.comps)
                        if (c is MonoBehaviour m && m.live && (m.started || !startedOnly)) r.Add(m);
            return r;
        }

        static void ApplyScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' is not registered"); return; }
            var old = new List<GameObject>();
            foreach (var g in SceneObjects) if (!g.transform.root.gameObject.dontDestroy) old.Add(g);
            foreach (var g in old) if (g.transform.parent is null) DestroyNow(g);
            Application.loadedLevelName = name;
            built = new List<GameObject>();
            try { build(); }
            finally
            {
                var made = built;
                built = null;
                foreach (var g in made) Refresh(g);
            }
        }

        internal static void Add(GameObject g)
        {
            all.Add(g);
            built?.Add(g);
        }

        // Brings each MonoBehaviour of g in line with whether g is live: Awake once, then OnEnable/OnDisable.
        internal static void Refresh(GameObject g)
        {
            if (built != null) return;
            foreach (var c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour m) || m.destroyed) continue;
                if (!m.awoken && Live(g)) { m.awoken = true; Send(m, "Awake"); }
                bool on = Live(g) && m.enabled && m.awoken;
                if (on && !m.live) { m.live = true; Send(m, "OnEnable"); }
                else if (!on && m.live) { m.live = false; Send(m, "OnDisable"); }
                if (!Live(g)) StopCoroutines(m);
            }
        }

        static bool Live(GameObject g) => !g.destroyed && !g.dying && g.activeInHierarchy && !g.IsAsset;

        internal static void RefreshTree(GameObject g)
        {
            if (built != null) return;
            Refresh(g);
            foreach (var t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
        }

        // Calls the most-derived method of that name and arity, public or not; exceptions are logged as Unity does.
        internal static object Send(Component c, string name, params object[] args)
        {
            var key = (c.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out var mi))
            {
                for (var t = key.Item1; t != null && mi == null; t = t.BaseType)
                    foreach (var cand in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (cand.Name == name && cand.GetParameters().Length == args.Length) { mi = cand; break; }
                methods[key] = mi;
            }
            if (mi == null) return null;
            try { return mi.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }

        internal static void Destroy(Object o)
        {
            // Destroying a Transform is silently ignored here, whereas Unity refuses it and logs
            // an error.
            if (o == null || o is Transform) return;
            if (!doomed.Contains(o)) doomed.Add(o);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                MarkDying(g);
                RefreshTree(g);
                g.transform.parent?.children.Remove(g.transform);
                Kill(g);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour m)
                {
                    StopCoroutines(m);
                    if (m.live) { m.live = false; Send(m, "OnDisable"); }
                }
                c.gameObject.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void MarkDying(GameObject g)
        {
            g.dying = true;
            foreach (var t in g.transform.children) MarkDying(t.gameObject);
        }

        static void Kill(GameObject g)
        {
            g.destroyed = true;
            all.Remove(g);
            foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour m) StopCoroutines(m); }
            foreach (var t in g.transform.children) Kill(t.gameObject);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!Live(owner.gameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = owner };
            routines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more || co.done) { co.done = true; routines.Remove(co); return; }
            co.wait = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
            co.frame = Time.frameCount;
            co.fixedStep = inFixed ? fixedSteps - 1 : fixedSteps;
            if (co.wait is WaitForSeconds w) co.until = Time.time + w.seconds;
        }

        internal static void StopCoroutines(MonoBehaviour m)
        {
            foreach (var co in routines.ToArray())
                if (ReferenceEquals(co.owner, m)) { co.done = true; routines.Remove(co); }
        }

        // Instantiate: copies the hierarchy into the scene root, remapping references to the original's own parts.
        internal static Object Clone(Object original)
        {
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null) throw new ArgumentException("Instantiate needs a GameObject or Component");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            var copies = new List<GameObject>();
            GameObject Copy(GameObject src, Transform parent)
            {
                // The copy keeps the source name exactly, whereas Unity's Instantiate appends
                // "(Clone)" to the root copy's name, so code that matches clone names sees
                // different strings here.
                var dst = new GameObject(src.name) { tag = src.tag };
                dst.activeSelf_ = src.activeSelf_;
                copies.Add(dst);
                map[src] = dst;
                map[src.transform] = dst.transform;
                var st = src.transform;
                if (parent is null) { dst.transform.localPosition = st.position; dst.transform.localRotation = st.rotation; }
                else
                {
                    dst.transform.SetParent(parent, false);
                    dst.transform.localPosition = st.localPosition;
                    dst.transform.localRotation = st.localRotation;
                }
                dst.transform.localScale = st.localScale;
                foreach (var c in src.comps)
                {
                    if (c is Transform) continue;
                    var n = (Component)Activator.CreateInstance(c.GetType(), true);
                    n.gameObject = dst;
                    dst.comps.Add(n);
                    map[c] = n;
                    pairs.Add((c, n));
                }
                foreach (var ch in st.children) Copy(ch.gameObject, dst.transform);
                return dst;
            }
            bool building = built != null;
            if (!building) built = new List<GameObject>();   // no messages while copying
            Copy(root, null);
            foreach (var (src, dst) in pairs)
                for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    CopyFields(t, src, dst, map);
            if (!building)
            {
                built = null;
                foreach (var g in copies) Refresh(g);
            }
            return (Object)map[original];
        }

        static readonly object Skip = new object();

        static void CopyFields(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // Every instance field of each type is copied here, private ones included unless
                // marked NonSerialized. Unity's Instantiate copies only the fields it serialises,
                // which are public ones or those marked SerializeField, and leaves other private
                // fields at the new component's initial values.
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                var v = CopyValue(f.GetValue(src), map);
                if (v != Skip) f.SetValue(dst, v);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate) return Skip;
            var type = v.GetType();
            if (v is Array a)
            {
                var n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Element(a.GetValue(i), map), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) n.Add(Element(e, map));
                return n;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly)
            {
                if (map.TryGetValue(v, out var done)) return done;
                var n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                map[v] = n;
                for (var t = type; t != null && t != typeof(object); t = t.BaseType) CopyFields(t, v, n, map);
                return n;
            }
            return Skip;   // not serialised: the new component keeps its own initial value
        }

        static object Element(object e, Dictionary<object, object> map)
        {
            var c = CopyValue(e, map);
            return c == Skip ? e : c;
        }
    }
}
