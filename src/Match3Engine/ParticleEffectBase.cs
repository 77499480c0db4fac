/*
 * Particle effect whose lifetime is the main system's duration plus its start lifetime. When taken
 * from a pool, it plays and schedules Despawn after that lifetime. An instance with no
 * DespawnAction at Start destroys itself instead. Despawn stops every child system, then after
 * despawnDelay returns the object to the pool or destroys it.
 */
using UnityEngine;

namespace Match3Engine
{
	public class ParticleEffectBase : EffectBase
	{
		public ParticleSystem mainPs;
		public float endDuration;
		public float despawnDelay;
		protected ParticleSystem[] _allPs;

		public bool killAfterLifetime = true;

		protected virtual void Awake()
		{
			// _allPs includes mainPs when it sits on this object or a child.
			if (mainPs == null) mainPs = GetComponent<ParticleSystem>();
			_allPs = GetComponentsInChildren<ParticleSystem>();
		}
		
		protected virtual void Start()
		{
			if (killAfterLifetime && DespawnAction == null)
				Destroy(gameObject, GetDuration());
		}
		
		public override void OnPoolEnter()
		{
			for (int i = 0; i < _allPs.Length; i++) 
				_allPs[i].Stop();
		}
		
		public override void OnPoolExit()
		{
			mainPs.Play();

			if (killAfterLifetime)
				Invoke("Despawn", GetDuration());
		}

		public override float GetDuration()
		{
			return mainPs.duration + mainPs.startLifetime;
		}

		public override float GetActualDuration()
		{
			// Example: duration 1, start lifetime 2 and endDuration 0.5 give 3 minus 0.5, which is
			// 2.5 s.
			return GetDuration() - endDuration;
		}

		
		public override void Despawn()
		{
			for (int i = 0; i < _allPs.Length; i++) 
			{
				_allPs[i].Stop();
			}
			
			if (despawnDelay > 0)
				Invoke("DespawnNow", despawnDelay);
			else
				DespawnNow();
		}

		private void DespawnNow()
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
	}
}
