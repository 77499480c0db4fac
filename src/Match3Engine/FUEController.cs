/*
 * Drives scripted first-play tutorials on the match-3 field. A static entry point reads persistent
 * scheduled-FUE flags and the level number to decide which tutorial components to add to the
 * session object, and subclasses supply the step sequence through TutorRoutine. Each step routine
 * loads a FUEStepFieldState asset, picks target slots, dims the screen with a tweened mask, slides
 * in a text popup and may place arrow or hand images. It then waits for a click, a move or a
 * booster action and cleans up. The last popup, the last mask and every prefab instance are
 * tracked in private fields, so OnDestroy can remove them even when a tutorial is stopped midway.
 * Finishing clears the level's flag and saves storage, and the static currFUEInstance points at
 * whichever controller or sequence is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using DG.Tweening;
using Match3Engine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Match3Engine {
    /// <summary>
    /// Abstract base: subclasses implement TutorRoutine as a coroutine and compose it from the
    /// protected step routines below. StartTutor runs it, and FinishTutor or StopTutor end it.
    /// </summary>
    public abstract class FUEController : MonoBehaviour {
        #region Support_objects
        /// <summary>
        /// Resources path prefix that LoadFUEStepData puts before the step asset name, so
        /// "FUE_Level9b" loads "UI/Match3/FUE/FUE_Level9b".
        /// </summary>
        const string DATA_FOLDER = "UI/Match3/FUE/";
        /// <summary>
        /// Screen distance between slot centers at which tutorial images are drawn at scale 1.
        /// CalcScaleForSlot divides by it, so slots 90 px apart give scale 1 and 135 px apart give
        /// 1.5.
        /// </summary>
        const float SLOT_IMG_REF_SIZE = 90.0f;

        #region FUE_Versions
        /// <summary>
        /// Storage ids for tutorials that are not tied to one level number; level-bound ids come
        /// from GetFUEIdForLevel instead.
        /// </summary>
        protected const string DEPTH_BOMB_FUE = "match3_fue_depthbomb";
        protected const string MEGA_BOMB_FUE = "match3_fue_megabomb";
        protected const string BOOST_PANEL_FUE = "match3_fue_boostpanel";
        /// <summary>
        /// Marks that the schedule migration in TryStartTutor has run; while this id is
        /// unscheduled, that migration runs on every call.
        /// </summary>
        protected const string VERSION4_FUE = "match3_fue_v4";
        #endregion

        /// <summary>
        /// Wraps a field slot and caches its screen point, world position and collider. The last
        /// known values still come back after the slot is gone; if it was never set, they are zero
        /// vectors and null.
        /// </summary>
        public class SceneSlot {
            private Slot slot;
            private Vector3 slotWorldPosition;
            private Vector3 slotPosition;
            private Collider2D collider;

            public SceneSlot(Slot _slot) {
                slot = _slot;
            }

            public SceneSlot() {

            }

            public Slot Slot {
                get {
                    return slot;
                }

                set {
                    slot = value;
                }
            }

            /// <summary>
            /// Despite the name, returns the field camera's screen-space point for the slot,
            /// recomputed on each read while the slot exists.
            /// </summary>
            public Vector3 SlotWorldPosition {
                get {
                    if (slot) {
                        slotWorldPosition = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(slot.transform.position);
                    }
                    return slotWorldPosition;
                }
            }

            /// <summary>
            /// World position of the slot, cached the same way as SlotWorldPosition.
            /// </summary>
            public Vector3 SlotPosition {
                get {
                    if (slot) {
                        slotPosition = slot.transform.position;
                    }
                    return slotPosition;
                }
            }


            /// <summary>
            /// Fetched once and cached; it is fetched again only when the cached collider is
            /// missing and the slot exists.
            /// </summary>
            public Collider2D Collider {
                get {
                    if (!collider && slot) {
                        collider = slot.GetComponent<Collider2D>();
                    }
                    return collider;
                }
            }
        }

        #endregion

        #region Preset_variables
        /// <summary>
        /// Factories for tutorials keyed by name rather than level. Each adds its controller
        /// component to the given GameObject, and TryStartTutor picks among them by the scheduled
        /// flags.
        /// </summary>
        public static Dictionary<string, Func<GameObject, FUEController>> otherFUEs = new Dictionary<string, Func<GameObject, FUEController>> {
            { "TimeLevel", go => go.AddComponent<TimeLevelFUEController>() },
            { "DepthBombTutor", go => go.AddComponent<Level200FUEController>() },
            { "MegaBombTutor", go => go.AddComponent<Level300FUEController>() },
            { "BoosterPanel", go => go.AddComponent<Level21FUEController>() },
        };

        /// <summary>
        /// Maps a level number to its tutorial factory. The keys also drive GetNextFUELevel and
        /// ScheduleAllNextFUEs, so adding a level here makes it a target of next-level scheduling
        /// too.
        /// </summary>
        public static Dictionary<int, Func<GameObject, FUEController>> levelFUEs = new Dictionary<int, Func<GameObject, FUEController>> {
            { 1,      go => go.AddComponent<Level1FUEController>()     },
            { 2,       go => go.AddComponent<Level2FUEController>()      },
            { 3,       go => go.AddComponent<Level3FUEController>()      },
            { 5,       go => go.AddComponent<Level5FUEController>()      },
            { 7,       go => go.AddComponent<Level7FUEController>()      },
            { 9,       go => go.AddComponent<Level9FUEController>()      },
            { 11,       go => go.AddComponent<Level11FUEController>()      },
            { 14,       go => go.AddComponent<Level14FUEController>()      },
            { 16,       go => go.AddComponent<Level16FUEController>()      },
            { 19,       go => go.AddComponent<Level19FUEController>()      },
            { 23,       go => go.AddComponent<Level23FUEController>()      },
            { 27,       go => go.AddComponent<Level27FUEController>()      },
            { 38,      go => go.AddComponent<Level38FUEController>()      },
            { 48,      go => go.AddComponent<Level48FUEController>()      },
            { 60,      go => go.AddComponent<Level60FUEController>()       },
            { 70,      go => go.AddComponent<Level70FUEController>()       },
            { 85,      go => go.AddComponent<Level85FUEController>()       },
            { 103,      go => go.AddComponent<Level103FUEController>()       },
            { 106,      go => go.AddComponent<Level106FUEController>()       },
            { 123,      go => go.AddComponent<Level123FUEController>()       },
            { 141,      go => go.AddComponent<Level141FUEController>()       },
            { 161,      go => go.AddComponent<Level161FUEController>()       },
            { 191,      go => go.AddComponent<Level191FUEController>()       },
        };
        #endregion

        /// <summary>
        /// Level passed to StartTutor. FinishTutor clears this level's flag, and TryStartTutor
        /// compares it to avoid recreating a time-level tutorial for the same level.
        /// </summary>
        protected int currLevel;
        /// <summary>
        /// Last popup shown. OnDestroy closes it, together with the last mask and every instance in
        /// _createdObjects, so an interrupted tutorial leaves nothing behind.
        /// </summary>
        UIBaseWindow _currPopup;
        UIImageMaskController _currMask;
        List<GameObject> _createdObjects;
        /// <summary>
        /// Slot colliders captured by DisableSlotColliders and EnableSlotColliders; the array is
        /// refreshed when the first slot's collider no longer matches its first entry.
        /// </summary>
        Collider2D[] _cachedColliders;

        #region Scene_variables
        /// <summary>
        /// Step asset loaded by SetFUEData. Each step routine reloads it, so it reflects the
        /// current step.
        /// </summary>
        protected FUEStepFieldState data;
        /// <summary>
        /// Slots from data.availSlotsPos that exist on the field; positions with no slot are
        /// dropped.
        /// </summary>
        protected List<SceneSlot> availSlots;

        protected SceneSlot centerSlot;
        protected SceneSlot nearSlot;

        /// <summary>
        /// Instances for the current step. SetSceneDefault destroys swapImage, showImage and
        /// showImageList, while handImage stays until OnDestroy.
        /// </summary>
        protected GameObject swapImage;
        protected GameObject showImage;
        protected GameObject handImage;

        /// <summary>
        /// Set by the step routines from ShowPopup and CreateMask. SetShowImage reads popup, so it
        /// must run after ShowPopup.
        /// </summary>
        protected UIMatch3FUEWindow popup;
        protected UIImageMaskController mask;
        protected List<GameObject> showImageList;
        #endregion

        #region Other
        /// <summary>
        /// Controller started by TryStartTutor. StopTutor clears it, and so does OnDestroy of that
        /// same instance.
        /// </summary>
        public static FUEController currFUEInstance { get; protected set; }
        /// <summary>
        /// Set by FinishTutor and by the parameterless SetSceneDefault.
        /// </summary>
        public bool IsFinished { get; protected set; }
        #endregion

        #region Script_executions
        /// <summary>
        /// Runs when a level starts. The first block migrates and seeds schedule flags. The second
        /// collects every tutorial to show now, in the order time level, booster panel, depth bomb,
        /// mega bomb, then the level's own, and starts one directly or several through a
        /// FUESequenceController.
        /// </summary>
        public static bool TryStartTutor(int levelNum) {
            // True when a tutorial was started.
            if (SessionAssistant.main == null || SessionAssistant.logic == null || levelNum <= 0) {
                // With no session, no logic or a non-positive level, nothing is scheduled or
                // started.
                return false;
            }

            // FUE v4
            if (!IsFUEScheduled(VERSION4_FUE)) {
                // The older flag ids are dropped while the v4 marker is missing.
                ClearScheduledFUE("match3_fue");
                ClearScheduledFUE("match3_fue_v2");
                ClearScheduledFUE("match3_fue_v3");

                // Copied into a list so Find can be used. The minimum levels of both bomb boosters
                // decide which tutorials the player has already passed.
                var boosterSettings = new List<GameSettings.BoosterSettings>(ResourceManager.GetGameSettings().boosterSettings);
                var megaBombSettings = boosterSettings.Find(x => x.type == BoosterType.MegaBomb);
                var depthBombSettings = boosterSettings.Find(x => x.type == BoosterType.DepthBomb);

                // Example: level 4 is not a key, so the else branch schedules the next key after
                // 4. For a key not yet scheduled, the level itself is scheduled when it equals a
                // bomb booster's minimum level, or when a later key exists that is not scheduled
                // yet.
                if (levelFUEs.ContainsKey(levelNum) == true) {
                    if (IsFUEScheduled(levelNum) == false) {
                        if (levelNum == depthBombSettings.minMatch3Level || levelNum == megaBombSettings.minMatch3Level) {
                            TryScheduleFUE(levelNum);
                        } else {
                            int nextFUELevel = GetNextFUELevel(levelNum);
                            if (nextFUELevel > 0 && IsFUEScheduled(nextFUELevel) == false) {
                                TryScheduleFUE(levelNum);
                            }
                        }
                    }
                } else {
                    ScheduleNextFUE(levelNum);
                }

                // Players already past a booster's minimum level are queued to see its tutorial.
                if (levelNum > depthBombSettings.minMatch3Level) {
                    TryScheduleFUE(DEPTH_BOMB_FUE);
                }

                if (levelNum > megaBombSettings.minMatch3Level) {
                    TryScheduleFUE(MEGA_BOMB_FUE);
                }

                // Marks the migration done and persists all flags at once.
                TryScheduleFUE(VERSION4_FUE);

                MonoSingleton<StorageController>.Instance.SaveAll(true);
            }

            // A time-level tutorial left from an earlier run is kept only when it belongs to this
            // same level; otherwise it is destroyed and a fresh one is queued.
            TimeLevelFUEController timeLevelFUE = SessionAssistant.main.GetComponent<TimeLevelFUEController>();
            List<Func<GameObject, FUEController>> fueInits = new List<Func<GameObject, FUEController>>();

            bool addTimeLevelFUE = SessionAssistant.logic.IsTimerSession && (timeLevelFUE == null || timeLevelFUE.currLevel != levelNum);

            // A level tutorial shows only while its flag is still scheduled. FinishTutor clears
            // that flag, so a finished tutorial does not repeat.
            bool addLevelFUE = levelFUEs.ContainsKey(levelNum) && IsFUEScheduled(levelNum);

            if (addTimeLevelFUE && timeLevelFUE != null) {
                UnityEngine.Object.Destroy(timeLevelFUE);
            }

            if (addTimeLevelFUE) {
                fueInits.Add(otherFUEs["TimeLevel"]);
            }

            if (IsFUEScheduled(BOOST_PANEL_FUE)) {
                fueInits.Add(otherFUEs["BoosterPanel"]);
            }

            if (IsFUEScheduled(DEPTH_BOMB_FUE)) {
                fueInits.Add(otherFUEs["DepthBombTutor"]);
            }

            if (IsFUEScheduled(MEGA_BOMB_FUE)) {
                fueInits.Add(otherFUEs["MegaBombTutor"]);
            }

            if (addLevelFUE) {
                // The following key's flag is set before this tutorial runs, so the next one is
                // waiting even if this one is never finished. With the listed keys, starting level
                // 5 schedules level 7.
                ScheduleNextFUE(levelNum);
                fueInits.Add(levelFUEs[levelNum]);
            }

            // One entry is attached directly, and two or more go to a FUESequenceController as a
            // factory list. With zero entries nothing starts and the method returns false.
            if (fueInits.Count == 1) {
                currFUEInstance = fueInits[0](SessionAssistant.main.gameObject);
                currFUEInstance.StartTutor(levelNum);
            } else if (fueInits.Count > 1) {
                var fueSequence = SessionAssistant.main.gameObject.AddComponent<FUESequenceController>();
                fueSequence.SequenceFUEs = fueInits;
                currFUEInstance = fueSequence;
                currFUEInstance.StartTutor(levelNum);
            }

            return fueInits.Count > 0;
        }

        /// <summary>
        /// Halts the running tutorial's coroutines and destroys its component, which triggers the
        /// OnDestroy cleanup; the static reference is cleared either way.
        /// </summary>
        public static void StopTutor() {
            if (currFUEInstance) {
                currFUEInstance.StopAllCoroutines();
            }
            UnityEngine.Object.Destroy(currFUEInstance);
            currFUEInstance = null;
        }

        /// <summary>
        /// Runs for finished, stopped and destroyed tutorials alike. It closes the last popup and
        /// removes the last mask and every tracked instance that still exists.
        /// </summary>
        private void OnDestroy() {
            if (_currPopup != null) {
                _currPopup.CloseWindow();
            }
            if (_currMask != null) {
                Destroy(_currMask.gameObject);
            }

            if (_createdObjects != null) {
                foreach (GameObject createdObject in _createdObjects) {
                    if (createdObject != null) {
                        Destroy(createdObject);
                    }
                }
            }

            // Clears the static slot only while it still points here, so a newer controller keeps
            // its reference.
            if (currFUEInstance == this) {
                currFUEInstance = null;
            }
        }

        /// <summary>
        /// The level is recorded before the coroutine starts because FinishTutor uses it to clear
        /// the flag.
        /// </summary>
        public virtual void StartTutor(int levelNum) {
            currLevel = levelNum;
            StartCoroutine(TutorRoutine());
        }

        /// <summary>
        /// Subclass step sequence, run by StartTutor. IsFinished turns true only through
        /// FinishTutor or the parameterless SetSceneDefault.
        /// </summary>
        protected abstract IEnumerator TutorRoutine();

        /// <summary>
        /// Clears the level flag, saves, marks the tutorial finished, then destroys the component
        /// after 0.1 s, which runs OnDestroy.
        /// </summary>
        public virtual void FinishTutor() {
            ClearScheduledFUE(currLevel);
            MonoSingleton<StorageController>.Instance.SaveAll(true);
            IsFinished = true;
            Destroy(this, 0.1f);
        }

        #endregion

        #region Supportive
        /// <summary>
        /// Storage id of a level tutorial: level 14 gives "match3_fue_level14". Every int overload
        /// below goes through it.
        /// </summary>
        protected static string GetFUEIdForLevel(int levelNum) {
            return string.Format("match3_fue_level{0}", levelNum);
        }

        protected static bool IsFUEScheduled(int levelNum) {
            return MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled(GetFUEIdForLevel(levelNum));
        }

        protected static bool IsFUEScheduled(string fueId) {
            return MonoSingleton<GameController>.Instance.FUE.IsFUEScheduled(fueId);
        }

        protected static void TryScheduleFUE(int levelNum) {
            MonoSingleton<GameController>.Instance.FUE.ScheduleFUE(GetFUEIdForLevel(levelNum));
        }

        protected static void TryScheduleFUE(string fueId) {
            MonoSingleton<GameController>.Instance.FUE.ScheduleFUE(fueId);
        }

        protected static void ClearScheduledFUE(int levelNum) {
            MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE(GetFUEIdForLevel(levelNum));
        }

        protected static void ClearScheduledFUE(string fueId) {
            MonoSingleton<GameController>.Instance.FUE.ClearScheduledFUE(fueId);
        }

        protected static void ScheduleNextFUE(int levelNum) {
            int nextFUELevel = GetNextFUELevel(levelNum);
            if (nextFUELevel > 0) {
                TryScheduleFUE(GetFUEIdForLevel(nextFUELevel));
            }
        }

        /// <summary>
        /// Returns the first key met while enumerating levelFUEs that is greater than levelNum, or
        /// -1 if there is none. Enumerated in the listed order, 12 gives 14 and 191 gives -1.
        /// </summary>
        protected static int GetNextFUELevel(int levelNum) {
            foreach (int fueLevel in levelFUEs.Keys) {
                if (fueLevel > levelNum) {
                    return fueLevel;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unlike ScheduleNextFUE, this schedules every key from levelNum upward, levelNum
        /// included: 161 schedules 161 and 191.
        /// </summary>
        protected static void ScheduleAllNextFUEs(int levelNum) {
            foreach (KeyValuePair<int, Func<GameObject, FUEController>> levelFUE in levelFUEs) {
                if (levelFUE.Key >= levelNum) {
                    TryScheduleFUE(levelFUE.Key);
                }
            }
        }

        /// <summary>
        /// Collects the chips at the given field positions. Positions with no slot or an empty slot
        /// are skipped, so the result can be shorter than points.
        /// </summary>
        protected List<Chip> GetChipsFromAvailSlots(FUEStepFieldState.Pos[] points) {
            List<Chip> result = new List<Chip>();
            foreach (FUEStepFieldState.Pos point in points) {
                var slot = FieldAssistant.main.GetSlot(point.x, point.y);
                if (slot && slot.GetChip()) {
                    result.Add(slot.GetChip());
                }
            }
            return result;
        }

        protected FUEStepFieldState LoadFUEStepData(string name) {
          return Resources.Load<FUEStepFieldState>(DATA_FOLDER + name);
        }
        #endregion

        #region Interface_methods
        /// <summary>
        /// Slot spacing in pixels divided by SLOT_IMG_REF_SIZE; 45 gives 0.5.
        /// </summary>
        protected float CalcScaleForSlot(float slotSize) {
            return slotSize / SLOT_IMG_REF_SIZE;
        }

        /// <summary>
        /// Instantiates the first prefab whose name matches exactly, under parent and without
        /// keeping its world position, and tracks it for OnDestroy. Returns null when no name
        /// matches.
        /// </summary>
        protected virtual GameObject FindPrefabAndInstantiate(string name, GameObject[] prefabs, Transform parent = null) {
            if (_createdObjects == null) {
                _createdObjects = new List<GameObject>();
            }

            foreach (GameObject prefab in prefabs) {
                if (prefab.name == name) {
                    var obj = Instantiate(prefab, parent, false) as GameObject;
                    _createdObjects.Add(obj);
                    return obj;
                }
            }
            return null;
        }

        /// <summary>
        /// Instantiates the dimming mask under the popup root container and applies its starting
        /// position, scale and opacity. Opacity and uniform scale are then tweened to their targets
        /// over duration; a tween is skipped when its start and end values are equal. Example:
        /// fromScale 2 and toScale 1 shrink the mask from twice to once the slot scale in one
        /// second.
        /// </summary>
        protected virtual UIImageMaskController CreateMask(GameObject prefab, Vector2 pos, float fromOpacity, float toOpacity, float fromScale, float toScale, float duration = 1f) {
            var mask = _currMask = Instantiate(prefab).GetComponent<UIImageMaskController>();
            mask.transform.SetParent(UIMainController.Instance.GetWindow("Match3PopupsRoot").ContainerForPopups, false);
            mask.position = pos;
            mask.scale = Vector2.one * fromScale;
            mask.opacity = fromOpacity;
            mask.ApplyParams();
            
            if (fromOpacity != toOpacity) {
                DOTween.To(() => mask.opacity, x => {
                    mask.opacity = x;
                    mask.ApplyParams();
                    return;
                }, toOpacity, duration);
            }
            
            if (fromScale != toScale) {
                DOTween.To(() => mask.scale.x, x => {
                    // Scale is tweened through x and copied into y so it stays uniform, and
                    // ApplyParams pushes each change to the visuals.
                    mask.scale.x = mask.scale.y = x;
                    mask.ApplyParams();
                    return;
                }, toScale, duration);
            }

            return mask;
        }

        /// <summary>
        /// Fades opacity to zero over delay and destroys the object just after the fade ends.
        /// _currMask is cleared whether or not it is this mask, so OnDestroy will not destroy it
        /// again.
        /// </summary>
        protected virtual void HideMask(UIImageMaskController mask, float delay) {
            if (mask) {
                DOTween.To(() => mask.opacity, x => {
                    mask.opacity = x;
                    mask.ApplyParams();
                    return;
                }, 0f, delay);
                UnityEngine.Object.Destroy(mask.gameObject, delay + 0.01f);
                _currMask = null;
            }
        }

        /// <summary>
        /// Reuses an existing window with the prefab's nameId, or adds one under the popup root,
        /// then opens it on top of its siblings and replays its move tween. Any tween still running
        /// from an earlier show or hide is killed first, so it stops before the new one starts.
        /// </summary>
        protected virtual UIMatch3FUEWindow ShowPopup(GameObject prefab, Vector2 showPos, Vector2 hidePos) {
            var popup = UIMainController.Instance.GetWindow<UIMatch3FUEWindow>(prefab.GetComponent<UIBaseWindow>().nameId);
            if (!popup) {
                UIMainController.Instance.GetWindow("Match3PopupsRoot").AddChildPopup<UIBaseWindow>(prefab.GetComponent<UIBaseWindow>());
                popup = UIMainController.Instance.GetWindow<UIMatch3FUEWindow>(prefab.GetComponent<UIBaseWindow>().nameId);
            }

            _currPopup = popup;
            popup.OpenWindow();
            popup.GetComponent<RectTransform>().SetAsLastSibling();
            var animation = popup.GetComponent<UITweenMoveAnimation>();
            if (animation.IsAnimationPlaying()) {
                animation.DOKill();
            }


            // The element is reset to its hidden position and state before ShowElement, so each
            // call starts from the same point whatever the previous popup did.
            animation.TargetElement.anchoredPosition = hidePos;
            animation.fromPosition = showPos;
            animation.toPosition = hidePos;
            animation.isElementShown = false;
            animation.ShowElement();

            return popup;
        }

        /// <summary>
        /// Plays the hide tween now and closes the window after delay, calling CloseWindow by name
        /// through MonoBehaviour.Invoke on the popup.
        /// </summary>
        protected virtual void HidePopup(UIBaseWindow popup, float delay) {
            popup.GetComponent<UITweenMoveAnimation>().HideElement();
            popup.Invoke("CloseWindow", delay);
        }

        /// <summary>
        /// clicked is cleared before the wait so a click from an earlier step does not end this
        /// one, and cleared again after so the next wait starts clean. elapsedTime holds the start
        /// time: with the default duration only a click ends the wait, and with 20 it ends at a
        /// click or after 20 s.
        /// </summary>
        protected IEnumerator WaitUntilClick(UIImageMaskController mask, float duration = float.MaxValue) {
            var elapsedTime = Time.time;
            mask.clicked = false;
            yield return new WaitUntil(() => { return (Time.time - elapsedTime) >= duration || mask.clicked; });
            mask.clicked = false;
        }

        /// <summary>
        /// Ends when SessionAssistant.MovesCount changes from its starting value or when duration
        /// seconds pass. UI overlap stays disabled during the wait and is enabled again afterwards.
        /// </summary>
        protected IEnumerator WaitUntilMakeMove(float duration) {
            var elapsedTime = Time.time;
            ControlAssistant.DisableUIOverlap();

            var prevMovesCount = SessionAssistant.MovesCount;
            yield return new WaitUntil(() => {
                return SessionAssistant.MovesCount != prevMovesCount || (Time.time - elapsedTime) >= duration;
            });
            ControlAssistant.EnableUIOverlap();
        }

        /// <summary>
        /// Same as the timed overload, but waits for a move with no time limit.
        /// </summary>
        protected IEnumerator WaitUntilMakeMove() {
            ControlAssistant.DisableUIOverlap();

            var prevMovesCount = SessionAssistant.MovesCount;
            yield return new WaitUntil(() => { return SessionAssistant.MovesCount != prevMovesCount; });
            ControlAssistant.EnableUIOverlap();
        }

        /// <summary>
        /// Places the arrow a fraction offset of the way from center to point and turns it along
        /// the center-to-point direction: the angle of center − point plus 180 degrees. Example: a
        /// point straight to the right gives atan2 180, plus 180 makes 360, so the arrow faces
        /// right.
        /// </summary>
        protected virtual GameObject FindAndInstantiateArrow(string prefabName, GameObject[] prefabs, Vector3 center, Vector3 point, float offset = 0.25f) {
            var item = FindPrefabAndInstantiate(prefabName, prefabs, UIMainController.Instance.windowsRoot);
            if (item) {
                var delta = center - point;
                item.transform.position = Vector3.Lerp(center, point, offset);
                item.transform.localEulerAngles = new Vector3(0f, 0f, (Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg) + 180);
                item.GetComponent<RectTransform>().SetAsLastSibling();
            }
            return item;
        }

        /// <summary>
        /// Expects allSlots to be non-empty and every slot to carry a Collider2D. The cache is
        /// rebuilt when it is empty or when the first slot's collider differs from the cached one,
        /// which catches a rebuilt field without comparing every entry.
        /// </summary>
        protected virtual void DisableSlotColliders() {
            var allSlots = FieldAssistant.main.allSlots;

            var firstCollider = allSlots[0].GetComponent<Collider2D>();
            if (_cachedColliders == null || _cachedColliders.Length == 0 || firstCollider != _cachedColliders[0]) {
                _cachedColliders = new Collider2D[allSlots.Count];
                for (int i = _cachedColliders.Length - 1; i >= 0; --i) {
                    _cachedColliders[i] = allSlots[i].GetComponent<Collider2D>();
                }
            }

            for (int i = _cachedColliders.Length - 1; i >= 0; --i) {
                _cachedColliders[i].enabled = false;
            }
        }

        /// <summary>
        /// Mirror of DisableSlotColliders with the same cache rule; it switches every cached
        /// collider back on.
        /// </summary>
        protected virtual void EnableSlotColliders() {
            var allSlots = FieldAssistant.main.allSlots;

            var firstCollider = allSlots[0].GetComponent<Collider2D>();
            if (_cachedColliders == null || _cachedColliders.Length == 0 || firstCollider != _cachedColliders[0]) {
                _cachedColliders = new Collider2D[allSlots.Count];
                for (int i = _cachedColliders.Length - 1; i >= 0; --i) {
                    _cachedColliders[i] = allSlots[i].GetComponent<Collider2D>();
                }
            }

            for (int i = _cachedColliders.Length - 1; i >= 0; --i) {
                _cachedColliders[i].enabled = true;
            }
        }

        /// <summary>
        /// Loads the step asset and rebuilds availSlots from its positions. Every step routine
        /// calls this first, because the slot and popup helpers read data.
        /// </summary>
        protected virtual void SetFUEData(string levelName) {

            data = LoadFUEStepData(levelName);

            #region Set_avail_slots
            availSlots = new List<SceneSlot>();

            foreach (var slot in data.availSlotsPos) {
                var item = FieldAssistant.main.GetSlot(slot.x, slot.y);
                if (item) {
                    SceneSlot toAdd = new SceneSlot(item);
                    availSlots.Add(toAdd);
                }
                
            }
            #endregion
        }


        /// <summary>
        /// Install collider state for all slots on the battlefield
        /// </summary>
        /// <param name="state"></param>
        protected virtual void SetAllColliders(bool state) {
            // Unlike the cached methods, this re-reads allSlots and skips null slots and slots
            // without a collider.
            foreach (var slot in FieldAssistant.main.allSlots) {
                if (slot == null) {
                    continue;
                }

                var collider = slot.GetComponent<Collider2D>();
                if (collider == null) {
                    continue;
                }
                collider.enabled = state;
            }
        }


        /// <summary>
        /// Touches only the step's available slots, so SetFUEData must have built availSlots first.
        /// </summary>
        protected virtual void SetAvailColliders(bool state) {
            foreach (var slot in availSlots) {
                if (slot.Collider != null) {
                    slot.Collider.enabled = state;
                }
            }
        }

        /// <summary>
        /// There may be no slot at that position. The SceneSlot then returns zero positions, and
        /// GetArrowRotation logs an exception.
        /// </summary>
        protected virtual void SetCenterSlot() {
            centerSlot = new SceneSlot(FieldAssistant.main.GetSlot(data.centerSlotPos.x, data.centerSlotPos.y));
        }

        protected virtual void SetNearSlot() {
            nearSlot = new SceneSlot(FieldAssistant.main.GetSlot(data.nearSlotPos.x, data.nearSlotPos.y));
        }

        /// <summary>
        /// World-space midpoint between the two slots; SetSwapImage converts it to a screen point.
        /// </summary>
        protected virtual Vector3 GetCenterOfSwap() {
            return (centerSlot.SlotPosition + nearSlot.SlotPosition) / 2f;
        }

        /// <summary>
        /// Screen distance between the two slots divided by SLOT_IMG_REF_SIZE; it is 0 when both
        /// slots are missing.
        /// </summary>
        protected virtual float GetScale() {
            return CalcScaleForSlot(Vector3.Distance(centerSlot.SlotWorldPosition, nearSlot.SlotWorldPosition));
        }

        /// <summary>
        /// Slots on the same row get no rotation; any other pair gets a z rotation equal to
        /// SLOT_IMG_REF_SIZE (90). The missing-slot case logs an exception and falls back to that
        /// same value.
        /// </summary>
        protected virtual Vector3 GetArrowRotation() {
            if (!centerSlot.Slot || !nearSlot.Slot) {
                Debug.LogException(new Exception("Near slot: "+ nearSlot.Slot + " Center slot: "+ centerSlot.Slot));
                return new Vector3(0, 0, SLOT_IMG_REF_SIZE);
            }

            return centerSlot.Slot.y == nearSlot.Slot.y ? new Vector3(0, 0, 0) : new Vector3(0, 0, SLOT_IMG_REF_SIZE);
        }

        /// <summary>
        /// Puts the swap arrow at the screen point of the swap midpoint, scales it to the slot
        /// spacing and draws it on top of its siblings under windowsRoot.
        /// </summary>
        protected virtual void SetSwapImage(Vector3 centerOfSwap, float scale, Vector3 rotation) {
            swapImage = FindPrefabAndInstantiate("Arrows_Swap_New", data.prefabs, UIMainController.Instance.windowsRoot);
            if (swapImage) {
                var pos = centerOfSwap;
                swapImage.transform.position = FieldCamera.WorldToScreenPoint(pos);
                swapImage.transform.localScale = Vector3.one * scale;
                
                if (centerSlot.Slot.x != nearSlot.Slot.y) {
                    swapImage.transform.localEulerAngles = rotation;
                }
                swapImage.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }

        /// <summary>
        /// Places the arrow 15% of the way from maskPosition toward the popup and turns it to face
        /// the popup, using the same angle rule as FindAndInstantiateArrow. It reads the popup
        /// field, so ShowPopup must have run.
        /// </summary>
        protected virtual void SetShowImage(Vector3 maskPosition) {
            showImage = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
            if (showImage) {
                var delta = maskPosition - popup.transform.position;
                showImage.transform.position = Vector3.Lerp(maskPosition, popup.transform.position, 0.15f);
                showImage.transform.localEulerAngles = new Vector3(0f, 0f, (Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg) + 180);
                showImage.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }

        /// <summary>
        /// Creates one arrow per world position, converts each position to screen space and shifts
        /// the arrow left by a quarter of its rect width (a width of 80 gives 20 px). Angle and
        /// pivot are applied after that, and the arrows are kept in showImageList for
        /// SetSceneDefault to destroy.
        /// </summary>
        protected virtual void SetShowImageList(List<Vector3> itemsToFind, float angle = 180f, float pivotX = 0.5f, float pivotY = 0.5f) {
            showImageList = new List<GameObject>();
            for (int i = 0, imax = itemsToFind.Count; i < imax; ++i) {
                
                var item = FindPrefabAndInstantiate("Arrow_Show", data.prefabs, UIMainController.Instance.windowsRoot);
                
                if (item) {
                    var slotPosition = FieldCamera.WorldToScreenPoint(itemsToFind[i]);
                    var rect = item.GetComponent<RectTransform>().rect;

                    item.transform.position = new Vector2(slotPosition.x - rect.width / 4, slotPosition.y);
                    item.transform.localEulerAngles = new Vector3(0f, 0f, angle);
                    item.GetComponent<RectTransform>().SetAsLastSibling();
                    item.GetComponent<RectTransform>().pivot = new Vector2(pivotX, pivotY);

                    showImageList.Add(item);
                }
            }
        }

        /// <summary>
        /// centerOfTap goes straight into transform.position, so callers pass a screen point, as
        /// TapBomb does with SlotWorldPosition.
        /// </summary>
        protected virtual void SetHandImage(Vector3 centerOfTap, float scale) {
            handImage = FindPrefabAndInstantiate("Hand_Tap", data.prefabs, UIMainController.Instance.windowsRoot);
            if (handImage) {
                handImage.transform.position = centerOfTap;
                handImage.transform.localScale = Vector3.one * scale;
                handImage.GetComponent<RectTransform>().SetAsLastSibling();
            }
        }

        /// <summary>
        /// Ends a step: the popup hides and closes after 0.6 s, the mask fades over 0.5 s, and the
        /// step's swap and show arrows are destroyed at once. The step routines then wait 0.7 s,
        /// longer than both delays, before re-enabling the HUD.
        /// </summary>
        protected virtual void SetSceneDefault(UIMatch3FUEWindow popup, UIImageMaskController mask) {
            HidePopup(popup, 0.6f);
            HideMask(mask, 0.5f);

            if (swapImage) {
                UnityEngine.Object.Destroy(swapImage);
            }

            if (showImage) {
                UnityEngine.Object.Destroy(showImage);
            }

            if (showImageList != null && showImageList.Count != 0) {
                for (int i = 0, imax = showImageList.Count; i < imax; i++) {
                    var item = showImageList[i];
                    UnityEngine.Object.Destroy(item);
                }
                showImageList.Clear();
            }
        }

        /// <summary>
        /// Public form that only marks the tutorial finished; it leaves the flag, popup and mask
        /// untouched.
        /// </summary>
        public virtual void SetSceneDefault() {
            IsFinished = true;
        }
        #endregion


        #region IEnumerators
        /// <summary>
        /// Swap tutorial: only the step's slots take input, and SwapChecker accepts a swap only
        /// between the center and near slot chips, in either order. The step ends on the next move,
        /// and the checker is reset to null afterwards so normal swaps work again.
        /// </summary>
        protected virtual IEnumerator MatchSlotsFUE(string levelName) {
            SetFUEData(levelName);
            SetAvailColliders(true);

            HUDController.DisableButtons();
            
            SetCenterSlot();
            SetNearSlot();
            
            float scale = GetScale();
            var centerOfSwap = GetCenterOfSwap();
            var rotation = GetArrowRotation();

            // The mask fades in at the center slot at a fixed scale.
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetSwapImage(centerOfSwap, scale, rotation);

            AnimationAssistant.main.SwapChecker = ((firstChip, secondChip) => {
                return centerSlot.Slot.GetChip() == firstChip && nearSlot.Slot.GetChip() == secondChip || centerSlot.Slot.GetChip() == secondChip && nearSlot.Slot.GetChip() == firstChip;
            });

            yield return StartCoroutine(WaitUntilMakeMove());

            SetSceneDefault(popup, mask);

            SetAvailColliders(false);

            AnimationAssistant.main.SwapChecker = null;

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();
        }

        /// <summary>
        /// Waits with no time limit for the first OnCollectEnergy event and removes the handler
        /// right after, so it reacts once. matching is raised while the tutorial is shown and
        /// lowered after the click, so the two calls must stay paired.
        /// </summary>
        protected virtual IEnumerator EnergyBarFUE(string levelName) {
            SetFUEData(levelName);

            SetCenterSlot();
            SetNearSlot();

            bool collectedEnergy = false;
            UnityAction<int> callback = _ => { collectedEnergy = true; };
            SessionAssistant.logic.OnCollectEnergy += callback;
            yield return new WaitUntil(() => { return collectedEnergy; });
            SessionAssistant.logic.OnCollectEnergy -= callback;

            HUDController.DisableButtons();
            SessionAssistant.main.matching++;

            var energyRect = MonoSingleton<HUDController>.Instance.EnergyBarSlider.rainbow;
            // The energy bar's rect center is converted from UI world space to a screen point
            // through the field camera, giving the mask position.
            Vector3 maskPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(energyRect.TransformPoint(energyRect.rect.center));
            float scale = GetScale();

            mask = CreateMask(data.maskPrefab, maskPos, 0f, 1f, 2 * scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetShowImage(maskPos);
            SetAllColliders(false);

            SessionAssistant.main.showHint = false;

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SessionAssistant.main.matching--;

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
            SessionAssistant.main.showHint = true;
        }

        /// <summary>
        /// Highlights collect panel slot id. GetCollectPanelSlotPos returns a nullable, and .Value
        /// throws when it has no value. The popup appears 0.1 s after the mask, and the arrow 0.8 s
        /// after the popup.
        /// </summary>
        protected virtual IEnumerator TaskPanelFUE(string levelName, int id = 0) {
            HUDController.DisableButtons();

            SetFUEData(levelName);

            SetCenterSlot();
            SetNearSlot();

            Vector3 pos = FieldCamera.WorldToScreenPoint(HUDController.GetCollectPanelSlotPos(id).Value);
            float scale = GetScale();

            mask = CreateMask(data.maskPrefab, pos, 0f, 1f, 2 * scale, scale, 1f);

            yield return new WaitForSeconds(0.1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            SetShowImage(pos);
            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        /// <summary>
        /// Same pattern as EnergyBarFUE, applied to the moves counter label, without waiting for an
        /// event or touching matching.
        /// </summary>
        protected virtual IEnumerator MovesFUE(string levelName) {
            SetFUEData(levelName);

            SetCenterSlot();
            SetNearSlot();

            HUDController.DisableButtons();

            var movesRect = MonoSingleton<HUDController>.Instance.ProgressPanel.MovesCountLabel.rectTransform;
            Vector3 maskPos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(movesRect.TransformPoint(movesRect.rect.center));
            float scale = GetScale();

            mask = CreateMask(data.maskPrefab, maskPos, 0f, 1f, 2 * scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetShowImage(maskPos);
            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));
            
            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();
            

            SetAllColliders(true);
        }

        /// <summary>
        /// All colliders go off and only the step's slots come back on, so a tap can land only
        /// there. The step ends on the next move, and the hand image is hidden before cleanup.
        /// </summary>
        protected virtual IEnumerator TapBomb(string levelName) {

            SetFUEData(levelName);
            SetAllColliders(false);
            SetAvailColliders(true);

            SetNearSlot();
            SetCenterSlot();

            HUDController.DisableButtons();
            
            SetCenterSlot();
            SetNearSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, 2 * scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            // Screen point of the center slot, copied for the hand image.
            Vector3 centerOfTap = new Vector3(centerSlot.SlotWorldPosition.x, centerSlot.SlotWorldPosition.y, centerSlot.SlotWorldPosition.z);

            SetHandImage(centerOfTap, scale);

            yield return StartCoroutine(WaitUntilMakeMove());

            handImage.SetActive(false);

            SetSceneDefault(popup, mask);

            SetAvailColliders(false);

            AnimationAssistant.main.SwapChecker = null;

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();
        }

        /// <summary>
        /// Text-only step: the mask sits on the center slot, with no arrows, and all slot input
        /// stays off until a click or 20 s.
        /// </summary>
        protected virtual IEnumerator ShowTextFUE(string levelName) {
            HUDController.DisableButtons();

            SetFUEData(levelName);

            SetCenterSlot();
            SetNearSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        /// <summary>
        /// Arrows point at every given world position, with angle 180 and a centered pivot; the
        /// other overload lets the caller choose angle and pivot.
        /// </summary>
        protected virtual IEnumerator ShowAllItems(string levelName, List<Vector3> itemsToFind) {

            SetFUEData(levelName);
            HUDController.DisableButtons();

            SetAllColliders(false);

            SetNearSlot();
            SetCenterSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetShowImageList(itemsToFind, 180, 0.5f, 0.5f);

            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        protected virtual IEnumerator ShowAllItems(string levelName, List<Vector3> itemsToFind, float arrowAngle, float pivotX = 0.5f, float pivotY = 0.5f) {
            SetFUEData(levelName);
            HUDController.DisableButtons();

            SetAllColliders(false);

            SetNearSlot();
            SetCenterSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetShowImageList(itemsToFind, arrowAngle, pivotX, pivotY);

            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        /// <summary>
        /// The mask sits at the screen center. Screen.width / 2 is integer division, so an odd
        /// width of 1081 gives 540.
        /// </summary>
        protected virtual IEnumerator ShowItemsWithoutArrows(string levelName) {
            SetFUEData(levelName);
            HUDController.DisableButtons();

            SetNearSlot();
            SetCenterSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, new Vector2(Screen.width / 2, Screen.height / 2), 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetAllColliders(false);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        /// <summary>
        /// Mask and arrow go on the center slot. After the wait it only cleans up the scene; HUD
        /// buttons and slot colliders are not re-enabled here.
        /// </summary>
        protected virtual IEnumerator ShowItemsAtPosition(string levelName) {
            SetFUEData(levelName);

            SetAllColliders(false);
            HUDController.DisableButtons();

            SetCenterSlot();
            SetNearSlot();

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, centerSlot.SlotWorldPosition, 0f, 1f, 2 * scale, scale, 1f);
            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetShowImage(centerSlot.SlotWorldPosition);
            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(0.7f);
        }

        /// <summary>
        /// Energy bar step shown after a fixed 0.7 s rather than on an event; matching is raised
        /// for its duration, as in EnergyBarFUE.
        /// </summary>
        protected virtual IEnumerator ChargeFruitFUE(string levelName) {
            HUDController.DisableButtons();

            SetFUEData(levelName);

            SetCenterSlot();
            SetNearSlot();

            yield return new WaitForSeconds(0.7f);

            SessionAssistant.main.matching++;

            var energyRect = MonoSingleton<HUDController>.Instance.EnergyBarSlider.rainbow;
            Vector3 pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(energyRect.TransformPoint(energyRect.rect.center));
            float scale = GetScale();

            mask = CreateMask(data.maskPrefab, pos, 0f, 1f, scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            SetAllColliders(false);
            yield return StartCoroutine(WaitUntilClick(mask, 20f));
            
            SetSceneDefault(popup, mask);
            
            SessionAssistant.main.matching--;
            yield return new WaitForSeconds(0.7f);
            
            HUDController.EnableButtons();
            
            SetAllColliders(true);
        }

        /// <summary>
        /// Two-stage booster tutorial. First the booster panel button is highlighted until a click
        /// or 20 s. Then the data from levelName + "a" ("X" becomes "Xa") points at the hammer
        /// button, the hammer count is set to 3, and the step ends when that button is pressed or
        /// 20 s pass.
        /// </summary>
        protected virtual IEnumerator BoosterPanelFUEHammer(string levelName) {
            SessionAssistant.main.showHint = false;

            SetFUEData(levelName);
            SetAllColliders(false);

            HUDController.HiddenLockHammerBoosterButton(true);
            HUDController.DisableButtons();

            // Waits for the field to be shown before reading slot and button positions.
            yield return new WaitUntil(() => { return MonoSingleton<FieldCamera>.Instance.IsFieldShown; });

            SetCenterSlot();
            SetNearSlot();

            MonoSingleton<HUDController>.Instance.BoosterPanelButton.interactable = true;

            float scale = GetScale();
            var boosterRect = MonoSingleton<HUDController>.Instance.BoosterPanelButton.GetComponent<RectTransform>();
            Vector3 pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(boosterRect.TransformPoint(boosterRect.rect.center));

            // Opacity starts and ends at 1, so only the scale tween runs.
            mask = CreateMask(data.maskPrefab, pos, 1f, 1f, 2 * scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.5f);

            SetShowImage(pos);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            MonoSingleton<HUDController>.Instance.BoosterPanelButton.interactable = false;

            SetSceneDefault(popup, mask);

            SetFUEData(levelName);

            HUDController.ShowBoosterButtons();
            HUDController.DisablePauseButton();
            MonoSingleton<HUDController>.Instance.BoosterPanelButton.interactable = false;
            MonoSingleton<HUDController>.Instance.SwapBoosterButton.Interactable = false;
            yield return new WaitForSeconds(0.7f);

            SetFUEData(levelName + "a");

            boosterRect = MonoSingleton<HUDController>.Instance.HammerBoosterButton2.Rect;
            pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(boosterRect.TransformPoint(boosterRect.rect.center));

            mask = CreateMask(data.maskPrefab, pos, 1f, 1f, 2 * scale, scale, 1f);

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.7f);

            SetShowImage(pos);

            // Sets the hammer count to exactly 3 by removing the current amount first: 5 becomes
            // 0, then 3.
            int boosterAmount = MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Hammer);

            if (boosterAmount > 0) {
                MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Hammer, -boosterAmount);
            }
             

            MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Hammer, 3);

            HUDController.RefreshBoosterButtons();
            HUDController.DisablePauseButton();

            // The mask stops catching raycasts, so a press reaches the hammer button underneath.
            mask.mask.raycastTarget = false;

            // Pressing the button cleans up and sets clicked, which ends WaitUntilClick. The
            // listener is removed after the wait so later presses do not run it again.
            UnityAction clickEvent = () => {

                SetSceneDefault(popup, mask);
                mask.clicked = true;
            };

            HUDController.HiddenLockHammerBoosterButton(false);
            MonoSingleton<HUDController>.Instance.HammerBoosterButton2.uiButton.buttonRef.onClick
                        .AddListener(clickEvent);

            yield return StartCoroutine(WaitUntilClick(mask, 20f));

            MonoSingleton<HUDController>.Instance.HammerBoosterButton2.uiButton.buttonRef.onClick
                        .RemoveListener(clickEvent);

            MonoSingleton<HUDController>.Instance.SwapBoosterButton.Interactable = true;

            SetSceneDefault(popup, mask);
            yield return new WaitForSeconds(0.7f);
           
            HUDController.EnableButtons();

            SetAllColliders(true);
        }

        /// <summary>
        /// Swap booster tutorial: it empties the swap count, reveals the button and grants exactly
        /// one swap, then waits for the booster to be selected. After that it guides slot selection
        /// with a second popup whose position depends on the chosen slot.
        /// </summary>
        protected virtual IEnumerator BoosterPanelFUESwap(string levelName) {
            SessionAssistant.main.showHint = false;

            SetFUEData(levelName);

            SetAllColliders(false);

            SetCenterSlot();
            SetNearSlot();

            MonoSingleton<HUDController>.Instance.SwapBoosterButton2.Interactable = false;

            var boosterCount = MonoSingleton<GameController>.Instance.GetBoosterCount(BoosterType.Swap);
            if (boosterCount > 0) {
                MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Swap, -boosterCount);
            }

            // Waits for the field to be shown before revealing the booster buttons and reading the
            // button position.
            yield return new WaitUntil(() => { return MonoSingleton<FieldCamera>.Instance.IsFieldShown; });

            HUDController.DisableButtons();
            HUDController.ShowBoosterButtons();

            MonoSingleton<HUDController>.Instance.SwapBoosterButton2.Tween.ShowElement();
            HUDController.HiddenLockSwapBoosterButton(true);
            yield return new WaitForSeconds(0.8f);
            
            var boosterRect = MonoSingleton<HUDController>.Instance.SwapBoosterButton2;
            Vector3 pos = MonoSingleton<FieldCamera>.Instance.camera.WorldToScreenPoint(boosterRect.transform.position);

            var scale = GetScale();
            mask = CreateMask(data.maskPrefab, pos, 1f, 1f, 2 * scale, scale, 1f);

            // Taps pass through the mask to the swap button.
            mask.mask.raycastTarget = false;

            popup = ShowPopup(data.popupPrefab, data.popupShownPos, data.popupHidePos);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            SetShowImage(pos);

            MonoSingleton<GameController>.Instance.AddBooster(BoosterType.Swap, 1);
            HUDController.RefreshBoosterButtons();
            HUDController.DisablePauseButton();
            HUDController.HiddenLockSwapBoosterButton(false);

            MonoSingleton<HUDController>.Instance.SwapBoosterButton2.Interactable = true;

            // No timeout: waits until the player selects the swap booster.
            yield return new WaitUntil(() => { return MonoSingleton<GameController>.Instance.IsBoosterSelected(BoosterType.Swap); });

            MonoSingleton<HUDController>.Instance.SwapBoosterButton2.Interactable = false;

            var booster = SessionAssistant.main.GetComponent<BoosterSwap>();

            // These flags on the session object's BoosterSwap component are set for the guided
            // selection and cleared at the end.
            booster.SelectMode = true;
            booster.LockIfSelected = true;

            SetSceneDefault(popup, mask);

            yield return new WaitForSeconds(1f);

            // The second popup's text and positions come from this fixed step asset.
            SetFUEData("FUE_Level9b");
            SetAllColliders(true);

            // Built once and yielded later: the first wait ends when a slot is selected, the
            // second when the selection is cleared.
            var waitSelectSlot = new WaitWhile(() => { return booster.SelectedSlot == null; });
            var waitUnSelectSlot = new WaitUntil(() => { return booster.SelectedSlot == null; });

            yield return waitSelectSlot;

            // After selection, only the selected slot keeps its collider enabled.
            SetAllColliders(false);
            ControlAssistant.DisableUIOverlap();
            booster.SelectedSlot.GetComponent<Collider2D>().enabled = true;

            var popupPos = data.popupShownPos;
            var popupHide = data.popupHidePos;

            // The popup uses the second position pair when the slot's y index is in the lower
            // half: with fieldHeight 9, 9 / 2 is 4, so y from 0 to 3 picks it.
            if (booster.SelectedSlot.y < FieldAssistant.fieldHeight / 2) {
                popupPos = data.popupShownPos2;
                popupHide = data.popupHidePos2;
            }

            popup = ShowPopup(data.popupPrefab, popupPos, popupHide);
            popup.ShowTextBox(data.popupText);

            yield return new WaitForSeconds(0.8f);

            yield return waitUnSelectSlot;

            SetAllColliders(true);

            HidePopup(popup, 0.8f);

            ControlAssistant.EnableUIOverlap();

            booster.SelectMode = booster.LockIfSelected = false;

            MonoSingleton<HUDController>.Instance.SwapBoosterButton2.Interactable = true;
            yield return new WaitForSeconds(0.7f);
        }
        #endregion
    }
}
