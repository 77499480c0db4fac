/*
 * Routes creation and destruction of container elements through a UIPool instead of Instantiate
 * and Destroy. Init must be called before any Add, Remove or Clear, or the pool field is still
 * null.
 */
using UnityEngine;

public abstract class UIContainerWithPool<T, TOrigin> : UIContainer<T, TOrigin> where T : UIObject<TOrigin>, IPoolableObject
{
	public int initialPoolSize;
	public GameObject poolContainer;

	private UIPool<T> _elementsPool;

	public void Init()
	{
		_elementsPool = new UIPool<T>(elementTemplate, elementsRoot, initialPoolSize, poolContainer);
	}

	protected override T GetInstance(TOrigin origin)
	{
		// The origin is ignored. Any pooled instance is taken, and Add assigns the origin
		// afterwards.
		return _elementsPool.Get(true);
	}

	protected override void DestroyInstance(T uiObject)
	{
		_elementsPool.Destroy(uiObject);
	}

	protected override void DestroyAllInstances()
	{
		_elementsPool.DestroyAll();
	}
}
