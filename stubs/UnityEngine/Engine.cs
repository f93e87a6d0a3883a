// A stand-in for Unity, not Unity: the frame loop, the messages, coroutines and deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own frame loop, which Unity keeps to itself: a frame runs the Starts that are due,
    /// FixedUpdate and a physics step, Update, the coroutines, then the deferred destroys.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly HashSet<Component> awoken = new HashSet<Component>();
        private static readonly HashSet<Component> started = new HashSet<Component>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool loading;
        private static int frameCount;
        private static double time;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
            public int Frame;
            public double ResumeAt;
        }

        public static List<GameObject> Roots => objects.Where(g => g.transform.parent is null).ToList();

        /// <summary>Replaces the scene with the one that build makes; Awake runs once it is all built.</summary>
        public static void Load(Action build)
        {
            foreach (var gameObject in objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear();
            pendingDestroys.Clear();
            routines.Clear();
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (var root in Roots)
                AwakeAll(root);
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / FrameTime); i++)
                Frame();
        }

        public static void Frame()
        {
            frameCount++;
            // Time moves a fixed 0.02 s per frame, where Unity measures real time.
            time += FrameTime;
            foreach (var behaviour in Live<MonoBehaviour>())
                if (behaviour.enabled && started.Add(behaviour))
                    Send(behaviour, "Start");
            // Unity runs FixedUpdate at a fixed step, zero or several times in a frame. Here it
            // runs once in every frame, just before the physics step.
            foreach (var behaviour in Live<MonoBehaviour>().Where(Ready))
                Send(behaviour, "FixedUpdate");
            foreach (var body in Live<Rigidbody>())
                body.Step(FrameTime);
            foreach (var behaviour in Live<MonoBehaviour>().Where(Ready))
                Send(behaviour, "Update");
            foreach (var routine in routines.Where(r => r.Frame <= frameCount && time >= r.ResumeAt - 1e-6).ToList())
                Advance(routine);
            FlushDestroys();
        }

        internal static List<T> Live<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToList();

        private static bool Ready(MonoBehaviour behaviour) =>
            behaviour.enabled && started.Contains(behaviour) && behaviour.gameObject.activeInHierarchy;

        /// <summary>Awake, once, for the components of a tree that is active in the hierarchy.</summary>
        internal static void AwakeAll(GameObject root)
        {
            // Nothing awakens while a scene builds, unlike Unity, whose AddComponent calls Awake
            // at once on an active object.
            if (loading)
                return;
            foreach (var gameObject in root.Tree(false).ToList())
                foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (awoken.Add(behaviour))
                        Send(behaviour, "Awake");
        }

        /// <summary>Calls a message method if the script has one; an exception is logged, as Unity does.</summary>
        private static void Send(MonoBehaviour behaviour, string message)
        {
            if (!messages.TryGetValue((behaviour.GetType(), message), out var method))
            {
                for (var type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                messages[(behaviour.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body) => Advance(new Routine { Owner = owner, Body = body });

        /// <summary>Runs a coroutine to its next yield; it ends with its object destroyed or deactivated.</summary>
        private static void Advance(Routine routine)
        {
            routines.Remove(routine);
            if (routine.Owner == null || !routine.Owner.gameObject.activeInHierarchy)
                return;
            try
            {
                if (!routine.Body.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }
            routine.Frame = frameCount + 1;
            routine.ResumeAt = routine.Body.Current is WaitForSeconds wait ? time + wait.seconds : 0;
            routines.Add(routine);
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null && !pendingDestroys.Contains(obj))
                pendingDestroys.Add(obj);
        }

        private static void FlushDestroys()
        {
            foreach (var obj in pendingDestroys.ToList())
            {
                if (obj is GameObject gameObject)
                {
                    foreach (var destroyed in gameObject.Tree(true).ToList())
                    {
                        destroyed.destroyed = true;
                        destroyed.components.ForEach(c => c.destroyed = true);
                        objects.Remove(destroyed);
                    }
                    gameObject.transform.SetParent(null, false);
                }
                else if (obj is Component component)
                {
                    component.destroyed = true;
                    component.gameObject.components.Remove(component);
                }
            }
            pendingDestroys.Clear();
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
}
