/*
 * Holds a serialized array of RectTransform positions and has no behaviour of its own.
 */
using UnityEngine;

public class UIElementPlacement : MonoBehaviour
{
    public RectTransform[] positions;
}
