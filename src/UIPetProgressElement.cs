/*
 * Drives one pet progress marker with three variant children (bottom, top and center), of which
 * SetElementType shows exactly one. Text and the passed tint are written to every Image or
 * TMP_Text under all three variants, including inactive ones. A later variant switch therefore
 * keeps the same text and color. ChangeStatusToPassed only applies the tint.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPetProgressElement : MonoBehaviour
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

	public UnityEngine.UI.Image PetSprite;

	/// <summary>
	/// Nothing in this class restores the original colors once the tint is applied.
	/// </summary>
	public void SetColor()
	{
		Image[] componentsInChildren = BottomElement.GetComponentsInChildren<Image>(includeInactive: true);
		if (componentsInChildren.Length > 0)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				// Color32 with alpha 150 out of 255 makes this green tint about 59% opaque.
				componentsInChildren[i].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] componentsInChildren2 = TopElement.GetComponentsInChildren<Image>(includeInactive: true);
		if (componentsInChildren2.Length > 0)
		{
			for (int j = 0; j < componentsInChildren2.Length; j++)
			{
				componentsInChildren2[j].color = new Color32(90, 253, 84, 150);
			}
		}
		Image[] componentsInChildren3 = CenterElement.GetComponentsInChildren<Image>(includeInactive: true);
		if (componentsInChildren3.Length > 0)
		{
			for (int k = 0; k < componentsInChildren3.Length; k++)
			{
				componentsInChildren3[k].color = new Color32(90, 253, 84, 150);
			}
		}
	}

	public void SetPetSprite(Sprite img)
	{
		PetSprite.sprite = img;
	}

	public void SetTextValue(string text)
	{
		// The same text goes to every text component under each variant, not only the visible one.
		TMPro.TMP_Text[] componentsInChildren = BottomElement.GetComponentsInChildren<TMPro.TMP_Text>(includeInactive: true);
		if (componentsInChildren.Length > 0)
		{
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].text = text;
			}
		}
		TMPro.TMP_Text[] componentsInChildren2 = TopElement.GetComponentsInChildren<TMPro.TMP_Text>(includeInactive: true);
		if (componentsInChildren2.Length > 0)
		{
			for (int j = 0; j < componentsInChildren2.Length; j++)
			{
				componentsInChildren2[j].text = text;
			}
		}
		TMPro.TMP_Text[] componentsInChildren3 = CenterElement.GetComponentsInChildren<TMPro.TMP_Text>(includeInactive: true);
		if (componentsInChildren3.Length > 0)
		{
			for (int k = 0; k < componentsInChildren3.Length; k++)
			{
				componentsInChildren3[k].text = text;
			}
		}
	}

	public void SetElementType(PrElementType type)
	{
		// All three variants are hidden first so that exactly one is active afterwards. A value
		// outside the enum leaves all of them hidden.
		DisableElements();
		switch (type)
		{
		case PrElementType.Bottom:
			BottomElement.SetActive(value: true);
			break;
		case PrElementType.Center:
			CenterElement.SetActive(value: true);
			break;
		case PrElementType.Top:
			TopElement.SetActive(value: true);
			break;
		}
	}

	private void DisableElements()
	{
		BottomElement.SetActive(value: false);
		CenterElement.SetActive(value: false);
		TopElement.SetActive(value: false);
	}

	public void ChangeStatusToPassed()
	{
		SetColor();
	}
}
