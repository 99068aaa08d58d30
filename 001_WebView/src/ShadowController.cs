/*
 * Keeps a sprite shadow under a target transform. Each LateUpdate it follows the target's x on the
 * ground line, copies its x and y rotation, scales with it and fades as it rises.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour
{
    #region Serialized Public Fields
    [SerializeField] public Transform ObjectTransform;
    [SerializeField] private SpriteRenderer shadowRenderer;
    #endregion
    
    #region Private Fields
    private float shadowBaseAlpha;
    private Vector2 shadowBaseScale;
    #endregion

    // Use this for initialization
    void Start ()
    {
        shadowBaseAlpha = shadowRenderer.color.a;
        
        Vector2 baseObject = ObjectTransform.localScale;
        Vector2 baseShadow = transform.localScale;
        
        // The shadow-to-object ratio is stored so scaling follows the object. A shadow of 2 by 0.5
        // over an object of 1 by 1 gives (2, 0.5), and an object scaled to 1.5 then gives a shadow
        // of 3 by 0.75.
        shadowBaseScale = new Vector2(baseShadow.x / baseObject.x,
                                        baseShadow.y / baseObject.y);
    }

    void LateUpdate ()
    {
        Vector2 objectPosition = ObjectTransform.localPosition;
        Vector2 objectScale = ObjectTransform.localScale;
        Quaternion objectRotation = ObjectTransform.localRotation;
        
        Color shadowColor = shadowRenderer.color;
        // Alpha drops by 0.0001 per unit of height, so a target at y 1000 lowers it by 0.1.
        shadowColor.a = shadowBaseAlpha - (objectPosition.y * 0.0001f);
        shadowRenderer.color = shadowColor;
        
        Vector2 shadowRotation = new Vector2(objectRotation.eulerAngles.x,
                                             objectRotation.eulerAngles.y);
        
        transform.localPosition = new Vector2(objectPosition.x, 0);
        transform.localRotation = Quaternion.Euler(shadowRotation.x, shadowRotation.y, 0);
        transform.localScale = Vector2.Scale(objectScale, shadowBaseScale);
    }
}
