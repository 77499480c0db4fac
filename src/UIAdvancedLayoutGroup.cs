/*
 * Forces a layout refresh by deactivating and immediately reactivating its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAdvancedLayoutGroup : MonoBehaviour
{
    public void RebuildLayout()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
