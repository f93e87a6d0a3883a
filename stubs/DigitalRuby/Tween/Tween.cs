// A small replacement for the DigitalRuby Tween library, which is not served: written from this game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public class Tween<T> : ITween<T> where T : struct
    {
        private readonly Func<T, T, float, T> lerp;
        private T start;
        private T end;
        private float duration;
        private float currentTime;
        private Func<float, float> scaleFunc;
        private Action<ITween<T>> progress;
        private Action<ITween<T>> completion;

        public Tween(Func<T, T, float, T> lerp) => this.lerp = lerp;

        public object Key { get; set; }
        public TweenState State { get; private set; } = TweenState.Stopped;
        public Func<float> TimeFunc { get; set; } = () => Time.deltaTime;
        public T CurrentValue { get; private set; }
        public float CurrentProgress { get; private set; }

        public Tween<T> Setup(T start, T end, float duration, Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion = null)
        {
            this.start = start;
            this.end = end;
            this.duration = duration;
            this.scaleFunc = scaleFunc;
            this.progress = progress;
            this.completion = completion;
            Start();
            return this;
        }

        public void Start()
        {
            currentTime = 0;
            State = TweenState.Running;
        }

        public void Pause()
        {
            if (State == TweenState.Running)
                State = TweenState.Paused;
        }

        public void Resume()
        {
            if (State == TweenState.Paused)
                State = TweenState.Running;
        }

        public void Stop(TweenStopBehavior stopBehavior)
        {
            if (State == TweenState.Stopped)
                return;
            State = TweenState.Stopped;
            if (stopBehavior == TweenStopBehavior.Complete)
            {
                currentTime = duration;
                Apply();
                completion?.Invoke(this);
            }
        }

        public bool Update(float elapsedTime)
        {
            if (State == TweenState.Running)
            {
                currentTime = Math.Min(currentTime + elapsedTime, duration);
                if (currentTime < duration)
                    Apply();
                else
                    Stop(TweenStopBehavior.Complete);
            }
            return State != TweenState.Stopped;
        }

        private void Apply()
        {
            CurrentProgress = duration > 0 ? currentTime / duration : 1;
            CurrentValue = lerp(start, end, scaleFunc(CurrentProgress));
            progress?.Invoke(this);
        }
    }

    public static class TweenScaleFunctions
    {
        public static float QuarticEaseIn(float progress) => progress * progress * progress * progress;

        public static float CubicEaseOut(float progress) => 1 - (1 - progress) * (1 - progress) * (1 - progress);
    }

    /// <summary>Runs every tween from one updater object; a new tween replaces a running one under the same key.</summary>
    public static class TweenFactory
    {
        private static readonly List<ITween> tweens = new List<ITween>();
        private static TweenUpdater updater;

        /// <summary>
        /// Only a Vector3 overload exists here; the library also has overloads for other value
        /// types, such as float and Color.
        /// </summary>
        public static Tween<Vector3> Tween(this GameObject obj, object key, Vector3 start, Vector3 end, float duration,
            Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            if (updater == null)
            {
                tweens.Clear();
                updater = new GameObject("TweenFactory").AddComponent<TweenUpdater>();
            }
            foreach (var running in tweens.FindAll(t => Equals(t.Key, key)))
            {
                running.Stop(TweenStopBehavior.DoNotModify);
                tweens.Remove(running);
            }
            var tween = new Tween<Vector3>((from, to, progress) => from + (to - from) * progress) { Key = key };
            tweens.Add(tween);
            return tween.Setup(start, end, duration, scaleFunc, progress, completion);
        }

        private class TweenUpdater : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in tweens.ToArray())
                    if (!tween.Update(tween.TimeFunc()))
                        tweens.Remove(tween);
            }
        }
    }
}
