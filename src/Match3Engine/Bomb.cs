/*
 * Runs the bomb powerup chip, which clears an area of slots around itself and can fire several
 * times. DestroyChipFunction ignores triggers within the same session event as its birth or last
 * blast, then spends one Charge. While Charge stays positive the bomb survives and returns to
 * Idle. When Charge reaches zero it detaches, collects itself, credits Energy and despawns. The
 * affected slots come from BoostManager, by Radius or by mix type. Each one gets ProcessExplode on
 * a delay that grows with distance, and is held with waitChip until the longest delay has passed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Match3Engine
{
	public class Bomb : ChipBehaviour 
	{
		/// <summary>
		/// CustomExplosionMap is cleared on pool entry, so a spawned bomb starts without a custom
		/// map.
		/// </summary>
		public Action<int, int, List<BoostManager.SlotDistance>> CustomExplosionMap;
		public BoostManager.ExplosionMixType ExplosionMix;
		
		[Range(0,4)]
		public int Radius;
		
		public SpriteRenderer Sr;
		
		/// <summary>
		/// Energy is credited through CollectEnergy when the last charge is spent; Charge is the
		/// number of triggers before the bomb is used up.
		/// </summary>
		public int Energy = 2;
		public int Charge = 1;
		
		Chip _chip;
		/// <summary>
		/// _birth holds the session EventCount at spawn or at the last blast. A trigger in that
		/// same event is ignored.
		/// </summary>
		int _birth;
		/// <summary>
		/// The initial values are recorded in Awake and restored on every pool entry, so runtime
		/// changes do not carry over to recycled bombs.
		/// </summary>
		int _initRadius;
		int _initEnergy = 2;
		int _initCharge = 1;
		
		/// <summary>
		/// _explosion is true while a blast coroutine is running, so overlapping triggers are
		/// rejected.
		/// </summary>
		bool _explosion = false;


		#region Properties

		/// <summary>
		/// Holds (dx, dy) offsets from the bomb's slot. Table i is labelled radius i+1, and each
		/// table repeats every offset of the one before and then adds the next ring. Any single
		/// table therefore describes the whole area.
		/// </summary>
		internal static int[][,] explosionMap = {
			new [,] // Radius == 1
			{
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0}
			}
			,
			new [,] // Radius == 2
			{// Radius == 1
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},// Radius == 1:
				
				// Radius == 2:
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1}
			}
			,
			new [,] // Radius == 3
			{// Radius == 2:
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1}, // Radius == 2
				
				
				// Radius == 3:
				{-2, -2}, { 2, -2}, { 2,  2}, {-2,  2},
				{-1, -3}, { 0, -3}, { 1, -3},
				{ 3, -1}, { 3,  0}, { 3,  1},
				{ 1,  3}, { 0,  3}, {-1,  3},
				{-3,  1}, {-3,  0}, {-3, -1}
			}
			,
			new [,] // Radius == 4
			{// Radius == 3
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1},
				{-2, -2}, { 2, -2}, { 2,  2}, {-2,  2},
				{-1, -3}, { 0, -3}, { 1, -3},
				{ 3, -1}, { 3,  0}, { 3,  1},
				{ 1,  3}, { 0,  3}, {-1,  3},
				{-3,  1}, {-3,  0}, {-3, -1}, // Radius == 3
				
				
				// Radius == 4
				{-3, -2}, {-3, -3}, {-2, -3}, { 2, -3}, { 3, -3}, { 3, -2}, { 3,  2}, { 3,  3}, { 2,  3}, {-2,  3}, {-3,  3}, {-3,  2},
				{-2, -4}, {-1, -4}, { 0, -4}, { 1, -4}, { 2, -4},
				{ 4, -2}, { 4, -1}, { 4,  0}, { 4,  1}, { 4,  2}, 
				{ 2,  4}, { 1,  4}, { 0,  4}, {-1,  4}, {-2,  4},
				{-4,  2}, {-4,  1}, {-4,  0}, {-4, -1}, {-4, -2}
			}
			,
			new [,] // Radius == 5
			{// Radius == 4:
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1},
				{-2, -2}, { 2, -2}, { 2,  2}, {-2,  2},
				{-1, -3}, { 0, -3}, { 1, -3},
				{ 3, -1}, { 3,  0}, { 3,  1},
				{ 1,  3}, { 0,  3}, {-1,  3},
				{-3,  1}, {-3,  0}, {-3, -1},
				{-3, -2}, {-3, -3}, {-2, -3}, { 2, -3}, { 3, -3}, { 3, -2}, { 3,  2}, { 3,  3}, { 2,  3}, {-2,  3}, {-3,  3}, {-3,  2},
				{-2, -4}, {-1, -4}, { 0, -4}, { 1, -4}, { 2, -4},
				{ 4, -2}, { 4, -1}, { 4,  0}, { 4,  1}, { 4,  2}, 
				{ 2,  4}, { 1,  4}, { 0,  4}, {-1,  4}, {-2,  4},
				{-4,  2}, {-4,  1}, {-4,  0}, {-4, -1}, {-4, -2}, // Radius == 4
				
				// Radius == 5
				{-2, -5}, {-1, -5}, { 0, -5}, { 1, -5}, { 2, -5}, 
				{ 5, -2}, { 5, -1}, { 5,  0}, { 5,  1}, { 5,  2}, 
				{-2,  5}, {-1,  5}, { 0,  5}, { 1,  5}, { 2,  5}, 
				{-5, -2}, {-5, -1}, {-5,  0}, {-5,  1}, {-5,  2}, 
				{-3,  4}, {-4,  3}, { 3,  4}, { 4,  3}, {-3, -4}, {-4, -3}, { 3, -4}, { 4, -3}
			}
		};

		
		/// <summary>
		/// Holds two mixed patterns. The first is the radius-2 area plus a horizontal line out to
		/// ±12. The second is the radius-3 area plus horizontal and vertical lines out to ±12.
		/// </summary>
		internal static int[][,] mixExplosionMap = 
		{
			new [,]
			{
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1},
				
				{ 3,  0}, { 4,  0}, { 5,  0}, { 6,  0}, { 7,  0}, { 8,  0}, { 9,  0}, {10,  0}, {11,  0}, {12,  0},
				{-3,  0}, {-4,  0}, {-5,  0}, {-6,  0}, {-7,  0}, {-8,  0}, {-9,  0}, {-10,  0}, {-11,  0}, {-12,  0}
			}
			,
			new [,]
			{
				{ 0,  1}, { 0, -1}, { 1,  0}, {-1,  0},
				{-1, -1}, { 1, -1}, {-1,  1}, { 1,  1},
				{-1, -2}, { 0, -2}, { 1, -2},
				{ 2, -1}, { 2,  0}, { 2,  1},
				{ 1,  2}, { 0,  2}, {-1,  2},
				{-2,  1}, {-2,  0}, {-2, -1},
				{-2, -2}, { 2, -2}, { 2,  2}, {-2,  2},
				{-1, -3}, { 0, -3}, { 1, -3},
				{ 3, -1}, { 3,  0}, { 3,  1},
				{ 1,  3}, { 0,  3}, {-1,  3},
				{-3,  1}, {-3,  0}, {-3, -1},
				
				{ 4,  0}, { 5,  0}, { 6,  0}, { 7,  0}, { 8,  0}, { 9,  0}, {10,  0}, {11,  0}, {12,  0},
				{-4,  0}, {-5,  0}, {-6,  0}, {-7,  0}, {-8,  0}, {-9,  0}, {-10,  0}, {-11,  0}, {-12,  0},
				{ 0,  4}, { 0,  5}, { 0,  6}, { 0,  7}, { 0,  8}, { 0,  9}, { 0, 10}, { 0,  11}, { 0,  12},
				{ 0, -4}, { 0, -5}, { 0, -6}, { 0, -7}, { 0, -8}, { 0, -9}, { 0, -10}, { 0, -11}, { 0, -12},
			}
			
		};
		#endregion
		
		
		#region Unity

		void Awake()
		{
			if (!Sr)  Sr = GetComponentInChildren<SpriteRenderer>();
			
			_chip = GetComponent<Chip>();
			_chip.powerup = Chip.PowerupType.Bomb;
			
			// The clamp applies only to the inspector value in Awake. Radius indexes the effect
			// pools and sounds below, which is why the blast code still checks Radius <= 4.
			Radius = Mathf.Clamp(Radius, 0, 4);
			
			ExplosionMix = BoostManager.ExplosionMixType.None;
			
			_initRadius = Radius;
			_initEnergy = Energy;
			_initCharge = Charge;
		}
		void OnDestroy()
		{
			matching = false;
			
			FieldAssistant.main.allBombs.Remove(this);
		}
		#endregion
		
		
		#region Pool Callbacks

		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			StopAllCoroutines();
			
			matching = false;
			Radius = _initRadius;
			Energy = _initEnergy;
			Charge = _initCharge;
			
			CustomExplosionMap = null;
			
			_chip.animation.Stop();
			
			FieldAssistant.main.allBombs.Remove(this);
		}
		public override void OnPoolExit()
		{
			base.OnPoolExit();
			
			// Recording the spawn event makes a bomb created during an event immune to being
			// detonated in that same event.
			_birth = SessionAssistant.EventCount;
			
			_chip.animation.Play("Appear");
			_chip.animation.PlayQueued("Idle");
			
			// Every spawned bomb is locked against matching and replacement.
			_chip.lockMatch = true;
			_chip.lockReplace = true;
			
			ExplosionMix = BoostManager.ExplosionMixType.None;
			
			FieldAssistant.main.allBombs.Add(this);
		}
		
		#endregion
		
		
		#region IChip
		
		public override Chip GetChip()
		{
			return _chip;
		}
		
		void ClearChipFunction()
		{
			_chip.lockDestroy = false;
			StartCoroutine(DestroyChipFunction());
		}
		
		IEnumerator DestroyChipFunction()
		{
			// A rejected trigger resets destroing, so the chip is not treated as being destroyed.
			if (_birth == SessionAssistant.EventCount || _explosion)
			{
				_chip.destroing = false;
				yield break;
			}
			
			_birth = SessionAssistant.EventCount;
			_explosion = true;
			
			// With Charge 1 the decrement reaches 0 and the bomb will be destroyed. With Charge 2
			// it reaches 1, destroing is reset, and the bomb survives this blast.
			if (--Charge > 0)
				_chip.destroing = false;
			
			matching = true;
			
			// Without a parent slot there is no centre to explode from, so the flags set above are
			// rolled back and the routine stops.
			if (_chip.parentSlot == null)
			{
				Debug.LogError("[Bomb.DestroyChipFunction] Bomb not in slot");
				matching = false;
				_chip.destroing = false;
				_explosion = false;
				yield break;
			}
			if (Charge == 0)
			{
				_chip.animation.Play("Destroy");
			}
				
			// The slot and its coordinates are captured before ParentRemove, because detaching
			// drops the chip's link to its slot.
			var parentSlot = _chip.parentSlot.slot;
			var sx = parentSlot.x;
			var sy = parentSlot.y;
			
			if (Charge == 0)
				_chip.ParentRemove();
			
			// The centre slot explodes at once and is held with waitChip until the scheduled
			// explosions finish.
			parentSlot.ProcessExplode();
			parentSlot.waitChip = true;
			
			List<BoostManager.SlotDistance> slotList = new List<BoostManager.SlotDistance>();
			
			// For example, Radius 1 gives explRadius 2. A slot at distance 1 has force 0.5 and
			// delay 0.01 + 0.075 = 0.085 s. A slot at distance 3 has force 1.5 and delay 0.01 +
			// 0.15 + 0.01 = 0.17 s.
			float explRadius = Radius + 1;
			float explDuration = 0.15f;
			float maxDelay = 0;
			if (ExplosionMix == BoostManager.ExplosionMixType.None)
			{
				// When Radius is above 4, no effects or sound play and slotList stays empty, so
				// only the centre slot explodes.
				if (Radius <= 4)
				{
					MonoSingleton<PoolManager>.Instance.BombCrushEffect_Pools[Radius].GetObject().Spawn(null, transform.position);
					MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools   [Radius].GetObject().Spawn(null, transform.position);
					BoostManager.GetExplosionMapForBomb(sx, sy, Radius, slotList);
					AudioAssistant.Shot(Constants.BombCrushSounds[Radius]);
				}
				
				for (int i = 0, l = slotList.Count; i < l; i++)
				{	
					var s = slotList[i];
					var distance = s.distance;
					var force = distance / explRadius;
					
					var delay = 0.01f + (force > 1? explDuration + (distance - explRadius) * 0.01f : force * explDuration);
					if (delay > maxDelay)
						maxDelay = delay;
					
					// ProcessExplode is invoked by name through Unity's Invoke, so renaming that
					// slot method silently breaks the delayed explosions.
					s.slot.Invoke("ProcessExplode", delay);
					s.slot.waitChip = true;
				}			
			}
			else
			{
				// The mix effect pool is indexed by the enum value. The blot pool uses the raw
				// Radius, while the sound index is capped at 4.
				BoostManager.GetExplosionMapForMix(ExplosionMix, sx, sy, slotList);
				MonoSingleton<PoolManager>.Instance.BombMixCrushEffect_Pools[(int)ExplosionMix].GetObject().Spawn(null, transform.position);
				MonoSingleton<PoolManager>.Instance.BombBlotEffect_Pools   [Radius].GetObject().Spawn(null, transform.position);
				AudioAssistant.Shot(Constants.BombCrushSounds[Mathf.Min(Radius, 4)]);
				
				// Resetting the mix type makes the next trigger of a multi-charge bomb use the
				// normal radius pattern.
				ExplosionMix = BoostManager.ExplosionMixType.None;
				
				for (int i = 0, l = slotList.Count; i < l; i++)
				{	
					var s = slotList[i];
					var distance = s.distance;
					var force = distance / explRadius;
					
					var delay = 0.01f + (force > 1? explDuration + (distance - explRadius) * 0.01f : force * explDuration);
					if (delay > maxDelay)
						maxDelay = delay;
					
					s.slot.Invoke("ProcessExplode", delay);
					s.slot.waitChip = true;
				}	
			}
				
			// The strength argument grows with Radius; Radius 2 gives (3 + 2) * 0.9 = 4.5.
			AnimationAssistant.main.Explode(transform.position, (3+Radius) * 0.9f, 15, 0.2f);
			
			// Collect's result is ignored here, and Energy is credited whether or not Collect
			// accepts the bomb.
			if (Charge == 0)
			{
				// Collect and Energy
				if (!SessionAssistant.logic.Collect(
					new CollectItemData()
					{ 
						id = GetChip().id, 
						item = transform, 
						bornPos = transform.position,
						objGenerator = () => MonoSingleton<PoolManager>.Instance.BombCollect_Pool.GetObject().Spawn(null, Vector3.down*100).gameObject
					}
				))
				{}
				SessionAssistant.logic.CollectEnergy(Energy, this);
			
				// The routine waits for the latest scheduled explosion before releasing waitChip
				// on the centre and all affected slots.
				yield return new WaitForSeconds(maxDelay);
			
				parentSlot.waitChip = false;
				foreach (var s in slotList) s.slot.waitChip = false;
			
				matching = false;
				
				Despawn();
			}
			else
			{
				yield return new WaitForSeconds(maxDelay);
			
				parentSlot.waitChip = false;
				foreach (var s in slotList) s.slot.waitChip = false;
				
				// A surviving bomb goes back to its Idle animation after the blast.
				if (_chip != null)
					_chip.animation.Play("Idle");
				
				matching = false;
			}
			
			// Clearing _explosion on both paths re-enables triggering for a bomb that still has
			// charges.
			_explosion = false;
		}

		#endregion
	}
}
