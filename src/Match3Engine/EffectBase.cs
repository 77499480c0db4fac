/*
 * Base for pooled effects. Spawn reparents and places the object. Despawn returns it through
 * DespawnAction when a pool has set one, and otherwise destroys it. The duration methods and pool
 * hooks are defaults for subclasses to override.
 */
using System;
using UnityEngine;

namespace Match3Engine
{
	public class EffectBase : MonoBehaviour, IPoolable, IUnityPoolable
	{
		public System.Action DespawnAction { get; set; }
		
		public virtual void OnPoolEnter()
		{

		}
		
		public virtual void OnPoolExit()
		{

		}

		public virtual float GetDuration()
		{
			return 0;
		}

		public virtual float GetActualDuration()
		{
			return 0;
		}

		public EffectBase Spawn(Transform parent, Vector3 pos)
		{
			transform.SetParent(parent, false);
			transform.position = pos;
			return this;
		}

		public virtual void Despawn()
		{
			if (DespawnAction != null)
			{
				DespawnAction();
			}
			else
			{
				Destroy(gameObject);
			}
		}

		GameObject IUnityPoolable.gameObject
		{
			get
			{
				return gameObject;
			}
		}
	}
}
