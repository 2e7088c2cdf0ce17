// Stand-in for DOTween (DG.Tweening): linear tweens and sequences advanced by EngineHost.Ticked.
using System;
using System.Collections.Generic;
using UnityEngine;
namespace DG.Tweening
{
    public static class DOTween
    {
        static List<Tween> _active = new();
        static DOTween() => EngineHost.Resetting += () => _active.Clear();
        public static Sequence Sequence() => Run(new Sequence());

        internal static T Run<T>(T t) where T : Tween
        {
            EngineHost.Ticked -= Tick;
            EngineHost.Ticked += Tick;
            _active.Add(t);
            return t;
        }
        internal static void Stop(Tween t) => _active.Remove(t);

        static void Tick()
        {
            // The host's Ticked event advances every tween here, instead of DOTween's own update
            // component.
            foreach (var t in _active.ToArray())
            {
                if (!_active.Contains(t)) continue;
                try { t.Goto(t.Elapsed + (t.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime)); }
                catch (Exception e) { Debug.LogException(e); }
                if (t.Done) _active.Remove(t);
            }
        }
    }

    public abstract class Tween
    {
        internal float Elapsed; internal bool Unscaled, Done, Started; internal Action Completed;
        internal abstract float Duration { get; }

        internal void Goto(float time)
        {
            if (Done) return;
            Elapsed = time;
            Advance(Math.Min(time, Duration));
            if (!Done && time >= Duration) { Done = true; Completed?.Invoke(); }
        }
        protected abstract void Advance(float time);

        public void Kill(bool complete = false)
        {
            if (Done) return;
            if (complete) Goto(Duration);
            Done = true;
            DOTween.Stop(this);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<float> _get; readonly Action<float> _set; readonly float _to, _duration; float _from;
        internal Tweener(Func<float> get, Action<float> set, float to, float duration) { _get = get; _set = set; _to = to; _duration = duration; }
        internal override float Duration => _duration;
        protected override void Advance(float time)
        {
            if (!Started) { Started = true; _from = _get(); }
            // Interpolates linearly, whereas DOTween's default ease is OutQuad, so values between
            // the start and the end differ from the library's.
            _set(_duration <= 0 ? _to : _from + (_to - _from) * time / _duration);
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, Action call)> _items = new();
        float _end;
        internal override float Duration => _end;

        public Sequence Append(Tween t) { DOTween.Stop(t); _items.Add((_end, t, null)); _end += t.Duration; return this; }
        public Sequence AppendCallback(Action callback) { _items.Add((_end, null, callback)); return this; }
        public Sequence AppendInterval(float interval) { _end += interval; return this; }

        protected override void Advance(float time)
        {
            for (int i = 0; i < _items.Count && !Done; i++)
            {
                var (at, tween, call) = _items[i];
                if (time < at) return;
                if (tween != null) tween.Goto(time - at);
                else if (call != null) { _items[i] = (at, null, null); call(); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.Unscaled = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.Completed = action; return t; }
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.Run(new Tweener(() => target.alpha, a => target.alpha = a, endValue, duration));
    }
}
