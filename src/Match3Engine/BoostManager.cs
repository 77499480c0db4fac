/*
 * Works out which slots a single bomb or a pair of combined power-ups reaches, and runs the
 * rainbow-pair and hammer-booster effects as coroutines on the one BoostManager instance. Area
 * queries fill a caller-supplied SlotDistance list from FieldAssistant's grid: a radial disc
 * first, then optional full rows, columns or diagonals. MixPowerups picks an ExplosionMixType and
 * an Energy bonus for two bombs, stores them on the first bomb, moves it into the second chip's
 * slot and destroys it. CanMixPowerups applies the same acceptance tests without side effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	public class BoostManager : MonoSingleton<BoostManager>
	{
		/// <summary>
		/// Every GetExplosionMap_ helper calls GetExplosionRadial before any line or diagonal. The
		/// radial pass appends without checking for duplicates, while the line and diagonal passes
		/// skip slots already in resList, so reversing the order would list overlapping slots
		/// twice.
		/// </summary>
		private static void GetExplosionMap_0_0_hor(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 1, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
		}

		private static void GetExplosionMap_0_0_vert(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 1, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		private static void GetExplosionMap_1_0_hor(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 2, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
		}

		private static void GetExplosionMap_1_0_vert(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 2, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		/// <summary>
		/// A pure disc. GetExplosionRadial adds one to the 3 passed here, so reach² is (4 × 1.06)²
		/// ≈ 17.98: offset (4,1) at 17 is hit, while (3,3) at 18 is not.
		/// </summary>
		private static void GetExplosionMap_1_1(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 3, resList);
		}

		private static void GetExplosionMap_2_0_vert(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 3, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		private static void GetExplosionMap_2_0_hor(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 3, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
		}

		private static void GetExplosionMap_2_1(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 3, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		private static void GetExplosionMap_2_2(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 4, resList);
		}

		private static void GetExplosionMap_3_0_vert(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 4, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		private static void GetExplosionMap_3_0_hor(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 4, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
		}

		private static void GetExplosionMap_3_1(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 4, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
		}

		/// <summary>
		/// Uses all four shapes, and a slot found by several passes keeps the distance from the
		/// first pass that added it.
		/// </summary>
		private static void GetExplosionMap_3_2(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 4, resList);
			BoostManager.GetExplosionLineHor(sx, sy, resList);
			BoostManager.GetExplosionLineVert(sx, sy, resList);
			BoostManager.GetExplosionDiagonal(sx, sy, resList);
		}

		private static void GetExplosionMap_3_3(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			BoostManager.GetExplosionRadial(sx, sy, 5, resList);
		}

		/// <summary>
		/// Appends each non-null slot whose Euclidean distance from (sx, sy) is within (radius + 1)
		/// × 1.06, leaving out the centre. Only the bounding square, clamped to the field, is
		/// scanned. Each entry's distance is the true distance in cells.
		/// </summary>
		private static void GetExplosionRadial(int sx, int sy, int radius, List<BoostManager.SlotDistance> resList)
		{
			radius++;
			int maxX = FieldAssistant.fieldWidth - 1;
			int maxY = FieldAssistant.fieldHeight - 1;
			// With radius 1 (2 after the increment) reach² is 4.4944: offsets (2,0) at 4 and (1,1)
			// at 2 qualify, but (2,1) at 5 does not, giving 12 slots around an interior centre.
			float sqrReach = Mathf.Pow((float)radius * 1.06f, 2f);
			for (int i = Mathf.Max(0, sx - radius); i <= Mathf.Min(maxX, sx + radius); i++)
			{
				for (int j = Mathf.Max(0, sy - radius); j <= Mathf.Min(maxY, sy + radius); j++)
				{
					if (i != sx || j != sy)
					{
						float sqrDistance = Mathf.Pow((float)i - (float)sx, 2f) + Mathf.Pow((float)j - (float)sy, 2f);
						if (sqrDistance <= sqrReach)
						{
							Slot slot = FieldAssistant.main.GetSlot(i, j);
							if (slot != null)
							{
								resList.Add(new BoostManager.SlotDistance
								{
									slot = slot,
									distance = Mathf.Sqrt(sqrDistance)
								});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the whole row sy except the centre, using the column gap |i − sx| as the distance,
		/// so a slot three columns away gets 3. A slot already listed, for example by the radial
		/// pass, keeps its earlier entry.
		/// </summary>
		private static void GetExplosionLineHor(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			int fieldWidth = FieldAssistant.fieldWidth;
			for (int i = 0; i < fieldWidth; i++)
			{
				if (i != sx)
				{
					Slot s = FieldAssistant.main.GetSlot(i, sy);
					if (!(s == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == s))
					{
						resList.Add(new BoostManager.SlotDistance
						{
							slot = s,
							distance = (float)Mathf.Abs(i - sx)
						});
					}
				}
			}
		}

		/// <summary>
		/// Column counterpart of GetExplosionLineHor: it covers every row of column sx except sy
		/// and uses the row gap as the distance.
		/// </summary>
		private static void GetExplosionLineVert(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			int fieldHeight = FieldAssistant.fieldHeight;
			for (int i = 0; i < fieldHeight; i++)
			{
				if (i != sy)
				{
					Slot s = FieldAssistant.main.GetSlot(sx, i);
					if (!(s == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == s))
					{
						resList.Add(new BoostManager.SlotDistance
						{
							slot = s,
							distance = (float)Mathf.Abs(i - sy)
						});
					}
				}
			}
		}

		/// <summary>
		/// Walks the four diagonals outward from (sx, sy) until each leaves the field, adding
		/// unlisted non-null slots with their Euclidean distance, so the third step on any diagonal
		/// gets √18 ≈ 4.24. A null slot is skipped but does not end the walk.
		/// </summary>
		private static void GetExplosionDiagonal(int sx, int sy, List<BoostManager.SlotDistance> resList)
		{
			int fieldWidth = FieldAssistant.fieldWidth;
			int fieldHeight = FieldAssistant.fieldHeight;
			// Each loop condition steps the coordinates before testing them, so the first slot
			// checked is one step away and the centre is never added.
			int topRightX = sx;
			int topRightY = sy;
			// The && short-circuits, so once topRightX runs past the width topRightY is no longer
			// advanced.
			// Each walk uses its own copies of the start coordinates.
			while (++topRightX < fieldWidth && ++topRightY < fieldHeight)
			{
				Slot topRightSlot = FieldAssistant.main.GetSlot(topRightX, topRightY);
				if (!(topRightSlot == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == topRightSlot))
				{
					float sqrDistance = Mathf.Pow((float)topRightX - (float)sx, 2f) + Mathf.Pow((float)topRightY - (float)sy, 2f);
					resList.Add(new BoostManager.SlotDistance
					{
						slot = topRightSlot,
						distance = Mathf.Sqrt(sqrDistance)
					});
				}
			}
			int bottomLeftX = sx;
			int bottomLeftY = sy;
			while (--bottomLeftX >= 0 && --bottomLeftY >= 0)
			{
				Slot bottomLeftSlot = FieldAssistant.main.GetSlot(bottomLeftX, bottomLeftY);
				if (!(bottomLeftSlot == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == bottomLeftSlot))
				{
					float sqrDistance = Mathf.Pow((float)bottomLeftX - (float)sx, 2f) + Mathf.Pow((float)bottomLeftY - (float)sy, 2f);
					resList.Add(new BoostManager.SlotDistance
					{
						slot = bottomLeftSlot,
						distance = Mathf.Sqrt(sqrDistance)
					});
				}
			}
			int topLeftX = sx;
			int topLeftY = sy;
			while (--topLeftX >= 0 && ++topLeftY < fieldHeight)
			{
				Slot topLeftSlot = FieldAssistant.main.GetSlot(topLeftX, topLeftY);
				if (!(topLeftSlot == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == topLeftSlot))
				{
					float sqrDistance = Mathf.Pow((float)topLeftX - (float)sx, 2f) + Mathf.Pow((float)topLeftY - (float)sy, 2f);
					resList.Add(new BoostManager.SlotDistance
					{
						slot = topLeftSlot,
						distance = Mathf.Sqrt(sqrDistance)
					});
				}
			}
			int bottomRightX = sx;
			int bottomRightY = sy;
			while (++bottomRightX < fieldWidth && --bottomRightY >= 0)
			{
				Slot bottomRightSlot = FieldAssistant.main.GetSlot(bottomRightX, bottomRightY);
				if (!(bottomRightSlot == null) && !resList.Exists((BoostManager.SlotDistance x) => x.slot == bottomRightSlot))
				{
					float sqrDistance = Mathf.Pow((float)bottomRightX - (float)sx, 2f) + Mathf.Pow((float)bottomRightY - (float)sy, 2f);
					resList.Add(new BoostManager.SlotDistance
					{
						slot = bottomRightSlot,
						distance = Mathf.Sqrt(sqrDistance)
					});
				}
			}
		}

		/// <summary>
		/// Plain radial map for a single bomb. It appends to slots as given, with no duplicate
		/// check against entries already in the list.
		/// </summary>
		public static void GetExplosionMapForBomb(int sx, int sy, int radius, List<BoostManager.SlotDistance> slots)
		{
			BoostManager.GetExplosionRadial(sx, sy, radius, slots);
		}

		/// <summary>
		/// Dispatches to the shape helper for mixType; None, or any value not listed, leaves slots
		/// unchanged.
		/// </summary>
		public static void GetExplosionMapForMix(BoostManager.ExplosionMixType mixType, int sx, int sy, List<BoostManager.SlotDistance> slots)
		{
			switch (mixType)
			{
			case BoostManager.ExplosionMixType.R0x0_hor:
				BoostManager.GetExplosionMap_0_0_hor(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R0x0_vert:
				BoostManager.GetExplosionMap_0_0_vert(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R1x0_hor:
				BoostManager.GetExplosionMap_1_0_hor(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R1x0_vert:
				BoostManager.GetExplosionMap_1_0_vert(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R1x1_rad:
				BoostManager.GetExplosionMap_1_1(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R2x0_hor:
				BoostManager.GetExplosionMap_2_0_hor(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R2x0_vert:
				BoostManager.GetExplosionMap_2_0_vert(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R2x1_cross:
				BoostManager.GetExplosionMap_2_1(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R2x2_rad:
				BoostManager.GetExplosionMap_2_2(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R3x0_hor:
				BoostManager.GetExplosionMap_3_0_hor(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R3x0_vert:
				BoostManager.GetExplosionMap_3_0_vert(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R3x1_cross:
				BoostManager.GetExplosionMap_3_1(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R3x2_diag:
				BoostManager.GetExplosionMap_3_2(sx, sy, slots);
				break;
			case BoostManager.ExplosionMixType.R3x3_rad:
				BoostManager.GetExplosionMap_3_3(sx, sy, slots);
				break;
			}
		}

		/// <summary>
		/// Answers whether MixPowerups would accept the pair, changing nothing. Only chips with the
		/// same powerup type qualify: any two Rainbows, or two Bombs with radii of at most 3 that
		/// both sit in a slot. It returns false when no BoostManager instance exists.
		/// </summary>
		public static bool CanMixPowerups(Chip a, Chip b)
		{
			if (MonoSingleton<BoostManager>.Instance == null)
			{
				return false;
			}
			if (a.powerup==b.powerup)
			{
				if (a.powerup == Chip.PowerupType.Rainbow)
				{
					return true;
				}
				if (a.powerup == Chip.PowerupType.Bomb)
				{
					Bomb bombA = a.GetComponent<Bomb>();
					Bomb bombB = b.GetComponent<Bomb>();
					if (bombA.Radius > 3 || bombB.Radius > 3)
					{
						return false;
					}
					if (bombA.GetChip().parentSlot == null || bombB.GetChip().parentSlot == null)
					{
						return false;
					}
					if (bombA.Radius == bombB.Radius)
					{
						return true;
					}
					int minRadius = Mathf.Min(bombA.Radius, bombB.Radius);
					int maxRadius = Mathf.Max(bombA.Radius, bombB.Radius);
					// These six pairs are every unequal pairing of radii from 0 to 3, so for
					// non-negative radii any two different bombs up to radius 3 are accepted.
					if ((maxRadius == 1 && minRadius == 0) || (maxRadius == 2 && minRadius == 0) || (maxRadius == 2 && minRadius == 1) || (maxRadius == 3 && minRadius == 0) || (maxRadius == 3 && minRadius == 1) || (maxRadius == 3 && minRadius == 2))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Applies the combination that CanMixPowerups checks for, and returns true once it is
		/// done. Two Rainbows start RainbowMixExposionRoutine; two Bombs get a mix type and extra
		/// Energy written onto bombA before the chips are merged. Other pairs, an oversized bomb or
		/// one outside a slot return false before anything is changed.
		/// </summary>
		public static bool MixPowerups(Chip a, Chip b)
		{
			if (MonoSingleton<BoostManager>.Instance == null)
			{
				return false;
			}
			if (a.powerup==b.powerup)
			{
				if (a.powerup == Chip.PowerupType.Rainbow)
				{
					MonoSingleton<BoostManager>.Instance.StartCoroutine(MonoSingleton<BoostManager>.Instance.RainbowMixExposionRoutine(a, b));
					return true;
				}
				if (a.powerup == Chip.PowerupType.Bomb)
				{
					Bomb bombA = a.GetComponent<Bomb>();
					Bomb bombB = b.GetComponent<Bomb>();
					if (bombA.Radius > 3 || bombB.Radius > 3)
					{
						return false;
					}
					if (bombA.GetChip().parentSlot == null || bombB.GetChip().parentSlot == null)
					{
						return false;
					}
					// The row comparison picks the orientation for mixes that involve a radius-0
					// bomb: different rows give a _vert type, and the same row gives _hor.
					int yA = bombA.GetChip().parentSlot.slot.y;
					int yB = bombB.GetChip().parentSlot.slot.y;
					if (bombA.Radius == bombB.Radius)
					{
						// For equal radii, 0 gives a row or column mix with +1 Energy, 1 gives
						// R1x1_rad with +2, 2 gives R2x2_rad with +3, and 3 gives R3x3_rad with
						// +5.
						switch (bombA.Radius)
						{
						case 0:
							if (yA != yB)
							{
								bombA.ExplosionMix = BoostManager.ExplosionMixType.R0x0_vert;
							}
							else
							{
								bombA.ExplosionMix = BoostManager.ExplosionMixType.R0x0_hor;
							}
							bombA.Energy++;
							break;
						case 1:
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R1x1_rad;
							bombA.Energy += 2;
							break;
						case 2:
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R2x2_rad;
							bombA.Energy += 3;
							break;
						case 3:
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R3x3_rad;
							bombA.Energy += 5;
							break;
						// Only a negative radius reaches this case, since radii above 3 were
						// already rejected.
						default:
							Debug.Log("No such bomb mix! " + bombA.Radius + "x" + bombB.Radius);
							return false;
						}
						// b is collected through a pooled bomb-collect object. Then a takes over
						// b's slot, b is hidden and a is destroyed, with the mix and Energy
						// already set on a's Bomb.
						SessionAssistant.logic.Collect(new CollectItemData
						{
							id = b.id,
							item = b.transform,
							bornPos = b.transform.position,
							objGenerator = (() => MonoSingleton<PoolManager>.Instance.BombCollect_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject)
						});
						b.parentSlot.SetChip(a);
						b.HideChip();
						SessionAssistant.EventCount++;
						a.DestroyChip();
						return true;
					}
					int minRadius = Mathf.Min(bombA.Radius, bombB.Radius);
					int maxRadius = Mathf.Max(bombA.Radius, bombB.Radius);
					if (maxRadius == 1 && minRadius == 0)
					{
						if (yA != yB)
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R1x0_vert;
						}
						else
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R1x0_hor;
						}
					}
					else if (maxRadius == 2 && minRadius == 0)
					{
						if (yA != yB)
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R2x0_vert;
						}
						else
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R2x0_hor;
						}
					}
					else if (maxRadius == 2 && minRadius == 1)
					{
						bombA.ExplosionMix = BoostManager.ExplosionMixType.R2x1_cross;
					}
					else if (maxRadius == 3 && minRadius == 0)
					{
						if (yA != yB)
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R3x0_vert;
						}
						else
						{
							bombA.ExplosionMix = BoostManager.ExplosionMixType.R3x0_hor;
						}
					}
					else if (maxRadius == 3 && minRadius == 1)
					{
						bombA.ExplosionMix = BoostManager.ExplosionMixType.R3x1_cross;
					}
					else if (maxRadius == 3 && minRadius == 2)
					{
						bombA.ExplosionMix = BoostManager.ExplosionMixType.R3x2_diag;
					}
					// Every unequal pair gets the same +2 Energy, whatever mix type was chosen.
					bombA.Energy += 2;
					SessionAssistant.logic.Collect(new CollectItemData
					{
						id = b.id,
						item = b.transform,
						bornPos = b.transform.position,
						objGenerator = (() => MonoSingleton<PoolManager>.Instance.BombCollect_Pool.GetObject().Spawn(null, Vector3.down * 100f).gameObject)
					});
					b.parentSlot.SetChip(a);
					b.HideChip();
					SessionAssistant.EventCount++;
					a.DestroyChip();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears the whole board outward from the pair. Both slots are matched, and after 0.1 s
		/// both chips are collected and destroyed. Then every slot explodes in order of distance
		/// from the pair's midpoint, with short pauses between rings.
		/// </summary>
		protected IEnumerator RainbowMixExposionRoutine(Chip a, Chip b)
		{
			Slot slotA = a.parentSlot.slot;
			Slot slotB = b.parentSlot.slot;
			// Integer division runs before the cast, so the midpoint truncates: slots at x 3 and 4
			// give a centre x of 3.
			Vector2 center = new Vector2((float)((slotA.x + slotB.x) / 2), (float)((slotA.y + slotB.y) / 2));
			List<Slot> slots = new List<Slot>(FieldAssistant.main.allSlots);
			slots.Sort(delegate(Slot sA, Slot sB)
			{
				float sqrDistanceA = Mathf.Pow((float)sA.x - center.x, 2f) + Mathf.Pow((float)sA.y - center.y, 2f);
				float sqrDistanceB = Mathf.Pow((float)sB.x - center.x, 2f) + Mathf.Pow((float)sB.y - center.y, 2f);
				// The centre and the slot coordinates are whole numbers, so both squared distances
				// are integers and the int cast of their difference keeps the ordering exact.
				return (int)(sqrDistanceA - sqrDistanceB);
			});
			// These increments are matched only by the decrements at the routine's end, so the
			// routine has to run to completion to release them.
			SessionAssistant.EventCount++;
			SessionAssistant.main.animate++;
			SessionAssistant.main.matching++;
			AudioAssistant.Shot(Constants.BombCrushSounds[4]);
			MonoSingleton<PoolManager>.Instance.RainbowMixCrushEffect_Pool.GetObject().Spawn(null, slotB.transform.position);
			// The shockwave is centred on the BoostManager's own transform, not on either slot,
			// and reaches 0.6 × the larger field dimension.
			AnimationAssistant.main.Explode(base.transform.position, Mathf.Max(FieldAssistant.fieldWidth, FieldAssistant.fieldHeight) * 0.6f, 20f, 0.3f);
			slotA.ProcessMatch(false, false);
			slotB.ProcessMatch(false, false);
			yield return new WaitForSeconds(0.1f);

			int dest = 1;
			SessionAssistant.logic.Collect(new CollectItemData
			{
				id = 25,
				bornPos = a.transform.position,
				item = a.transform,
				simple = true
			});
			SessionAssistant.logic.Collect(new CollectItemData
			{
				id = 25,
				bornPos = b.transform.position,
				item = b.transform,
				simple = true
			});
			UnityEngine.Object.Destroy(a.gameObject);
			UnityEngine.Object.Destroy(b.gameObject);
			// Pauses 0.03 s each time a slot lies on a larger square ring around slotB (Chebyshev
			// distance) than any slot before it. dest starts at 1, so slots within one cell fire
			// without a pause. A jump from ring 1 to ring 3 pauses once.
			foreach (Slot slot in slots)
			{
				slot.ProcessExplode();
				slot.waitChip = true;
				int max = Mathf.Max(Mathf.Abs(slot.x - slotB.x), Mathf.Abs(slot.y - slotB.y));
				if (max > dest)
				{
					dest = max;
					yield return new WaitForSeconds(0.03f);
				}
			}
			// waitChip is released on all slots only after every slot has exploded.
			foreach (Slot slot2 in slots)
			{
				slot2.waitChip = false;
			}
			yield return new WaitForSeconds(0.3f);
			SessionAssistant.main.animate--;
			SessionAssistant.main.matching--;
			yield break;
		}

		/// <summary>
		/// Returns an int map from Bomb's tables rather than a slot list. A lone bomb gets its own
		/// map, and two equal bombs under radius 3 get the next-larger map. Radii 1/0 and 2/1 get a
		/// mixExplosionMap entry, 3/3 and 3/2 get the one-row array {-1, -1}, and any other pair
		/// gets null.
		/// </summary>
		public static int[,] GetExplosionMapForBomb(Bomb bombA, Bomb bombB = null)
		{
			if (bombB == null)
			{
				return Bomb.explosionMap[bombA.Radius];
			}
			if (bombA.Radius == bombB.Radius)
			{
				if (bombA.Radius >= 3)
				{
					return new int[,]
					{
						{
							-1,
							-1
						}
					};
				}
				return Bomb.explosionMap[Mathf.Min(bombA.Radius + 1, 3)];
			}
			else if (Mathf.Abs(bombA.Radius - bombB.Radius) == 1)
			{
				int maxRadius = Mathf.Max(bombA.Radius, bombB.Radius);
				if (maxRadius == 1)
				{
					return Bomb.mixExplosionMap[0];
				}
				if (maxRadius == 2)
				{
					return Bomb.mixExplosionMap[1];
				}
				if (maxRadius == 3)
				{
					return new int[,]
					{
						{
							-1,
							-1
						}
					};
				}
			}
			return null;
		}

		/// <summary>
		/// Starts the hammer coroutine on the live instance and re-enables the pause button. With
		/// no instance it does nothing.
		/// </summary>
		public static void ApplyHammerBoost(Slot slot)
		{
			if (MonoSingleton<BoostManager>.Instance != null)
			{
				MonoSingleton<BoostManager>.Instance.StartCoroutine(MonoSingleton<BoostManager>.Instance.ApplyHammerBoosterRoutine(slot));
				HUDController.EnablePauseButton();
			}
		}

		/// <summary>
		/// Smashes one slot with the hammer booster. It returns at once if another hammer is
		/// running, if the slot has an obstacle, if it holds a transporter with no chip or an
		/// "Empty" chip, or if it holds an unlocked "Juice" chip. These checks come before the flag
		/// is set, so an early exit never leaves the flag raised.
		/// </summary>
		private IEnumerator ApplyHammerBoosterRoutine(Slot slot)
		{
			if (this._hammerBoosterInProgress)
			{
				yield break;
			}
			if (slot.GetObstacle())
			{
				yield break;
			}
			if (slot.GetTransporter() && (slot.GetChip() == null || slot.GetChip().chipType == "Empty"))
			{
				yield break;
			}
			if (slot.GetChip() && slot.GetChip().chipType == "Juice" && !FieldAssistant.main.IsSlotLocked(slot, false))
			{
				yield break;
			}
			this._hammerBoosterInProgress = true;
			EffectBase ham = MonoSingleton<PoolManager>.Instance.HammerBoosterEffect_Pool.GetObject().Spawn(null, slot.transform.position);
			// The same 0.5 s wait is used before the hit and again before the flag is cleared.
			WaitForSeconds wait = new WaitForSeconds(0.5f);
			yield return wait;

			SessionAssistant.EventCount++;
			if (slot.GetChip() && slot.GetChip().powerup == Chip.PowerupType.Rainbow && !FieldAssistant.main.IsSlotLocked(slot, false))
			{
				// An unlocked Rainbow fires at the most common chip id from 0 to 6. Ties keep the
				// lower id because the comparison is strict, and id 0 is used when no chip is
				// counted.
				int[] counts = new int[7];
				foreach (Chip c in FieldAssistant.main.allChips)
				{
					if (c.id < 7)
					{
						counts[c.id]++;
					}
				}
				int maxInd = 0;
				int maxCount = 0;
				for (int i = 0; i < counts.Length; i++)
				{
					if (counts[i] > maxCount)
					{
						maxCount = counts[i];
						maxInd = i;
					}
				}
				slot.GetChip().GetComponent<Rainbow>().ActivateForChipsById(maxInd);
				MonoSingleton<PoolManager>.Instance.HammerBoosterCrushEffect_Pool.
					GetObject().Spawn(null, slot.transform.position);
				// The hammer is recorded for analytics only when UseBooster reports it as
				// consumed, but it is deselected either way.
				if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
				{
					SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
				}
				MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);
				if (!SessionAssistant.logic.IsFirstMoveMaked)
				{
					SessionAssistant.logic.ProcessFirstMove();
				}
			}
			else if (slot.ProcessBooster(BoosterType.Hammer))
			{
				// When ProcessBooster returns false, nothing is consumed or deselected. The
				// effect, HUD refresh, swap unlock and final wait still run.
				MonoSingleton<PoolManager>.Instance.HammerBoosterCrushEffect_Pool.GetObject().Spawn(null, slot.transform.position);
				if (MonoSingleton<GameController>.Instance.UseBooster(BoosterType.Hammer))
				{
					SessionAssistant.logic.AnalyticsCollector.OnUseBooster(BoosterType.Hammer);
				}
				MonoSingleton<GameController>.Instance.DeselectBooster(BoosterType.Hammer);
				if (!SessionAssistant.logic.IsFirstMoveMaked)
				{
					SessionAssistant.logic.ProcessFirstMove();
				}
			}

			HUDController.RefreshBoosterButtons();
			ControlAssistant.UnlockSwap();
			yield return wait;
			this._hammerBoosterInProgress = false;
			ham.Despawn();
			yield break;
		}

		/// <summary>
		/// Raised from the start of a hammer hit until after its final wait, so a second hammer
		/// started in the meantime exits without effect.
		/// </summary>
		private bool _hammerBoosterInProgress;

		/// <summary>
		/// None is -1, so the named shapes are numbered 0 to 13 in the order listed.
		/// </summary>
		public enum ExplosionMixType
		{
			None = -1,
			R0x0_hor,
			R0x0_vert,
			R1x0_hor,
			R1x0_vert,
			R1x1_rad,
			R2x0_hor,
			R2x0_vert,
			R2x1_cross,
			R2x2_rad,
			R3x0_hor,
			R3x0_vert,
			R3x1_cross,
			R3x2_diag,
			R3x3_rad
		}

		/// <summary>
		/// One slot reached by an explosion and its distance from the centre in cells. Radial and
		/// diagonal entries use Euclidean distance; line entries use the row or column gap.
		/// </summary>
		public struct SlotDistance
		{
			public Slot slot;

			public float distance;
		}
	}
}
