/*
 * Shows one wardrobe progress marker in one of three layouts, each a separate child object. Text
 * and the passed color are written to every Image or TMP_Text under all three objects, inactive
 * ones included. The content therefore matches whichever layout SetElementType activates later.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWardrobeProgressElement : MonoBehaviour
{
    public enum PrElementType
    {
        Bottom,
        Top,
        Center
    }

    public GameObject BottomElement;
    public GameObject TopElement;
    public GameObject CenterElement;
    
    public void SetColor()
    {
        // A fixed Color32 with alpha 150 of 255. Nothing in this class restores the previous
        // colors, so the passed look is one-way here.
        Color colorPassed = new Color32(90, 253, 84, 150);
        
        // includeInactive true reaches the children of the two hidden layouts as well.
        Image [] imgComponentsB = BottomElement.GetComponentsInChildren<Image>(true);
        if (imgComponentsB.Length > 0)
        {
            for (int i = 0; i < imgComponentsB.Length; i++)
            {
                imgComponentsB[i].color = colorPassed;
            }
        }
        
        Image [] imgComponentsT = TopElement.GetComponentsInChildren<Image>(true);
        if (imgComponentsT.Length > 0)
        {
            for (int i = 0; i < imgComponentsT.Length; i++)
            {
                imgComponentsT[i].color = colorPassed;
            }
        }
        
        Image [] imgComponentsC = CenterElement.GetComponentsInChildren<Image>(true);
        if (imgComponentsC.Length > 0)
        {
            for (int i = 0; i < imgComponentsC.Length; i++)
            {
                imgComponentsC[i].color = colorPassed;
            }
        }
    }

    public void SetTextValue(string text)
    {
        // Same pattern as SetColor: the text goes to every TMP_Text under all three layouts,
        // active or not.
        TMPro.TMP_Text [] textComponentsB = BottomElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
        if (textComponentsB.Length > 0)
        {
            for (int i = 0; i < textComponentsB.Length; i++)
            {
                textComponentsB[i].text = text;
            }
        }
        
        TMPro.TMP_Text [] textComponentsT = TopElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
        if (textComponentsT.Length > 0)
        {
            for (int i = 0; i < textComponentsT.Length; i++)
            {
                textComponentsT[i].text = text;
            }
        }
        
        TMPro.TMP_Text [] textComponentsC = CenterElement.GetComponentsInChildren<TMPro.TMP_Text>(true);
        if (textComponentsC.Length > 0)
        {
            for (int i = 0; i < textComponentsC.Length; i++)
            {
                textComponentsC[i].text = text;
            }
        }
    }

    public void SetElementType(PrElementType type)
    {
        // Deactivates all three first, so exactly one layout shows afterwards for the three listed
        // values; any other cast enum value leaves all hidden.
        DisableElements();
        switch (type)
        {
            case PrElementType.Bottom:
                BottomElement.SetActive(true);
                break;
            case PrElementType.Center:
                CenterElement.SetActive(true);
                break;
            case PrElementType.Top:
                TopElement.SetActive(true);
                break;
        }
    }

    void DisableElements()
    {
        BottomElement.SetActive(false);
        CenterElement.SetActive(false);
        TopElement.SetActive(false);
    }

    public void ChangeStatusToPassed()
    {
        // Only recolors; the text and the active layout stay unchanged.
        SetColor();
    }
}
