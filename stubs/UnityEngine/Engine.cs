// Stand-in for Unity's player loop (not Unity): the host (the example or a test) calls Engine.Frame()
// once a frame; messages are found by name, the most derived declaration winning, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed record Pending(MonoBehaviour target, string method, double at);

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int building;
        internal static int frame;
        const double Eps = 1e-4;

        /// <summary>Exceptions thrown by scripts; Unity logs them and goes on, and so does this loop.</summary>
        public static readonly List<Exception> errors = new List<Exception>();
        /// <summary>
        /// Each frame counts as exactly 0.02 seconds here, however much real time passes.
        /// </summary>
        internal static double Now => frame * 0.02;

        /// <summary>Builds objects as a scene does: Awake runs after the builder has set every field.</summary>
        public static void Build(Action builder)
        {
            building++;
            try { builder(); }
            finally { building--; }
            if (building == 0)
                foreach (var go in sceneObjects.Where(g => g.transform.parent == null).ToList()) AwakeTree(go);
        }

        /// <summary>Loads a scene at once (the host's first load); scripts load at the end of a frame.</summary>
        public static void LoadNow(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
            SceneManager.ApplyPendingLoad();
        }

        public static void Frame()
        {
            frame++;
            RunStarts();
            // Exactly one FixedUpdate and one physics step run per frame in this stub; Unity runs
            // as many fixed steps as the elapsed time needs, possibly none.
            ForEachBehaviour("FixedUpdate");
            Physics2D.Step();
            ForEachBehaviour("Update");
            foreach (var p in invokes.Where(p => p.at <= Now + Eps).OrderBy(p => p.at).ToList())
            {
                invokes.Remove(p);
                if (!p.target.destroyed) Call(p.target, p.method, null);
            }
            foreach (var co in coroutines.ToList())
                if (co.done || co.owner.destroyed) coroutines.Remove(co);
                else if (frame >= co.resumeFrame && Now + Eps >= co.resumeTime) Step(co);
            Input.EndFrame();
            foreach (var d in destroys.Where(d => d.at <= Now + Eps).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            SceneManager.ApplyPendingLoad();
        }

        /// <summary>The scene's root objects, for the host's screen dump.</summary>
        public static List<GameObject> Roots() => sceneObjects.Where(g => g.transform.parent == null && !g.destroyed).ToList();

        internal static List<GameObject> ActiveObjects() => sceneObjects.Where(g => !g.destroyed && g.activeInHierarchy).ToList();

        static List<MonoBehaviour> LiveBehaviours() => ActiveObjects().SelectMany(g => g.components.OfType<MonoBehaviour>())
            .Where(m => !m.destroyed && m.enabled && m.awoken).ToList();

        static void RunStarts()
        {
            for (var list = LiveBehaviours().Where(m => !m.started).ToList(); list.Count > 0; list = LiveBehaviours().Where(m => !m.started).ToList())
                foreach (var m in list)
                    if (!m.started && !m.destroyed)
                    {
                        m.started = true;
                        Call(m, "Start", null);
                    }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var m in LiveBehaviours())
                if (m.started && !m.destroyed && m.enabled && m.gameObject.activeInHierarchy) Call(m, message, null);
        }

        /// <summary>Finds a method by name, private ones too, on the runtime type first and then its bases.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argc);
            return methods[(type, name, argc)] = found;
        }

        internal static object Call(MonoBehaviour target, string name, object[] args)
        {
            var m = FindMethod(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                errors.Add(e.InnerException);
                Console.Error.WriteLine($"Exception in {target.GetType().Name}.{name}: {e.InnerException}");
                return null;
            }
        }

        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (var m in go.GetComponents<MonoBehaviour>())
                if (!go.destroyed) Call(m, message, new[] { arg });
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.awoken) return;
            c.awoken = true;
            if (c is MonoBehaviour m) Call(m, "Awake", null);
        }

        internal static void AwakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) AwakeComponent(c);
            foreach (var child in go.transform.children.ToList()) AwakeTree(child.gameObject);
        }

        /// <summary>Unity fills public array and List fields of a script with empty collections.</summary>
        internal static void FillCollections(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                if (f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
        }

        internal static void MarkPrefab(GameObject go)
        {
            go.isPrefab = true;
            sceneObjects.Remove(go);
            foreach (var child in go.transform.children) MarkPrefab(child.gameObject);
        }

        internal static T Instantiate<T>(T original) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = CloneTree(source, null, map);
                copy.name = source.name + "(Clone)";
                copy.transform.localPosition = source.transform.position;
                copy.transform.localRotation = source.transform.rotation;
                foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
                    foreach (var f in CopiedFields(c)) f.SetValue(c, Remap(f.GetValue(c), map));
            }
            finally { building--; }
            if (building == 0) AwakeTree(copy);
            return (T)(original is GameObject ? copy : map[original]);
        }

        static IEnumerable<FieldInfo> CopiedFields(Component c)
        {
            // Only public fields of a script are copied in this stub, each by reference whatever
            // its type; Unity also copies private fields marked SerializeField and skips types it
            // cannot serialize.
            if (c is MonoBehaviour) return c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
            var all = new List<FieldInfo>();
            for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                all.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            return all;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            go.SetActive(source.activeSelf);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                Component n;
                if (c is MonoBehaviour)
                {
                    n = (Component)Activator.CreateInstance(c.GetType());
                    foreach (var f in CopiedFields(c)) f.SetValue(n, f.GetValue(c));
                }
                else n = c.CloneComponent();
                n.gameObject = go;
                n.awoken = n.started = n.destroyed = false;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.transform.children.ToList()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var n) ? n : o;
                case Array a:
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default:
                    return value;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj != null) destroys.Add((obj, Now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
                // No OnDisable or OnDestroy message is sent here; Unity sends them to each script
                // being destroyed.
                foreach (var c in go.components) c.destroyed = true;
                go.destroyed = true;
                sceneObjects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                errors.Add(e);
                Console.Error.WriteLine($"Exception in coroutine of {co.owner.GetType().Name}: {e}");
                return;
            }
            co.resumeFrame = frame + 1;
            // Any other yield value, a nested routine included, waits just one frame here; Unity
            // waits for a nested routine to finish.
            co.resumeTime = co.routine.Current is WaitForSeconds w ? Now + w.seconds : 0;
        }

        internal static void UnloadScene()
        {
            foreach (var go in sceneObjects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyNow(go);
        }
    }
}
