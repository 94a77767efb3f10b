// Stand-in for DOTween (DG.Tweening): the shortcut extensions (DOMove, DOScale, DOFade...) the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }
        static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }
        static float Snap(float v, bool snap) { return snap ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snap) { return new Vector3(Snap(v.x, snap), Snap(v.y, snap), Snap(v.z, snap)); }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.position, t => target.position = Snap(Lerp(from, endValue, t), snapping));
        }

        // Moves one axis (x or y) of the position (or the local position), leaving the others as they are.
        static Tweener MoveAxis(Transform target, float endValue, float duration, bool snapping, bool local, bool y)
        {
            float from = 0f;
            return new Tweener(target, duration, () =>
            {
                Vector3 p = local ? target.localPosition : target.position;
                from = y ? p.y : p.x;
            }, t =>
            {
                Vector3 p = local ? target.localPosition : target.position;
                float v = Snap(Lerp(from, endValue, t), snapping);
                if (y) p.y = v; else p.x = v;
                if (local) target.localPosition = p; else target.position = p;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, endValue, duration, snapping, false, true);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.localPosition, t => target.localPosition = Snap(Lerp(from, endValue, t), snapping));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, endValue, duration, snapping, true, false);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MoveAxis(target, endValue, duration, snapping, true, true);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.localScale, t => target.localScale = Lerp(from, endValue, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Goes to the given angles as they are (FastBeyond360, the one mode the game uses).
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.eulerAngles, t => target.eulerAngles = Lerp(from, endValue, t));
        }

        // Shakes the scale by punch, vibrato times, fading out to the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = default(Vector3);
            return new Tweener(target, duration, () => from = target.localScale, t =>
            {
                float k = (float)Math.Sin(t * Math.PI * Math.Max(1, vibrato)) * (1f - t);
                target.localScale = new Vector3(from.x + punch.x * k, from.y + punch.y * k, from.z + punch.z * k);
            });
        }

        // Tweens a colour read by get and written by set; a fade changes only its alpha, keeping the colour it has then.
        static Tweener ColorTo(object target, Func<Color> get, Action<Color> set, Color endValue, bool fade, float duration)
        {
            Color from = default(Color);
            return new Tweener(target, duration, () => from = get(), t =>
            {
                Color c = Lerp(from, endValue, t);
                if (fade) { Color now = get(); now.a = c.a; c = now; }
                set(c);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ColorTo(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), true, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ColorTo(target, () => target.color, c => target.color = c, endValue, false, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ColorTo(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), true, duration);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return ColorTo(target, () => target.color, c => target.color = c, endValue, false, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.GetFloat(property), t => target.SetFloat(property, Lerp(from, endValue, t)));
        }
    }
}
