// Stand-in for the game engine's player loop and clock (Time). EngineLoop is the stand-in's own
// entry point: a host or a test runs frames with Step or Run; it calls the scripts' messages
// (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), the physics
// step, coroutines, invokes and the deferred destroys, as the engine does each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class EngineLoop
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static bool inFrame;

        /// <summary>Physics step and its messages, run after each fixed step's FixedUpdate.</summary>
        internal static event Action<float> PhysicsStep = delegate { };

        /// <summary>Per-frame work of engine components (particles), after LateUpdate.</summary>
        internal static event Action<float> ComponentUpdate = delegate { };

        /// <summary>Work left for the end of the frame (a scene load).</summary>
        internal static Action endOfFrame;

        private static readonly List<List<MonoBehaviour>> batches = new List<List<MonoBehaviour>>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<(Object target, double at)> destroys = new List<(Object, double)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static double frameTime, fixedTime, fixedAccumulator;

        /// <summary>Runs one frame of deltaTime seconds.</summary>
        public static void Step(float deltaTime)
        {
            inFrame = true;
            try
            {
                Time.frameCount++;
                Time.unscaledDeltaTime = deltaTime;
                float scaled = deltaTime * Time.timeScale;
                fixedAccumulator += scaled;
                // Fixed steps run here as many times as the frame's scaled time holds, with no
                // cap, so Step(1) with the default 0.02 s step runs 50 FixedUpdates in one frame.
                // Unity first clamps the frame's delta to Time.maximumDeltaTime, a third of a
                // second by default, so one long frame gets fewer fixed steps there.
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    fixedTime += Time.fixedDeltaTime;
                    Time.time = (float)fixedTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    RunStarts();
                    Send("FixedUpdate");
                    PhysicsStep(Time.fixedDeltaTime);
                }
                frameTime += scaled;
                Time.time = (float)frameTime;
                Time.deltaTime = scaled;
                RunStarts();
                Send("Update");
                RunInvokes();
                RunCoroutines();
                RunStarts();
                Send("LateUpdate");
                ComponentUpdate(scaled);
                RunDestroys();
            }
            finally
            {
                inFrame = false;
            }
            var pending = endOfFrame;
            endOfFrame = null;
            pending?.Invoke();
        }

        /// <summary>Runs frames of 1/60 s for that many seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames; i++) Step(1f / 60);
        }

        internal static void BeginBatch() => batches.Add(new List<MonoBehaviour>());

        /// <summary>Wakes what was added while the batch was open, in the order it was added.</summary>
        internal static void EndBatch()
        {
            var batch = batches[batches.Count - 1];
            batches.RemoveAt(batches.Count - 1);
            foreach (var mb in batch) Activate(mb);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (batches.Count > 0)
            {
                batches[batches.Count - 1].Add(mb);
                return;
            }
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled) return;
            mb.onEnableCalled = true;
            Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        /// <summary>A game object and those below it that follow its activation.</summary>
        internal static void PropagateActivation(GameObject go, bool nowActive)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (nowActive) Activate(mb);
                else
                {
                    StopCoroutines(mb, null);
                    Disable(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) PropagateActivation(child.gameObject, nowActive);
            }
        }

        private static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                Call(mb, "Start");
            }
        }

        private static void Send(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started && mb.isActiveAndEnabled) Call(mb, message);
            }
        }

        /// <summary>Calls a message on a script if it has one, public or not, as the engine finds them.</summary>
        internal static void Call(MonoBehaviour mb, string message, params object[] args)
        {
            var method = FindMethod(mb.GetType(), message, args.Length);
            if (method == null) return;
            try
            {
                var result = method.Invoke(mb, args.Length == 0 ? null : args);
                if (result is IEnumerator routine) StartCoroutine(mb, routine, message);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException, mb);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            return methods[key] = found;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private static void Advance(Coroutine c)
        {
            c.lastFrame = Time.frameCount;
            c.waitingFor = null;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, c.owner);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            switch (c.routine.Current)
            {
                case WaitForSeconds wait:
                    c.resumeAt = frameTime + wait.seconds;
                    break;
                case Coroutine nested:
                    c.waitingFor = nested;
                    break;
                default:
                    c.resumeAt = 0;
                    break;
            }
        }

        private static void RunCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed) continue;
                if (c.lastFrame == Time.frameCount || frameTime < c.resumeAt - 1e-6) continue;
                if (c.waitingFor != null && !c.waitingFor.done) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (var c in coroutines)
            {
                if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) c.done = true;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add((owner, method, frameTime + time));

        internal static void CancelInvokes(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        private static void RunInvokes()
        {
            foreach (var invoke in invokes.ToArray())
            {
                if (frameTime < invoke.at - 1e-6 || !invokes.Remove(invoke)) continue;
                if (!invoke.owner.destroyed) Call(invoke.owner, invoke.method);
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            if (!inFrame && delay <= 0)
            {
                destroys.Add((target, double.MinValue));
                return;
            }
            destroys.Add((target, frameTime + delay));
        }

        private static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (frameTime < d.at - 1e-6) continue;
                destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParent(null, false);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (target is Component c)
            {
                if (c is Transform) DestroyNow(c.gameObject);
                else
                {
                    DestroyComponent(c);
                    c.gameObject.components.Remove(c);
                }
            }
            else target.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, null);
                CancelInvokes(mb, null);
                behaviours.Remove(mb);
            }
            c.OnRemoved();
            c.destroyed = true;
        }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad (a scene unload).</summary>
        internal static void DestroySceneObjects()
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            }
            destroys.RemoveAll(d => d.target.destroyed);
        }
    }
}
