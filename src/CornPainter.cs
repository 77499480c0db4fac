using System;
using UnityEngine;
using Match3Engine;

public class CornPainter : MonoBehaviour, IPainter
{
	public SpriteCollection spriteCollection;
	public SpriteRenderer renderer;
	public int groupsCount = 3;

	public void SetColor (int colorId)
	{
		// Each sprite group is expected to hold six colour sprites, so larger ids are ignored.
		int colorCount = 6;

		if (colorId <= colorCount - 1)	// выборка по количеству цветов в spriteCollection.GetSpriteGroup(n).
		{
			// Picks a group index from 0 to groupsCount-1; rounding makes the two end groups half
			// as likely as the middle ones.
			int groupSelectionFactor = Mathf.RoundToInt(UnityEngine.Random.value * (groupsCount - 1));		// выбираем одну из групп спрайтов кукурузины
			Sprite[] spriteGroup = spriteCollection.GetSpriteGroup(groupSelectionFactor).sprites;
			renderer.sprite = spriteGroup[colorId];	// применяем к спрайт-рендереру
		}
	}
}
