/*
 * Colors the sprites of a note figure from its MujiType: each renderer group gets the type's main,
 * secondary or tertiary color, and the particle system gets the type's complementary colors.
 * SetMujiType must be called before InitializeMujiSprites, which reads the stored type.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MujiController : MonoBehaviour {
    /// <summary>
    /// Not serialized, so it holds only the value set at runtime; the pool also reads it to choose
    /// which list to return the object to.
    /// </summary>
    [System.NonSerialized]
    public MujiType mujiType;
    [SerializeField]
    private SpriteRenderer[] renderersForMainColor;
    [SerializeField]
    private SpriteRenderer[] renderersForSecondaryColor;
    [SerializeField]
    private SpriteRenderer[] renderersForTerciaryColor;

    public void SetMujiType(MujiType mujiType) {
        this.mujiType = mujiType;
    }

    public void InitializeMujiSprites() {
        Color mainColor = mujiType.ToMainColor();

        foreach (SpriteRenderer spriteRenderer in renderersForMainColor) {
            spriteRenderer.color = mainColor;
        }

        Color secondaryColor = mujiType.ToSecondaryColor();

        foreach (SpriteRenderer spriteRenderer in renderersForSecondaryColor) {
            spriteRenderer.color = secondaryColor;
        }

        // The tertiary group is optional; its color is derived from the main color.
        if (renderersForTerciaryColor != null && renderersForTerciaryColor.Length > 0) {
            Color terciaryColor = Color.white;
            terciaryColor = mujiType.ToTertiaryColor(mainColor);

            foreach (SpriteRenderer spriteRenderer in renderersForTerciaryColor) {
                spriteRenderer.color = terciaryColor;
            }
        }

        Color[] particleSystemColors = mujiType.ToComplementaryColors();
        mujiParticleSystem.ChangeColor(particleSystemColors);
    }

    public void PlayParticleSystem() {
        mujiParticleSystem.Play();
    }
}
