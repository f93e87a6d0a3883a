/*
 * Defines tweens identified by a key, with Start, Pause, Resume and Stop controls and a per-frame
 * Update. The generic form adds the current value, the progress, and Setup, which sets the start,
 * end, duration, easing and callbacks.
 */
using System;

namespace DigitalRuby.Tween
{
    public interface ITween
    {
        object Key { get; }

        TweenState State { get; }

        Func<float> TimeFunc { get; set; }

        void Start();

        void Pause();

        void Resume();

        void Stop(TweenStopBehavior stopBehavior);

        bool Update(float elapsedTime);
    }

    public interface ITween<T> : ITween where T : struct
    {
        T CurrentValue { get; }

        float CurrentProgress { get; }

        Tween<T> Setup(T start, T end, float duration, Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion = null);
    }

    public enum TweenState
    {
        Running,
        Paused,
        Stopped
    }

    public enum TweenStopBehavior
    {
        DoNotModify,
        Complete
    }
}
