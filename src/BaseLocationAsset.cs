/*
 * Base for components that take an object loaded from a bundle. GetAssetName strips folder and
 * extension from the full path, for example "a/b/tree.prefab" gives "tree".
 */
using UnityEngine;
using System.IO;

public abstract class BaseLocationAsset : MonoBehaviour 
{
	public enum LoadAssetType
	{
		GameObject,
		Sprite
	}
    public string bundleName;
	public abstract bool NeedLoad();
	public abstract void PutObject(UnityEngine.Object obj);
	public abstract string GetFullPath();

	public string GetAssetName()
	{
		return Path.GetFileNameWithoutExtension(GetFullPath());
	}

	public abstract LoadAssetType GetLoadAssetType();
	public abstract void ClearObject();
}
