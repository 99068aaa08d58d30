// Stand-in for DOTween's UI shortcuts (DG.Tweening.ShortcutExtensions46): DOFade and DOColor on a
// Graphic (Image, Text, and TextMesh Pro's texts, which are Graphics) through Graphic.color, and
// DOFade on a CanvasGroup through its alpha; each tween's target is the component, so DOKill on it
// stops them. Part of the DOTween stand-in (see README, "Stand-ins").
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        /// <summary>Tweens only the alpha of the colour; the RGB is read live.</summary>
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) =>
            DOTween.To(() => target.color, c => target.color = c, endValue, duration).SetTarget(target);

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);
    }
}
