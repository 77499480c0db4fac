/*
 * Syncs photo items with the journal by Id. It adds photos not yet shown and refreshes every
 * photo's image, but never removes items.
 */
using System.Collections.Generic;

public class UIHistoricalPhotosContainer : UIContainerWithPool<UIHistoricalPhoto, HistoricalPhoto>
{
	protected override string GetKey(HistoricalPhoto origin)
	{
		return origin.Id;
	}

	public void UpdateContainer()
	{
		IEnumerable<HistoricalPhoto> all = GameController.Instance.Journal.GetAllHistoricalPhotos();
		foreach (HistoricalPhoto hp in all)
		{
			if (!Contains(hp))
			{
				Add(hp);
			}
			GetByOrigin(hp).UpdateImage();
		}
	}
}
