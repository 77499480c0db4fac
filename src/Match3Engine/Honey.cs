/*
 * Honey covers a slot and freezes it. Initialize saves the slot's gravity and locked flags and the
 * chip's swap, match and replace locks, forces all of them on, and marks the field's honey grid.
 * Explosions, nearby matches and clears all go to NearCrushFunction. Each hit spends one lock
 * power; at zero power it restores the saved flags, clears the grid cell, starts a collect effect
 * and despawns. A static counter shared by every Honey changes whenever honey appears or goes, and
 * each Update compares it with a private copy to redraw borders against neighbouring honey.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Match3Engine 
{
	public sealed class Honey : Immovable, IPoolable, IUnityPoolable
    {
		public Action DespawnAction { get; set; }

		public SpriteRenderer Sr;
		public Sprite[] sprites;

		/// <summary>
		/// Extra hits survived before removal, so power 2 takes three hits: 2 to 1, 1 to 0, then
		/// removal.
		/// </summary>
		private int _lockPower = 0;
		private int _birth;
		private Locker _locker;
		/// <summary>
		/// Shared by all Honey instances and bumped on every Initialize and removal, so each live
		/// piece redraws its borders on its next Update.
		/// </summary>
		private static int honeyChanges = 0;
		private SpriteRenderer topSr;
		private BorderedTile _tile;
		private int _prevChangesId;
		private bool _prevSlotGravity;
		private bool _prevSlotLocked;
		private bool _prevChipLockSwap;
		private bool _prevChipLockMatch;
		private bool _prevChipLockReplace;
        private Vector3 _defScale;

        private void Awake()
		{
			_tile = GetComponent<BorderedTile>();
            if (!Sr) 
				Sr = GetComponentInChildren<SpriteRenderer>();
			_locker = GetComponent<Locker>();

            _defScale = transform.localScale;
        }

		private void OnDestroy()
		{
		    FieldAssistant.main.RemoveCachedItem(this);
		}

		// Update is called once per frame
		private void Update()
		{
			// A mismatch means some honey on the field appeared or vanished since this piece last
			// drew its borders.
			if (_prevChangesId != honeyChanges)
			{
				_prevChangesId = honeyChanges;
				UpdateBorders();
			}
		}

        public void OnPoolEnter()
        {
            // The pool hooks keep the field's item cache in step with pooling: the piece leaves
            // the cache on return to the pool and rejoins it on reuse.
            FieldAssistant.main.RemoveCachedItem(this);
        }

        public void OnPoolExit()
        {
            FieldAssistant.main.CacheItem(this);
        }

        public override void Initialize()
		{
			_birth = SessionAssistant.EventCount;
			FieldAssistant.main.field.honey[slot.x, slot.y] = 1;

			_prevSlotGravity = slot.gravity;
			_prevSlotLocked = slot.locked;

			// The pre-honey values saved just above are what NearCrushFunction puts back when the
			// honey goes.
			slot.gravity = false;
			slot.locked = true;

			// Chip locks are only saved and set when the slot holds a chip at this moment.
			if (slot.GetChip())
			{
				_prevChipLockSwap = slot.GetChip().lockSwap;
				_prevChipLockMatch = slot.GetChip().lockMatch;
				_prevChipLockReplace = slot.GetChip().lockReplace;

				slot.GetChip().lockSwap = true;
				slot.GetChip().lockMatch = true;
				slot.GetChip().lockReplace = true;
			}

			// The upper bound of the int Random.Range is exclusive, so any sprite index in the
			// array can be picked.
			if (sprites.Length > 0)
				Sr.sprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];

			SetLockPower(_lockPower);

			// The pre-increment makes this piece's own copy match at once, so it draws its borders
			// directly here while other pieces pick up the change in Update.
			_prevChangesId = ++honeyChanges;
			UpdateBorders();
		}

		public Honey Spawn(Transform parent, Vector3 pos)
		{
			transform.SetParent(parent, false);
			transform.position = pos;

            // Resets to the scale captured in Awake so every spawn starts at that scale.
            transform.localScale = _defScale;

			return this;
		}

		public void SetLockPower(int power)
		{
			// Negative powers are clamped to 0, and the locker visual is kept in step with the
			// stored power.
			_lockPower = Mathf.Max(0, power);
			_locker.SetPower(_lockPower);
		}

		public bool ProcessExplodeIn()
		{
			NearCrushFunction();
			return true;
		}

		/// <summary>
		/// nearId is not used; every nearby match counts as one hit.
		/// </summary>
		public bool ProcessMatchNear(int nearId)
		{
			NearCrushFunction();
			return true;
		}

		public bool ProcessClear()
		{
			NearCrushFunction();
			return true;
		}

		private void NearCrushFunction()
		{
			if (_lockPower <= 0)
			{
				MonoSingleton<PoolManager>.Instance.HoneyCrushEffect_Pool.GetObject().Spawn(null, transform.position);

				slot.gravity = _prevSlotGravity;
				slot.locked = _prevSlotLocked;

				if (slot.GetChip())
				{
					slot.GetChip().lockSwap = _prevChipLockSwap;
					slot.GetChip().lockMatch = _prevChipLockMatch;
					slot.GetChip().lockReplace = _prevChipLockReplace;
				}

				// A zero in the honey grid marks the slot as free of honey for the field data.
				FieldAssistant.main.field.honey[slot.x, slot.y] = 0;

				// collect honey effect
				SessionAssistant.logic.Collect(new CollectItemData
				{
					id = 16,
					item = transform,
					bornPos = transform.position,
					objGenerator = () =>
					{
						return MonoSingleton<PoolManager>.Instance.FlyHoney_Pool.GetObject().Spawn(null, Vector3.down * 100).gameObject;
					},
				});

				// The slot's honey reference is only cleared if it still points at this piece.
				if (slot.GetHoney() == this)
					slot.SetHoney(null);

				// This piece is despawned next, so only the remaining honey pieces notice the
				// change and redraw their borders.
				++honeyChanges;
				Despawn();
            }
			else
			{
				SetLockPower(_lockPower - 1);
				_locker.Crush();
			}
		}

	    public void Despawn()
	    {
	        // When a despawn action is set, disposal is left to it; otherwise the object is
	        // destroyed.
	        if (DespawnAction != null)
	        {
	            DespawnAction();
	        }
	        else
	        {
	            Destroy(gameObject);
	        }
	    }

	    private void UpdateBorders()
		{
			if (!slot)
				return;

			foreach (var rule in Utils.DirMap)
			{
				var dir = rule.Value;
				var neighbour = FieldAssistant.main.GetSlot(slot.x + dir[0], slot.y + dir[1]);
				// A true Env entry means that edge gets a border: there is no neighbouring slot,
				// or the neighbour has no honey.
				_tile.Env[rule.Key] = neighbour == null || neighbour.GetHoney() == null;
			}

			_tile.UpdateState();
		}


        GameObject IUnityPoolable.gameObject
        {
            get { return gameObject; }
        }
    }
}
