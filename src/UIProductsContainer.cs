/*
 * Keys products by Key. The container fills itself from the available product list on the first
 * UpdateContainer call only; later calls leave its contents unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIProductsContainer : UIContainer<UIProduct, IAPProduct>
{
	private bool _initialized;

	protected override string GetKey(IAPProduct origin)
	{
		return origin.Key;
	}

	public void UpdateContainer()
	{
		if (!_initialized)
		{
			List<IAPProduct> availablePproducts = MonoSingleton<IapController>.Instance.GetAvaliableProducts();
			foreach (IAPProduct item in availablePproducts)
			{
				Add(item);
			}
			_initialized = true;
		}
	}
}
