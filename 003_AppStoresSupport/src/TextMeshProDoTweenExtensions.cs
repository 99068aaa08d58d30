/*
 * Each tween reads the text colour when it starts and writes the new value back on every update
 * through getter and setter lambdas.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;

// Shortcuts for animating TMPro text with DoTween
public static class TextMeshProDoTweenExtensions
{
    public static Tween DOFadeTMPro(this TextMeshProUGUI tmProText, float endValue, float duration) {
        return DOTween.To(
            () => tmProText.color.a,
            (a) => {
                // Only alpha is tweened; red, green and blue are reread each step, so colour
                // changes made elsewhere during the fade are kept.
                Color tempColor = tmProText.color;
                tempColor.a = a;
                tmProText.color = tempColor;
            },
            endValue, duration
        );
    }

    public static Tween DOColorTMPro(this TextMeshProUGUI tmProText, Color endColor, float duration) {
        return DOTween.To(
            () => tmProText.color,
            color => tmProText.color = color,
            endColor, duration
        );
    }
}
