/*
 * Runs a pooled star-berry chip with the same spawn and clear flow as the plain berry, but with
 * its own rules. Its type tag is "BerryWS", and lockReplace is set again on every spawn. It is
 * registered through FieldAssistant.main.CacheItem and RemoveCachedItem, and removed again in
 * OnDestroy. Clearing never takes the fade path, and it reports a collect id offset from the chip
 * id.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Match3Engine
{
	public sealed class BerryWithStar : ChipBehaviour
	{
		public SpriteRenderer Sr;
		public Sprite[] sprites;


		#region Properties

		Chip _chip;
		
		#endregion
		
		
		#region Unity

		void Awake()
		{
			if (!Sr)  
                Sr = GetComponentInChildren<SpriteRenderer>();
			
			_chip = GetComponent<Chip>();
			
			_chip.chipType = "BerryWS";
		
			// lockReplace is set here and again in OnPoolExit, so every spawned instance starts
			// locked against replacement.
			_chip.lockReplace = true;
		}
		void OnDestroy()
		{
			matching = false;
			
			// Removing the cached item on destroy as well as on pool entry keeps FieldAssistant
			// from holding a destroyed object.
			FieldAssistant.main.RemoveCachedItem(this);
		}
		#endregion
		
		
		#region Pool Callbacks

		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			
			matching = false;
			
			Sr.DOKill();
			_chip.animation.Stop();
		
			FieldAssistant.main.RemoveCachedItem(this);
		}
		public override void OnPoolExit()
		{
			base.OnPoolExit();
			
			_chip.artRoot.transform.localPosition = Vector3.zero;
			_chip.artRoot.transform.localScale = Vector3.one;
			
			_chip.animation.Play("FadeIn");
			
			_chip.lockReplace = true;
			
			FieldAssistant.main.CacheItem(this);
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
			if (_chip.lockDestroy)
			{
				_chip.destroing = false;
				yield break;
			}
			
			// collapseToPowerup is cleared up front, so this chip always takes the destroy path
			// below.
			_chip.collapseToPowerup = false;
			
			matching = true;
					
			// The collect id is 47 when BerryWithStarMiniLogic.CollectAllBerries is set, otherwise
			// 40 plus the chip id. For example, chip id 3 reports 43.
			if (SessionAssistant.logic.Collect(new CollectItemData(){id = BerryWithStarMiniLogic.CollectAllBerries? 47 : 40+_chip.id, item = transform, bornPos = transform.position}))
			{
				AudioAssistant.Shot("ChipCrush");
			
				matching = false;
				_chip.ParentRemove();
				Despawn();
				yield break;
			}
			
			yield return StartCoroutine(DestroyChipNowRoutine());
		}
		
		IEnumerator DestroyChipNowRoutine()
		{
			_chip.animation.Play("Destroy");
			AudioAssistant.Shot("ChipCrush");
			
			// The crush effect uses the raw chip id (0 to 5) as the pool index, not the offset
			// collect id.
			if (_chip.id <= 5)
				MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[_chip.id].GetObject().Spawn(null, transform.position);
			
			yield return new WaitForSeconds(0.1f);
				
			matching = false;
			_chip.ParentRemove();
				
			// The routine waits until the Destroy animation finishes before returning the object
			// to the pool.
			var wait_anim = new WaitWhile(()=>{return _chip.animation.isPlaying;});
			yield return wait_anim;
			
			Despawn();
		}
		
		#endregion
	}
}
