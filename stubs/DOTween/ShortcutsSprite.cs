// Stand-in for DOTween's SpriteRenderer shortcuts (DG.Tweening.ShortcutExtensions43): DOFade
// (alpha only) and DOColor through SpriteRenderer.color, with the renderer as the target. Part of
// the DOTween stand-in (see README, "Stand-ins").
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions43
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);
    }
}
