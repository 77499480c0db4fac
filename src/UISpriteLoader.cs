/*
 * Sets the sibling Image's sprite at Awake from an asset bundle by name, using "uibundle" when no
 * bundle name is set. The _loaded flag makes the load run at most once, even if LoadSprite is
 * called again. An empty sprite name still marks the sprite as loaded and leaves the current
 * sprite in place.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Image))]
public class UISpriteLoader : MonoBehaviour
{
	[SerializeField]
	private string _bundleName;

	[SerializeField]
	private string _spriteName;

	[SerializeField]
	private bool _useCache;

	private bool _loaded;

	private void Awake()
	{
		LoadSprite();
	}

	public void LoadSprite()
	{
		if (!_loaded)
		{
			_loaded = true;
			if (!string.IsNullOrEmpty(_spriteName))
			{
				string bundleName = ((!string.IsNullOrEmpty(_bundleName)) ? _bundleName : "uibundle");
				UnityEngine.UI.Image component = GetComponent<UnityEngine.UI.Image>();
				component.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<Sprite>(bundleName, _spriteName, _useCache);
			}
		}
	}
}
