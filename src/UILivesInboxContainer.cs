/*
 * Pooled inbox of request items, fully rebuilt on each update and keyed by each request's hash
 * code.
 */
using System.Collections.Generic;

public class UILivesInboxContainer : UIContainerWithPool<UIRequestItem, RequestInfo>
{
	protected override string GetKey(RequestInfo origin)
	{
		return origin.GetHashCode().ToString();
	}

	public void UpdateContainer(List<RequestInfo> list)
	{
		Clear();
		foreach (RequestInfo r in list)
		{
			Add(r);
		}
	}

	public void ClearContainer()
	{
		Clear();
	}

	protected override UIRequestItem Add(RequestInfo origin)
	{
		UIRequestItem item = base.Add(origin);
		// Each item gets a reference back to this container in addition to the base setup.
		item.InboxContainer = this;
		return item;
	}
}
