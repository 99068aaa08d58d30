// Stand-in for DOTween's Transform and Component shortcuts (DG.Tweening.ShortcutExtensions):
// DOMove/X/Y (world position), DOLocalMove/Y (local position), DOScale (vector or uniform) and
// DOScaleY (local scale), DORotate and DOLocalRotate (Fast or LocalAxisAdd), DOPunchScale and
// DOPunchRotation, DOShakePosition (local position), each with the animated object as its target;
// and DOKill, DOComplete, DORestart and DORewind, which act on every tween whose target is the
// component. Part of the DOTween stand-in (see README, "Stand-ins").
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Every tween shortcut ends in one of three builders (Vector, Rotation or Oscillation). Each
    /// builder wraps getter and setter lambdas over a Transform property in a TweenerCore with the
    /// matching ops and sets the Transform as the tween's target. The single-axis variants pass
    /// zeros for the other axes, and their setters write only their own axis back into the live
    /// value. The control shortcuts hand the component to DOTween.Kill or DOTween.ForEach.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- position ----

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.position, v => { var p = target.position; p.x = v.x; target.position = p; }, new Vector3(endValue, 0, 0), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.position, v => { var p = target.position; p.y = v.y; target.position = p; }, new Vector3(0, endValue, 0), duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vector(target, () => target.localPosition, v => { var p = target.localPosition; p.y = v.y; target.localPosition = p; }, new Vector3(0, endValue, 0), duration, snapping);

        // ---- scale ----

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration) =>
            Vector(target, () => target.localScale, v => { var s = target.localScale; s.y = v.y; target.localScale = s; }, new Vector3(0, endValue, 0), duration, false);

        // ---- rotation ----

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

        // ---- punch and shake ----

        /// <summary>Punches the local scale toward scale + punch and back; vibrato is the number of swings.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Oscillation(target, () => target.localScale, v => target.localScale = v, duration, new PunchOps(punch, vibrato, elasticity));

        /// <summary>Punches the local rotation (Euler angles) and back.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) =>
            Oscillation(target, () => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), duration, new PunchOps(punch, vibrato, elasticity));

        /// <summary>Shakes the local position in X and Y around where it is, back there at the end.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) =>
            Oscillation(target, () => target.localPosition, v => target.localPosition = v, duration,
                new ShakeOps(Tween.SafeDuration(duration), new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut));

        // ---- control by target ----

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static int DOComplete(this Component target, bool withCallbacks = false) =>
            DOTween.ForEach(target, t => t.DoComplete(withCallbacks));

        public static int DORestart(this Component target, bool includeDelay = true) =>
            DOTween.ForEach(target, t => t.DoRestart(includeDelay));

        public static int DORewind(this Component target, bool includeDelay = true) =>
            DOTween.ForEach(target, t => t.DoRewind(includeDelay, true));

        // ---- builders ----

        static TweenerCore<Vector3, Vector3, VectorOptions> Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3Ops.For(snapping));
            t.plugOptions.snapping = snapping;
            t.target = target;
            return t;
        }

        static TweenerCore<Quaternion, Vector3, QuaternionOptions> Rotation(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(getter, setter, endValue, duration, QuaternionOps.For(mode));
            t.plugOptions.rotateMode = mode;
            t.target = target;
            return t;
        }

        static Tweener Oscillation(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, TweenOps<Vector3, Vector3> ops)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, Vector3.zero, duration, ops);
            t.target = target;
            return t;
        }
    }
}
