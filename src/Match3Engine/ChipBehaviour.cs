/*
 * Base for pooled chip views: it links pool entry and exit to the chip returned by GetChip, places
 * spawned instances, and keeps a session-wide count of matching chips.
 */
using UnityEngine;
using System;

namespace Match3Engine
{
	public abstract class ChipBehaviour : MonoBehaviour, IPoolable, IUnityPoolable
	{
		public abstract Chip GetChip();

		public Action DespawnAction { get; set; }

		private bool _matching = false;

		public bool matching
		{
			get
			{
				return _matching;
			}
			set
			{
				// Unchanged values return early so repeated sets never count a chip twice in the
				// shared counter.
				if (value == _matching) return;
				
				_matching = value;
				GetChip().matching = _matching;

				if (_matching)
					SessionAssistant.main.matching++;
				else
					SessionAssistant.main.matching--;
			}
		}

		public virtual void OnPoolEnter()
		{
			GetChip().PoolEnter();
		}

		public virtual void OnPoolExit()
		{
			GetChip().PoolExit();
		}

		public ChipBehaviour Spawn (Transform parent, Vector3 pos)
		{
			this.transform.SetParent(parent, false);
			this.transform.position = pos;
			return this;
		}

		public void Despawn ()
		{
			// With no despawn callback assigned, the object is destroyed instead.
			if (DespawnAction != null)
				DespawnAction ();
			else
				GameObject.Destroy(gameObject);				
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
