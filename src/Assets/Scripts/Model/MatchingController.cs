/*
 * Resolves matches on the grid as a per-frame state machine. Update notices grid changes by
 * comparing its saved world version with gridModel.WorldVersion. It then marks lines of matching
 * items, destroys them with scoring and special-item creation, lets triggered effects mark more
 * cells, waits out short pauses and refills emptied columns until nothing more matches.
 * Destruction runs in two passes that share the cells' flags: DestroyItems removes freshly matched
 * Destroy cells, effects flag other cells MarkedByEffect, and ConvertMarkedByEffect turns those
 * into Destroy for the next DestroyMarkedGems. The triggeredEffect field, set by MarkItem during a
 * pass, decides whether Update waits in WaitTriggerPause with falling locked or goes on to
 * WaitAfterDestroy.
 */
using Assets.Scripts.Helper;
using Assets.Scripts.Runtime;
using GameModel;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = Assets.Scripts.Helper.Rnd;

namespace Assets.Scripts.Model
{
	public class MatchingController
	{
		/// <summary>
		/// Pause after a cascade settles with no new match, before the controller returns to Idle;
		/// DisablePause makes it zero.
		/// </summary>
		private const float ComboPauseDuration = 0.5f;
		/// <summary>
		/// Delay between an effect marking cells and those cells being destroyed, while item
		/// falling stays locked.
		/// </summary>
		private const float TriggerPauseDuration = 0.25f;
		/// <summary>
		/// A horizontal or vertical run whose ComboLevel reaches this value becomes a special item
		/// instead of being flood-destroyed.
		/// </summary>
		private const int LineCombo = 4;
		public bool DisablePause;

		private readonly BaseParticleSystemPool destroyEffectPool;
		private readonly PlayGameContext context;
		private readonly GridModel gridModel;
		private readonly CellDescriptor[][] cells;
		private MatchingPhase phase;
		/// <summary>
		/// Last gridModel.WorldVersion this controller acted on; phases that need a grid change
		/// wait while the two are equal.
		/// </summary>
		private long worldVersion;
		private int continuosMatches;
		private int applauseLevel;
		private bool internalHoles;
		private float comboPauseTime;
		/// <summary>
		/// Delay offset for the next effect sound within the current destruction pass; see
		/// PlaySound.
		/// </summary>
		private float effectSoundTime;
		/// <summary>
		/// Set by MarkItem when an effect flags another cell and cleared at the start of each
		/// destruction pass, so after a pass it tells whether a chain is pending.
		/// </summary>
		private bool triggeredEffect;
		private float triggerPauseTime;
		private float waitAfterDestroyTime;

		public MatchingController(PlayGameContext context, CellDescriptor[][] cells)
		{
			this.context = context;
			gridModel = context.GridModel;
			this.cells = cells;
			destroyEffectPool = context.DestroyEffectPool;
			destroyEffectPool.CheckPoolSize();
			phase = MatchingPhase.Idle;
		}

		private GameData GameData => context.Player.CurrentGame;

		public void Update(float deltaTime)
		{
			switch (phase)
			{
				case MatchingPhase.Idle:
					// Idle does nothing until the grid's version moves past the one recorded here.
					if (worldVersion == gridModel.WorldVersion)
					{
						return;
					}

					gridModel.OnBusy();
					continuosMatches = 0;
					applauseLevel = 0;

					// Flags left from an earlier pass are destroyed before any new match is
					// searched.
					if (HasMarkedGems())
					{
						ProcessMarkedGemsState();
					}
					else if (MarkAndDestroy())
					{
						// The same transition appears in three phases: with a triggered effect the
						// fall lock holds through the 0.25 s trigger pause, otherwise items fall
						// during the 0.4 s wait.
						triggerPauseTime = TriggerPauseDuration;
						waitAfterDestroyTime = 0.4f;
						phase = triggeredEffect ? MatchingPhase.WaitTriggerPause : MatchingPhase.WaitAfterDestroy;
						gridModel.ItemFallLocked = triggeredEffect;
						worldVersion = gridModel.WorldVersion;
					}
					else if (gridModel.RestoredFlag)
					{
						// A restored grid has no match to destroy; with internal holes it goes
						// through the normal refill wait, otherwise every empty column is refilled
						// at once.
						gridModel.RestoredFlag = false;
						internalHoles = gridModel.CheckInternalHoles();
						phase = internalHoles? MatchingPhase.WaitAfterDestroy : MatchingPhase.WaitCreatedGems;

						if (phase == MatchingPhase.WaitCreatedGems)
						{
							CreateItems(true);
						}

						worldVersion = gridModel.WorldVersion;
					}
					else
					{
						// Nothing to do: the grid is reported ready and the version recorded, so
						// Idle stays quiet until the next change.
						gridModel.OnReady();
						worldVersion = gridModel.WorldVersion;
					}

					break;
				case MatchingPhase.WaitTriggerPause:
					triggerPauseTime -= deltaTime;
					// When the pause ends, the MarkedByEffect cells already converted to Destroy
					// are removed.
					if (triggerPauseTime <= 0f)
					{
						ProcessMarkedGemsState();
					}

					break;
				case MatchingPhase.WaitAfterDestroy:
					if (waitAfterDestroyTime > 0f)
					{
						waitAfterDestroyTime -= deltaTime;
						break;
					}

					// Runs every frame after the wait; columns with no empty top cells get
					// nothing.
					CreateItems(false);

					// && binds tighter than ||: stay while items are still moving, or while
					// internal holes remain and the grid has not changed since they were found.
					if (worldVersion == gridModel.WorldVersion && internalHoles || !gridModel.AllItemsReady)
						break;

					if (HasMarkedGems())
						ProcessMarkedGemsState();
					else
					{
						internalHoles = gridModel.CheckInternalHoles();
						if (internalHoles)
						{
							// Holes remain, so wait for the next grid change before checking
							// again.
							worldVersion = gridModel.WorldVersion;
						}
						else
						{
							// Recording the version and then incrementing WorldVersion makes them
							// differ, so WaitCreatedGems proceeds as soon as AllItemsReady holds
							// instead of waiting for another change.
							phase = MatchingPhase.WaitCreatedGems;
							worldVersion = gridModel.WorldVersion;
							gridModel.WorldVersion++;
						}
					}

					break;
				case MatchingPhase.WaitCreatedGems:
					// Waits until the new items have landed.
					if (worldVersion == gridModel.WorldVersion || !gridModel.AllItemsReady)
						return;

					if (HasMarkedGems())
						ProcessMarkedGemsState();
					else if (MarkAndDestroy())
					{
						triggerPauseTime = TriggerPauseDuration;
						waitAfterDestroyTime = 0.4f;
						phase = triggeredEffect ? MatchingPhase.WaitTriggerPause : MatchingPhase.WaitAfterDestroy;
						gridModel.ItemFallLocked = triggeredEffect;
						worldVersion = gridModel.WorldVersion;
					}
					else
					{
						// No match after the refill: start the combo pause, during which a late
						// grid change can still produce a match.
						phase = MatchingPhase.ComboPause;
						comboPauseTime = DisablePause? 0 : ComboPauseDuration;
						worldVersion = gridModel.WorldVersion;
					}

					break;
				case MatchingPhase.ComboPause:
					// The pause counts down only while nothing changes or items are moving; once
					// the grid changes with all items ready, matches are checked early.
					if (comboPauseTime > 0f && (worldVersion == gridModel.WorldVersion || !gridModel.AllItemsReady))
					{
						comboPauseTime -= deltaTime;
						break;
					}

					if (HasMarkedGems())
					{
						ProcessMarkedGemsState();
					}
					else if (MarkAndDestroy())
					{
						triggerPauseTime = TriggerPauseDuration;
						waitAfterDestroyTime = 0.4f;
						phase = triggeredEffect ? MatchingPhase.WaitTriggerPause : MatchingPhase.WaitAfterDestroy;
						gridModel.ItemFallLocked = triggeredEffect;
						worldVersion = gridModel.WorldVersion;
					}
					else if (comboPauseTime <= 0f)
					{
						// Pause over and nothing matched, so the cascade ends.
						phase = MatchingPhase.Idle;
						gridModel.OnReady();
						worldVersion = gridModel.WorldVersion;
					}
					else
					{
						// The grid changed but matched nothing, so keep counting down from the new
						// version.
						comboPauseTime -= deltaTime;
						worldVersion = gridModel.WorldVersion;
					}

					break;
			}
		}

		/// <summary>
		/// Destroys flagged cells and picks the next wait from whether that pass triggered effects;
		/// a triggered pass returns here through WaitTriggerPause to remove the newly marked cells.
		/// </summary>
		private void ProcessMarkedGemsState()
		{
			DestroyMarkedGems();
			if (triggeredEffect)
			{
				triggerPauseTime = TriggerPauseDuration;
				phase = MatchingPhase.WaitTriggerPause;
				gridModel.ItemFallLocked = true;
			}
			else
			{
				waitAfterDestroyTime = 0.4f;
				phase = MatchingPhase.WaitAfterDestroy;
				gridModel.ItemFallLocked = false;
			}
		}

		/// <summary>
		/// Fills, per column, the unbroken run of None cells starting at y = 0 with item types
		/// drawn from context.ItemTypes; a None cell below the first non-None cell is not filled
		/// here.
		/// </summary>
		private void CreateItems(bool fullRespawn)
		{
			for (var x = 0; x < GridModel.Size; x++)
			{
				var emptySpaces = 0;

				for (var y = 0; y < GridModel.Size; y++)
				{
					if (cells[y][x].CellType != CellType.None)
						break;
					emptySpaces++;
				}

				for (var y = 0; y < GridModel.Size; y++)
				{
					if (cells[y][x].CellType != CellType.None)
						break;

					var startingHeight = (GridModel.Size - y) * 0.2f;

					var nextFallDelay = gridModel.GetNextFallDelay(x, y);
					// Without full respawn the delay is minus startingHeight plus the grid's next
					// fall delay when that is positive, else plus (emptySpaces - y - 1) * 0.06:
					// for three empty cells, y = 0, 1, 2 add 0.12, 0.06 and 0.
					var fallDelay = fullRespawn
						? 0.1f
						: nextFallDelay > 0
							? -startingHeight + nextFallDelay
							: -startingHeight + (emptySpaces - y - 1) * 0.06f;

					var cellType = context.ItemTypes[Random.Range(0, context.ItemTypes.Count)];
					gridModel.CreateItem(cellType, x, y, fallDelay, false);
				}
			}
		}

		/// <summary>
		/// DestroyItems runs even when nothing matched, which resets triggeredEffect and the hint
		/// before the caller reads triggeredEffect; counters, sound and the WorldVersion bump
		/// happen only on a match.
		/// </summary>
		private bool MarkAndDestroy()
		{
			var result = MarkGems();
			DestroyItems();
			if (!result)
				return false;
			gridModel.WorldVersion++;
			continuosMatches++;
			applauseLevel++;
			Sounds.PlaySound(context.GameStyleSpecific.ItemWipeSound);
			internalHoles = gridModel.CheckInternalHoles();
			return true;
		}

		/// <summary>
		/// Flags each cell for which gridModel.CheckNeighbors reports a match; existing Destroy
		/// flags are kept, and the result is true only if this call flagged a cell.
		/// </summary>
		private bool MarkGems()
		{
			var result = false;

			for (var y = 0; y < GridModel.Size; y++)
			{
				var row = cells[y];
				for (var x = 0; x < GridModel.Size; x++)
				{
					if (!gridModel.CheckNeighbors(x, y, row[x].CellType, true, true))
						continue;
					result = true;
					row[x].Flags |= CellFlags.Destroy;
				}
			}

			return result;
		}

		/// <summary>
		/// scoreCount is cumulative over the whole pass, starting from the pattern total, so each
		/// later group passed to AddScore scores more than it would alone.
		/// </summary>
		private void DestroyItems()
		{
			context.MovementDetector.ResetHint();
			effectSoundTime = 0f;
			triggeredEffect = false;
			var scoreCount = DestroyPatterns();

			for (var y = 0; y < GridModel.Size; y++)
			{
				var row = cells[y];
				for (var x = 0; x < GridModel.Size; x++)
				{
					var cellType = row[x].CellType;
					var flags = row[x].Flags;
					if ((flags & CellFlags.Destroy) != CellFlags.Destroy || !cellType.IsItem())
						continue;

					CountItemsResult resultH = gridModel.CountAdjHorizontal(x, y, cellType, true, true);
					CountItemsResult resultV = gridModel.CountAdjVertical(x, y, cellType, true, true);

					// The special is made along the longer run, ties going horizontal, and is
					// scored by that run's ComboLevel.
					if (resultH.ComboLevel >= LineCombo || resultV.ComboLevel >= LineCombo)
					{
						Vector3 positionSum = resultH.ComboLevel >= resultV.ComboLevel
							? gridModel.GenerateSpecialHorizontal(y, resultH)
							: gridModel.GenerateSpecialVertical(x, resultV);
						scoreCount += resultH.ComboLevel >= resultV.ComboLevel ? resultH.ComboLevel : resultV.ComboLevel;
						AddScore(scoreCount, positionSum);
						continue;
					}

					var count = 0;
					var sumPositions = Vector3.zero;
					// Destroys the connected Destroy-flagged group of this type; count stays 0
					// when the first cell is busy, blocked or Hyper, hence the division guard.
					DestroyItems(cells[y][x].CellType, x, y, ref sumPositions, ref count);

					scoreCount += count;
					AddScore(scoreCount, sumPositions / (count == 0 ? 1 : count));
				}
			}

			// Effects fired during this pass left MarkedByEffect cells, which become Destroy here
			// for the next pass.
			ConvertMarkedByEffect();
		}

		/// <summary>
		/// Runs before line and group destruction so pattern shapes get their special item first;
		/// each hit adds its Pattern length to the running count.
		/// </summary>
		private int DestroyPatterns()
		{
			int scoreCount = 0;

			for (var y = 0; y < GridModel.Size; y++)
			{
				var row = cells[y];
				for (var x = 0; x < GridModel.Size; x++)
				{
					var cellType = row[x].CellType;
					var flags = row[x].Flags;
					if ((flags & CellFlags.Destroy) != CellFlags.Destroy || !cellType.IsItem())
						continue;

					PatternResult result = gridModel.CheckPatterns(x, y);
					if (!result.Result) continue;
					scoreCount += result.Pattern.Length;
					AddScore(scoreCount, gridModel.GenerateSpecialPattern(x, y, result));
				}
			}

			return scoreCount;
		}

		/// <summary>
		/// Score is max(1, c - 1) * 100 plus (c - 3) * 100 above three: c = 1 gives 100, c = 3
		/// gives 200, c = 5 gives 400 + 200 = 600; coins are score / 100, so 6 for c = 5.
		/// </summary>
		private void AddScore(int cumulativeCount, Vector3 position)
		{
			var score = Mathf.Max(1, cumulativeCount - 1) * 100;
			if (cumulativeCount > 3) score += (cumulativeCount - 3) * 100;
			GameData.Score += score;
			GameData.Coins += score / 100;
		}

		private void ConvertMarkedByEffect()
		{
			// A no-op unless triggeredEffect is set.
			for (var y = 0; y < GridModel.Size && triggeredEffect; y++)
			{
				var row = cells[y];
				for (var x = 0; x < GridModel.Size; x++)
				{
					if ((row[x].Flags & CellFlags.MarkedByEffect) != CellFlags.MarkedByEffect)
						continue;

					row[x].Flags &= ~(CellFlags.MarkedByEffect);
					row[x].Flags |= CellFlags.Destroy | CellFlags.DestroyedByEffect;
				}
			}
		}

		/// <summary>
		/// Each phase that looks for new matches checks this first.
		/// </summary>
		private bool HasMarkedGems()
		{
			for (int y = 0; y < GridModel.Size; y++)
			{
				var row = cells[y];
				for (int x = 0; x < GridModel.Size; x++)
				{
					if ((row[x].Flags & CellFlags.Destroy) == CellFlags.Destroy)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Destroys every Destroy-flagged cell one by one, without the grouping, special creation
		/// or per-group scoring of DestroyItems, and scores the whole pass once by its count. It
		/// clears only the hint coordinates, not the hint timer.
		/// </summary>
		private void DestroyMarkedGems()
		{
			context.MovementDetector.HintX = -1;
			context.MovementDetector.HintY = -1;
			effectSoundTime = 0f;
			triggeredEffect = false;

			Vector3 positionSum = Vector3.zero;
			int count = 0;

			for (var y = 0; y < GridModel.Size; y++)
			{
				var row = cells[y];
				for (var x = 0; x < GridModel.Size; x++)
				{
					var cellDescriptor = row[x];

					if ((cellDescriptor.Flags & CellFlags.Destroy) != CellFlags.Destroy)
						continue;

					DestroyItem(x, y, ref positionSum, ref count);
				}
			}

			internalHoles = gridModel.CheckInternalHoles();

			// Nothing was destroyed, so WorldVersion stays and no score is added.
			if (count == 0)
			{
				return;
			}

			gridModel.WorldVersion++;
			if (triggeredEffect)
			{
				continuosMatches++;
			}
			AddScore(count, positionSum / (count == 0 ? 1 : count));
			ConvertMarkedByEffect();
		}

		/// <summary>
		/// Flood fill over same-type Destroy cells in four directions. DestroyItem deactivates each
		/// cell and clears its item, so no cell is visited twice; the fill stops at a busy or
		/// blocked cell that DestroyItem leaves. Recursion depth can reach the group size.
		/// </summary>
		private void DestroyItems(CellType cellType, int x, int y, ref Vector3 sumPositions, ref int count)
		{
			if (cells[y][x].CellType != cellType || (cells[y][x].Flags & CellFlags.Destroy) != CellFlags.Destroy ||
				cells[y][x].EffectType == EffectType.Hyper)
			{
				return;
			}

			var destroyed = count;
			DestroyItem(x, y, ref sumPositions, ref count);
			if (count == destroyed)
				return;

			if (x > 0)
				DestroyItems(cellType, x - 1, y, ref sumPositions, ref count);

			if (x < GridModel.Size - 1)
				DestroyItems(cellType, x + 1, y, ref sumPositions, ref count);

			if (y > 0)
				DestroyItems(cellType, x, y - 1, ref sumPositions, ref count);

			if (y < GridModel.Size - 1)
				DestroyItems(cellType, x, y + 1, ref sumPositions, ref count);
		}

		/// <summary>
		/// Adds the cell's local position and 1 to the caller's sums only when it destroys the
		/// cell; non-items, busy items and Blocked cells are left untouched.
		/// </summary>
		private void DestroyItem(int x, int y, ref Vector3 sumPositions, ref int count)
		{
			if (!cells[y][x].CellType.IsItem())
			{
				return;
			}

			var itemController = cells[y][x].ItemController;
			var flags = cells[y][x].Flags;

			if (itemController.IsBusy||
				(flags & CellFlags.Blocked) == CellFlags.Blocked)
			{
				return;
			}

			sumPositions += cells[y][x].CellTransform.localPosition;
			count++;
			itemController.Deactivate();

			var effectType = cells[y][x].EffectType;

			// RandomGrouping is replaced by a type drawn with Rnd.Range between 1 and its own
			// value, and the drawn type picks the effect.
			if (effectType == EffectType.RandomGrouping)
			{
				effectType = (EffectType) Random.Range(1, (int) EffectType.RandomGrouping);
			}

			// Hyper items are destroyed like plain ones and only add a sound; cells flagged
			// DestroyedByEffect are destroyed as magic.
			if (effectType != EffectType.None && effectType != EffectType.Hyper)
			{
				DestroyItemWithEffect(x, y, effectType);
			}
			else
			{
				DestroyItemNoEffect(x, y, (flags & CellFlags.DestroyedByEffect) != 0);
			}

			if (effectType == EffectType.Hyper)
			{
				PlaySound(context.GameStyleSpecific.HyperEffectSound, 1);
			}
		}

		/// <summary>
		/// UnlockByMagic runs for every cell an effect reaches, even one then skipped; only free,
		/// unflagged, non-Hyper items get MarkedByEffect and set triggeredEffect.
		/// </summary>
		private void MarkItem(int x, int y)
		{
			gridModel.UnlockByMagic(x, y);

			if (!cells[y][x].CellType.IsItem() ||
				cells[y][x].ItemController.IsBusy ||
				(cells[y][x].Flags & (CellFlags.Destroy | CellFlags.Blocked)) != 0)
			{
				return;
			}

			if (cells[y][x].EffectType == EffectType.Hyper)
			{
				return;
			}

			cells[y][x].Flags |= CellFlags.MarkedByEffect;
			triggeredEffect = true;
		}

		/// <summary>
		/// The item is always consumed as magic, and its colour is looked up by the value
		/// ConsumeAndDestroyItem returns. Each effect destroys only this cell and marks the others;
		/// None and Hyper never reach here from DestroyItem.
		/// </summary>
		private void DestroyItemWithEffect(int x, int y, EffectType effectType)
		{
			Color itemColor = context.MapColors[gridModel.ConsumeAndDestroyItem(x, y, true)];
			destroyEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GridModel.GetPosition(x, y), itemColor);

			switch (effectType)
			{
				case EffectType.Horizontal:
					DoEffectHorizontal(x, y, true);
					break;

				case EffectType.Vertical:
					DoEffectVertical(x, y, true);
					break;

				case EffectType.Crosshair:
					DoEffectHorizontal(x, y, true);
					DoEffectVertical(x, y, true);
					break;

				case EffectType.Grouping:
					DoEffectNineCells(x, y, true);
					break;
				default:
					Debug.LogError("Bad effect type: " + effectType);
					break;
			}
		}

		private void DoEffectVertical(int x, int y, bool sound)
		{
			float width = GridModel.GetPosition(x, y).x;
			GameObject parent = context.MenuBinding.PlayFieldRoot;
			// Two effect instances at y = 5.9 and -5.9 in this cell's column.
			context.VerticalEffectPool.SafeActivate(parent, new Vector3(width, 5.9f));
			context.VerticalEffectPool.SafeActivate(parent, new Vector3(width, -5.9f));

			if (sound)
			{
				PlaySound(context.GameStyleSpecific.VerticalEffectSound, 1);
			}

			for (var i = 0; i < GridModel.Size; i++)
			{
				if (i == y)
					continue;
				MarkItem(x, i);
			}
		}

		private void DoEffectHorizontal(int x, int y, bool sound)
		{
			float height = GridModel.GetPosition(x, y).y;
			context.HorizontalEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, new Vector3(0f, height));

			if (sound)
			{
				PlaySound(context.GameStyleSpecific.HorizontalEffectSound, 1);
			}

			for (var i = 0; i < GridModel.Size; i++)
			{
				if (i == x) continue;
				MarkItem(i, y);
			}
		}

		private void DoEffectNineCells(int x, int y, bool sound)
		{
			context.ExplosionEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GridModel.GetPosition(x, y));
			if (sound)
			{
				PlaySound(context.GameStyleSpecific.ExplosionEffectSound, 1);
			}

			// Bounds are clamped, so a corner cell marks 3 neighbours and an edge cell 5 instead
			// of 8.
			int minRow = Mathf.Max(0, y - 1);
			int maxRow = Mathf.Min(y + 1, GridModel.Size - 1);
			int minCol = Mathf.Max(0, x - 1);
			int maxCol = Mathf.Min(x + 1, GridModel.Size - 1);

			for (var i = minRow; i <= maxRow; i++)
			{
				for (var j = minCol; j <= maxCol; j++)
				{
					if (j == x && i == y) continue;

					MarkItem(j, i);
				}
			}
		}

		/// <summary>
		/// Each call schedules count plays starting at effectSoundTime, 0.1 s apart, then moves
		/// effectSoundTime on by 0.2 s; three effects in one pass sound at 0, 0.2 and 0.4 s.
		/// </summary>
		private void PlaySound(string sound, int count = 1)
		{
			if (sound == null || sound.Length == 0)
				return;

			for (int i = 0; i < count; i++)
			{
				context.LocalCoroutineRunner.RunCoroutine(PlaySound(sound, effectSoundTime + i * 0.1f));
			}

			effectSoundTime += 0.2f;
		}

		private static System.Collections.IEnumerator PlaySound(string sound, float delay)
		{
			yield return new WaitForSeconds(delay);
			Sounds.PlaySound(sound);
		}

		private void DestroyItemNoEffect(int x, int y, bool magic)
		{
			Color itemColor = context.MapColors[gridModel.ConsumeAndDestroyItem(x, y, magic)];
			destroyEffectPool.SafeActivate(context.MenuBinding.PlayFieldRoot, GridModel.GetPosition(x, y), itemColor);
		}
	}
}
