// Stand-in for the Unity engine: behaviours, coroutines and the frame loop (the engine's part).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal int _stage; // 0: new, 1: awake, 2: started
        internal readonly List<Routine> _routines = new List<Routine>();

        /// <summary>Runs the routine to its first yield now, then once a frame after Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var started = new Routine { Steps = routine, Frame = Engine.frameCount };
            if (started.Step())
                _routines.Add(started);
        }
    }

    internal class Routine
    {
        public IEnumerator Steps;
        public int Frame;
        public float ResumeAt;

        public bool Step()
        {
            if (!Steps.MoveNext())
                return false;
            ResumeAt = Steps.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Tick()
        {
            // Here deltaTime is always timeScale / 60, whereas Unity measures the real frame time.
            deltaTime = timeScale / Engine.FramesPerSecond;
            time += deltaTime;
        }
    }

    /// <summary>
    /// The frame loop: Awake for new behaviours on active objects, Start before their first Update,
    /// then FixedUpdate, Update, coroutines, LateUpdate and the frame's Destroys.
    /// </summary>
    public static class Engine
    {
        public const int FramesPerSecond = 60;
        public static int frameCount { get; private set; }
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Object> Destroyed = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static List<MonoBehaviour> Behaviours() =>
            Objects.SelectMany(x => x._components.OfType<MonoBehaviour>()).ToList();

        private static bool Live(MonoBehaviour behaviour) =>
            behaviour != null && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        public static void Frame()
        {
            frameCount++;
            Time.Tick();
            var behaviours = Behaviours();
            // Here Awake waits for the next Frame; Unity calls it as soon as the component is
            // added to an active object.
            foreach (var behaviour in behaviours.Where(x => x._stage == 0 && x.gameObject.activeInHierarchy))
            {
                behaviour._stage = 1;
                Call(behaviour, "Awake");
            }
            foreach (var behaviour in behaviours.Where(x => x._stage == 1 && Live(x)))
            {
                behaviour._stage = 2;
                Call(behaviour, "Start");
            }
            var started = behaviours.Where(x => x._stage == 2).ToList();
            // FixedUpdate runs exactly once each frame here, unlike Unity's fixed timestep.
            Phase(started, "FixedUpdate");
            Phase(started, "Update");
            // Coroutines of a disabled or inactive behaviour pause here and resume later; Unity
            // stops them when the object is deactivated.
            foreach (var behaviour in started.Where(Live))
            foreach (var routine in behaviour._routines.ToList())
                if (routine.Frame < frameCount && Time.time >= routine.ResumeAt && !routine.Step())
                    behaviour._routines.Remove(routine);
            Phase(started, "LateUpdate");
            foreach (var obj in Destroyed.ToList())
                obj.End();
            Destroyed.Clear();
        }

        private static void Phase(List<MonoBehaviour> behaviours, string method)
        {
            foreach (var behaviour in behaviours)
                if (Live(behaviour))
                    Call(behaviour, method);
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            var key = (behaviour.GetType(), method);
            if (!Methods.TryGetValue(key, out var info))
                Methods[key] = info = key.Item1.GetMethod(method,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            info?.Invoke(behaviour, null);
        }
    }
}
