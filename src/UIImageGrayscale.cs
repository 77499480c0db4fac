/*
 * Toggles a grayscale look on the sibling Image by assigning the shared "UIGrayscale" material, or
 * clearing the material to null when disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageGrayscale : MonoBehaviour
{
    public void EnableGrayscale( bool enable )
    {
        Image image = GetComponent<Image>();
        image.material = enable ? ResourceManager.GetResource<Material>( "UIGrayscale" ) : null;
    }
}
