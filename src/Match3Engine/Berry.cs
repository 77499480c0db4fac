/*
 * Runs the life cycle of a pooled berry chip, from spawn to clearing. Awake caches the sibling
 * Chip and tags its type. The pool callbacks reset the visuals and add or remove the berry in
 * FieldAssistant.main.allBerries. Clearing starts DestroyChipFunction, which either hands the
 * berry to the session's Collect and despawns it at once, or plays a fade or destroy animation. In
 * that second case the slot is freed after 0.1 s and the berry is despawned when the animation
 * ends.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace Match3Engine
{
	public sealed class Berry : ChipBehaviour
	{
		public SpriteRenderer Sr;
		public Sprite[] sprites;
		

		#region Properties

		Chip _chip;
		
		#endregion
		
		
		#region Unity

		void Awake()
		{
			// Sr is looked up only when it is not already assigned, taking the first
			// SpriteRenderer on this object or its children.
			if (!Sr)  Sr = GetComponentInChildren<SpriteRenderer>();
			
			_chip = GetComponent<Chip>();
			
			_chip.chipType = "Berry";
		}
			
		#endregion
		
		
		#region Pool Callbacks

		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			
			matching = false;
			
			// Killing tweens and stopping the animation keeps a recycled berry from animating
			// while it sits in the pool.
			Sr.DOKill();
			_chip.animation.Stop();
			
			FieldAssistant.main.allBerries.Remove(this);
		}
		public override void OnPoolExit()
		{
            // Exceptions are caught and logged with which references were null, not rethrown. If
            // one is thrown before the Add, the berry stays out of allBerries.
            try
            {
                base.OnPoolExit();
			
			    // The art root goes back to zero offset and unit scale, so a reused berry starts
			    // from a neutral pose.
			    _chip.artRoot.transform.localPosition = Vector3.zero;
			    _chip.artRoot.transform.localScale = Vector3.one;
			
			    _chip.animation.Play("FadeIn");
			
			    FieldAssistant.main.allBerries.Add(this);

            }
            catch (System.Exception)
            {
                if (_chip == null)
                {
                    AppUtils.LogToUnityServerWithLevel(
                        string.Format("[Berry.OnPoolExit] _chip == null"));
                }
                else
                {
                    AppUtils.LogToUnityServerWithLevel(
                        string.Format("[Berry.OnPoolExit] Nulls: _chip.artRoot:{0} _chip.animation:{1} FieldAssistant.main:{2}", 
                            _chip.artRoot==null, _chip.animation==null, FieldAssistant.main==null));
                }
            }
		}
		
		#endregion
		
		
		#region IChip

		public override Chip GetChip()
		{
			return _chip;
		}
			
		void ClearChipFunction()
		{
			// StartCoroutine runs the routine up to its first yield at once, so the lockDestroy
			// check there sees the false set here.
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
			
			matching = true;
			

			// When Collect returns true, the chip is detached and despawned at once, with no
			// destroy animation, and collapseToPowerup is cleared.
			if (SessionAssistant.logic.Collect(new CollectItemData(){id = _chip.id, item = transform, bornPos = transform.position}))
			{
				AudioAssistant.Shot("ChipCrush");
				
				_chip.collapseToPowerup = false;
			
				matching = false;
				_chip.ParentRemove();
				Despawn();
				yield break;
			}

			// A berry that collapses into a powerup fades out; any other berry plays the full
			// destroy animation.
			if (_chip.collapseToPowerup)
			{
				yield return StartCoroutine(FadeChipRoutine());
			}
			else
			{
				yield return StartCoroutine(DestroyChipNowRoutine());
			}
		}
		
		IEnumerator FadeChipRoutine()
		{
			_chip.animation.Play("FadeOut");
			
			// matching stays true for 0.1 s. Then ParentRemove frees the slot while the animation
			// keeps playing, and Despawn waits until it stops.
			yield return new WaitForSeconds(0.1f);
				
			matching = false;
			
			_chip.ParentRemove();
				
			yield return new WaitWhile(()=>{return _chip.animation.isPlaying;});
			
			Despawn();
		}

		IEnumerator DestroyChipNowRoutine()
		{	
			_chip.animation.Play("Destroy");
			AudioAssistant.Shot("ChipCrush");
			
			// Crush effects exist only for ids up to 5, and the id is used directly as the index
			// into BerryCrushEffect_Pools.
			if (_chip.id <= 5)
				MonoSingleton<PoolManager>.Instance.BerryCrushEffect_Pools[_chip.id].GetObject().Spawn(null, transform.position);
			
			yield return new WaitForSeconds(0.1f);
				
			matching = false;
			_chip.ParentRemove();
				
			var wait_anim = new WaitWhile(()=>{return _chip.animation.isPlaying;});
			yield return wait_anim;
			
			Despawn();
		}

		#endregion
	}
}
