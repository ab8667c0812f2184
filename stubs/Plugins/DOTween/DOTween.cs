// Stand-in for DOTween: position tweens advanced once a frame by a hidden runner object.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutQuad }

    public abstract class Tween {
        internal object id;
        internal Transform target;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal TweenCallback onComplete;
        internal float duration, elapsed;
        internal bool killed;

        // Moves on by dt; true once the end is reached.
        internal bool Step(float dt) {
            elapsed += dt;
            float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
            Apply(ease == Ease.Linear ? t : t * (2f - t));
            return t >= 1f;
        }

        internal abstract void Apply(float t);
    }

    public class Tweener : Tween {
        internal Vector3 from, to;

        internal override void Apply(float t) { target.position = Vector3.Lerp(from, to, t); }
    }

    public static class ShortcutExtensions {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) {
            Tweener tween = new Tweener { target = target, from = target.position, to = endValue, duration = duration };
            DOTween.Runner().tweens.Add(tween);
            return tween;
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        // true: moves in unscaled time, so also while timeScale is 0.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
    }

    public static class DOTween {
        static TweenRunner runner;

        // A runner destroyed with its scene (or by a host reset) is made anew, its tweens dropped.
        internal static TweenRunner Runner() {
            if(runner == null) {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            return runner;
        }

        // Kills the tweens with that id or target where they stand (every caller passes complete: false).
        public static int Kill(object targetOrId, bool complete) {
            if(runner == null) return 0;
            int count = 0;
            foreach(Tween t in runner.tweens.ToArray()) {
                if(t.killed || !(Equals(t.id, targetOrId) || ReferenceEquals(t.target, targetOrId))) continue;
                runner.Remove(t);
                count++;
            }
            return count;
        }
    }

    class TweenRunner : MonoBehaviour {
        internal readonly List<Tween> tweens = new List<Tween>();

        internal void Remove(Tween t) {
            t.killed = true;
            tweens.Remove(t);
        }

        void Update() {
            foreach(Tween t in tweens.ToArray()) {
                if(t.killed) continue;
                if(t.target == null) { Remove(t); continue; }
                if(t.Step(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime)) {
                    Remove(t);
                    if(t.onComplete != null) t.onComplete();
                }
            }
        }
    }
}
