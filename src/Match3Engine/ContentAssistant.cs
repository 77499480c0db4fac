/*
 * Keeps a name-keyed registry of prefabs, filled from the inspector list in Awake, and hands out
 * new instances of them, optionally positioned and rotated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class ContentAssistant : MonoBehaviour
	{
		/// <summary>
		/// Registers this component as the static main and keys each prefab by its object name. Two
		/// prefabs with the same name make Dictionary.Add throw.
		/// </summary>
		private void Awake()
		{
			ContentAssistant.main = this;
			this.content.Clear();
			foreach (ContentAssistant.ContentAssistantItem contentAssistantItem in this.cItems)
			{
				this.content.Add(contentAssistantItem.item.name, contentAssistantItem.item);
			}
		}

		/// <summary>
		/// Every overload instantiates a fresh copy, and an unknown key throws KeyNotFoundException
		/// from the dictionary lookup.
		/// </summary>
		public T GetItem<T>(string key) where T : Component
		{
			return UnityEngine.Object.Instantiate<GameObject>(this.content[key]).GetComponent<T>();
		}

		public GameObject GetItem(string key)
		{
			return UnityEngine.Object.Instantiate<GameObject>(this.content[key]);
		}

		public T GetItem<T>(string key, Vector3 position) where T : Component
		{
			this.zObj = this.GetItem(key);
			this.zObj.transform.position = position;
			return this.zObj.GetComponent<T>();
		}

		public GameObject GetItem(string key, Vector3 position)
		{
			this.zObj = this.GetItem(key);
			this.zObj.transform.position = position;
			return this.zObj;
		}

		public GameObject GetItem(string key, Vector3 position, Quaternion rotation)
		{
			this.zObj = this.GetItem(key, position);
			this.zObj.transform.rotation = rotation;
			return this.zObj;
		}

		public static ContentAssistant main;

		public List<ContentAssistant.ContentAssistantItem> cItems;

		private Transform front;

		private Transform quarantine;

		/// <summary>
		/// Holds the object most recently spawned by a positioned GetItem overload.
		/// </summary>
		private GameObject zObj;

		private Dictionary<string, GameObject> content = new Dictionary<string, GameObject>();

		[Serializable]
		public struct ContentAssistantItem
		{
			public GameObject item;

			public string category;
		}
	}
}
