// Stand-in for DOTween (namespace DG.Tweening): the tweens the game makes through the shortcut
// extensions, with their settings (SetEase, SetRelative, SetLoops, OnComplete), DOKill and
// DOTween.Kill/KillAll. Tweens really advance with game time: one ticker in Engine.s_Tickers moves
// them each frame (scaled delta time). As in DOTween, a tween takes its start value from its target
// at its first update, eases with DOTween's formulas (default OutQuad), restarts each loop, then
// calls OnComplete; a tween whose target object was destroyed is dropped (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the game names (DOTween's default is OutQuad).</summary>
    public enum Ease { Unset, Linear, OutQuad, InExpo, OutExpo, OutBack }

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration;
        internal Ease m_Ease = Ease.OutQuad;
        internal AnimationCurve m_Curve;
        internal bool m_Relative;
        internal int m_Loops = 1;
        internal TweenCallback m_OnComplete;
        internal float m_Elapsed;
        internal bool m_Started;
        internal bool m_Killed;

        /// <summary>Reads the start value from the target (once, at the first update).</summary>
        internal abstract void startup();
        /// <summary>Sets the target to start + (end - start) * factor.</summary>
        internal abstract void apply(float factor);

        internal float ease(float t)
        {
            if (m_Curve != null)
            {
                Keyframe[] keys = m_Curve.keys;
                float len = keys != null && keys.Length > 0 ? keys[keys.Length - 1].time : 1f;
                return m_Curve.Evaluate(t * len);
            }
            return EaseFormulas.evaluate(m_Ease, t);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A tween of one value through a getter and a setter.</summary>
    sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> m_Getter;
        readonly Action<T> m_Setter;
        readonly Func<T, T, float, T> m_Lerp;
        readonly Func<T, T, T> m_Add;
        readonly T m_EndValue;
        T m_Start, m_End;

        public TweenerCore(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            m_Target = target; m_Getter = getter; m_Setter = setter; m_EndValue = endValue;
            m_Duration = duration; m_Lerp = lerp; m_Add = add;
        }

        internal override void startup()
        {
            m_Start = m_Getter();
            m_End = m_Relative ? m_Add(m_Start, m_EndValue) : m_EndValue;
        }

        internal override void apply(float factor) { m_Setter(m_Lerp(m_Start, m_End, factor)); }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static readonly Action<float> s_Tick = tick;

        internal static T add<T>(T t) where T : Tween
        {
            if (!Engine.s_Tickers.Contains(s_Tick)) Engine.s_Tickers.Add(s_Tick);
            s_Tweens.Add(t);
            return t;
        }

        /// <summary>Kills every tween (completing them first when asked); returns how many.</summary>
        public static int KillAll(bool complete = false)
        {
            Tween[] all = s_Tweens.ToArray();
            s_Tweens.Clear();
            int n = 0;
            foreach (Tween t in all)
            {
                if (t.m_Killed) continue;
                t.m_Killed = true;
                n++;
                if (complete) completeNow(t);
            }
            return n;
        }

        /// <summary>Kills the target's tweens (completing them first when asked); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Killed || !sameTarget(t.m_Target, targetOrId)) continue;
                kill(t);
                n++;
                if (complete) completeNow(t);
            }
            return n;
        }

        /// <summary>The same object (a destroyed Unity object is not "equal" to another one here).</summary>
        static bool sameTarget(object target, object targetOrId)
        {
            if (ReferenceEquals(target, targetOrId)) return true;
            return targetOrId != null && !(targetOrId is UnityEngine.Object) && targetOrId.Equals(target);
        }

        static bool targetGone(Tween t) { return t.m_Target is UnityEngine.Object o && o == null; }

        /// <summary>To the end value and OnComplete; a tween that loops for ever has no end.</summary>
        static void completeNow(Tween t)
        {
            if (t.m_Loops < 0 || targetGone(t)) return;
            try
            {
                if (!t.m_Started) { t.m_Started = true; t.startup(); }
                t.apply(t.ease(1f));
            }
            catch (Exception e) { Engine.logException(e); return; }
            callComplete(t);
        }

        static void callComplete(Tween t)
        {
            if (t.m_OnComplete == null) return;
            try { t.m_OnComplete(); }
            catch (Exception e) { Engine.logException(e); }
        }

        static void tick(float dt)
        {
            foreach (Tween t in s_Tweens.ToArray())
            {
                if (t.m_Killed) continue;
                if (targetGone(t)) { kill(t); continue; }
                bool done;
                try
                {
                    if (!t.m_Started) { t.m_Started = true; t.startup(); }
                    t.m_Elapsed += dt;
                    done = advance(t);
                }
                catch (Exception e) { Engine.logException(e); kill(t); continue; }
                if (done)
                {
                    kill(t);
                    callComplete(t);
                }
            }
        }

        /// <summary>Applies the eased value at the elapsed time; true when the last loop ended.</summary>
        static bool advance(Tween t)
        {
            float d = t.m_Duration;
            if (d <= 0f || (t.m_Loops > 0 && t.m_Elapsed >= d * t.m_Loops - 1e-4f))
            {
                t.apply(t.ease(1f));
                return t.m_Loops > 0 || d <= 0f;
            }
            float inLoop = t.m_Elapsed - (float)Math.Floor(t.m_Elapsed / d) * d;
            t.apply(t.ease(inLoop / d));
            return false;
        }

        static void kill(Tween t)
        {
            t.m_Killed = true;
            s_Tweens.Remove(t);
        }
    }

    /// <summary>Chainable settings (DOTween's TweenSettingsExtensions); set before the first update.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null) return t;
            t.m_Ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            t.m_Curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null) return t;
            t.m_Curve = animCurve;
            return t;
        }

        /// <summary>The end value is added to the start value (only before the tween starts).</summary>
        public static T SetRelative<T>(this T t) where T : Tween { return t.SetRelative(true); }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t == null || t.m_Started) return t;
            t.m_Relative = isRelative;
            return t;
        }

        /// <summary>-1 loops for ever; 0 counts as 1 (as in DOTween). Each loop restarts.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || t.m_Started) return t;
            t.m_Loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null) return t;
            t.m_OnComplete = action;
            return t;
        }
    }

    /// <summary>DOTween's Transform and Component shortcuts.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        /// <summary>The world position's y only; x and z are read again at each update.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.add(new TweenerCore<float>(target, () => target.position.y,
                y =>
                {
                    Vector3 p = target.position;
                    target.position = new Vector3(p.x, snapping ? (float)Math.Round(y) : y, p.z);
                },
                endValue, duration, lerpFloat, addFloat));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.add(new TweenerCore<Vector3>(target, () => target.localScale, v => target.localScale = v,
                endValue, duration, lerpVector3, (a, b) => a + b));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        internal static float lerpFloat(float a, float b, float f) { return a + (b - a) * f; }
        internal static float addFloat(float a, float b) { return a + b; }
        internal static Vector3 lerpVector3(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
        internal static Vector2 lerpVector2(Vector2 a, Vector2 b, float f) { return a + (b - a) * f; }
    }

    /// <summary>DOTween's UI module shortcuts (CanvasGroup, Text, RectTransform).</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.add(new TweenerCore<float>(target, () => target.alpha, a => target.alpha = a,
                endValue, duration, ShortcutExtensions.lerpFloat, ShortcutExtensions.addFloat));
        }

        /// <summary>The text colour's alpha; its r, g and b are read again at each update.</summary>
        public static Tweener DOFade(this UnityEngine.UI.Text target, float endValue, float duration)
        {
            return DOTween.add(new TweenerCore<float>(target, () => target.color.a,
                a => { Color c = target.color; target.color = new Color(c.r, c.g, c.b, a); },
                endValue, duration, ShortcutExtensions.lerpFloat, ShortcutExtensions.addFloat));
        }

        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.add(new TweenerCore<Vector2>(target, () => target.anchorMin, v => target.anchorMin = snap(v, snapping),
                endValue, duration, ShortcutExtensions.lerpVector2, (a, b) => a + b));
        }

        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.add(new TweenerCore<Vector2>(target, () => target.anchorMax, v => target.anchorMax = snap(v, snapping),
                endValue, duration, ShortcutExtensions.lerpVector2, (a, b) => a + b));
        }

        static Vector2 snap(Vector2 v, bool snapping)
        {
            return snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
        }
    }

    /// <summary>DOTween's ease equations on normalized time (overshoot 1.70158).</summary>
    static class EaseFormulas
    {
        internal static float evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InExpo: return t == 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t == 1 ? 1 : (float)(-Math.Pow(2, -10 * t) + 1);
                case Ease.OutBack: { float u = t - 1; return u * u * (2.70158f * u + 1.70158f) + 1; }
                default: return -t * (t - 2);
            }
        }
    }
}
