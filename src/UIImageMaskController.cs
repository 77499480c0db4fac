/*
 * Pushes inspector-set mask parameters into the shader properties of the Image's material and
 * records clicks on the image in a public flag. ApplyParams writes the texture, centre, size,
 * pivot, signed scale, opacity, additive and a 0 or 1 flip flag. It runs from Awake only when
 * ApplyOnAwake is set, and Awake also runs in edit mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIImageMaskController : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        // Nothing in this class resets it, so whoever reads clicked must clear it to detect a
        // later click.
        clicked = true;
    }

    public bool clicked;

    public Image mask;

    [Space(5)]

    public Texture2D texture;
    public Vector2 position;
    public Vector2 size;
    public Vector2 pivot;
    public Vector2 scale;
    public float opacity;

    public float additive;
    
    public bool flipXY;
    public bool mirrorX;
    public bool mirrorY;

    [Space(5)]
    public bool ApplyOnAwake = false;

	private void Awake () {
	    if(ApplyOnAwake)
	    {
    	    ApplyParams();
	    }
	}

    public void ApplyParams()
    {
        mask.material.SetTexture( "_MaskTex",     texture);
        mask.material.SetFloat  ( "_MaskCenterX", position.x );
        mask.material.SetFloat  ( "_MaskCenterY", position.y );
        mask.material.SetFloat  ( "_MaskSizeX",   size.x     );
        mask.material.SetFloat  ( "_MaskSizeY",   size.y     );
        mask.material.SetFloat  ( "_MaskPivotX",  pivot.x    );
        mask.material.SetFloat  ( "_MaskPivotY",  pivot.y    );
        // Mirroring reaches the shader as a negated scale, e.g. scale.x 2 with mirrorX gives -2.
        mask.material.SetFloat  ( "_MaskScaleX",  mirrorX ? -scale.x : scale.x );
        mask.material.SetFloat  ( "_MaskScaleY",  mirrorY ? -scale.y : scale.y );
        mask.material.SetFloat  ( "_MaskOpacity", opacity    );
        mask.material.SetFloat  ( "_MaskAdditive", additive);
        mask.material.SetFloat  ( "_FlipXY", flipXY ? 1f : 0f);

    }
}
