/*
 * Runs cutscenes as a queue of stages, each holding a queue of actions and a list of conditions.
 * ActionManager fills StageQueue from an XML asset, where ActionStage.ReadXML builds each action
 * or condition from its type attribute, or from scriptable-object nodes through ReadActions. Start
 * runs only the head stage. Each frame ActionManager.Update drives running stages, and
 * ActionStage.Update starts waiting actions in order, polls running ones and drops completed ones.
 * A finished stage is removed and the new head is started, and quest-owned stages pause every
 * character's AI while they run.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using Assets.Scripts.UI.Windows;
using CharacterSystem;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Holds one stage's actions, conditions and run flags; ActionManager owns the stage and calls
    /// Start, Update, Stop and ForceFinish on it.
    /// </summary>
    public class ActionStage
    {
        public enum StageType
        {
            Quest,
            Character
        }

        /// <summary>
        /// Actions run front to back; Update removes completed ones, so the list shrinks as the
        /// stage advances, and Stop or ForceFinish empty it.
        /// </summary>
        public List<ActionBase> ActionQueue;
        public List<ActionConditionBase> Conditions;
        public Quest ParentQuest;
        public bool IsRunning;
        public bool IsFinished;
        public string Name;
        public string xmlName;
        /// <summary>
        /// The loaders below leave this unset, so it takes the enum default Quest, and those stages
        /// pause all character AI while running.
        /// </summary>
        public StageType Owner;
        /// <summary>
        /// BaseWeight is the configured weight, clamped to 10 by UpdateConditions; Weight is the
        /// value after conditions are checked, and is 0 when any condition fails.
        /// </summary>
        public int BaseWeight;
        public int Weight;
        /// <summary>
        /// Source of the direction ActionAnimWithDirection copies during its ReadXml.
        /// </summary>
        public BuildingActionData BActionData;

        public ActionStage()
        {
            ActionQueue = new List<ActionBase>();
            Conditions = new List<ActionConditionBase>();
            IsRunning = false;
            IsFinished = false;
        }

        public ActionStage Duplicate()
        {
            // Reset runs on this stage first, so every action is Waiting before the list is
            // copied. The copy is a new list holding the same action objects, so both stages share
            // their state; Conditions, weights, xmlName and BActionData are not carried over.
            Reset();
            ActionStage newStage = new ActionStage();
            newStage.ActionQueue = new List<ActionBase>(ActionQueue);
            newStage.ParentQuest = ParentQuest;
            newStage.IsRunning = IsRunning;
            newStage.IsFinished = IsFinished;
            newStage.Name = Name;
            newStage.Owner = Owner;
            return newStage;
        }

        public void Reset()
        {
            foreach (ActionBase act in ActionQueue)
            {
                // Only states change; action fields set by ReadXml keep their values.
                act.CurrentState = ActionBase.State.Waiting;
            }
        }

        public bool ReadXML(XmlReader reader, Quest parent, string name)
        {
            Name = name;
            ParentQuest = parent;

            try
            {
                reader.MoveToContent();
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element)
                        continue;

                    //Reading Actions
                    if (reader.Name == "action" && reader.NodeType == XmlNodeType.Element)
                    {
                        // ReadSubtree leaves the outer reader on the action element, so
                        // GetAttribute on the next line still reads that element's type. The
                        // action's ReadXml then consumes the subtree, and the outer loop carries
                        // on after it.
                        XmlReader actionsReader = reader.ReadSubtree();
                        string actionType = reader.GetAttribute("type");

                        ActionBase newAction = null;
                        switch (actionType)
                        {
                            case "animation":
                                newAction = new ActionAnimation();
                                break;
                            case "camera":
                                newAction = new ActionCamera();
                                break;
                            case "goto":
                                newAction = new ActionGoTo();
                                break;
                            case "gotopoint":
                                newAction = new ActionGoToPoint();
                                break;
                            case "navigationanimation":
                                newAction = new ActionAnimWithDirection();
                                break;
                            case "showbubbletext":
                                newAction = new ActionShowBubbleText();
                                break;
                            case "showtext":
                                newAction = new ActionShowText();
                                break;
                            case "hidetext":
                                newAction = new ActionHideText();
                                break;
							// buildingprogress and buildingbuild both create ActionBuildingBuild.
							case "buildingprogress":
                            case "buildingbuild":
                                newAction = new ActionBuildingBuild();
                                break;
                            case "buildingcustomize":
                                newAction = new ActionBuildingCustomize();
                                break;
                            case "buildingdefaultcustomize":
                                newAction = new ActionBuildingDefaultCustomize();
                                break;
                            case "buildingfinish":
                                newAction = new ActionBuildingFinish();
                                break;
                            case "pause":
                                newAction = new ActionPause();
                                break;
                            case "dialogueanimation":
                                newAction = new ActionDialogueAnimation();
                                break;
                            case "changedialoguesprite":
                                newAction = new ActionChangeDialogueSprite();
                                break;
                            case "addquest":
                                newAction = new ActionAddQuest();
                                break;
                            case "idleenable":
                                newAction = new ActionIdleEnable();
                                break;
                            case "showcutscene":
                                newAction = new ActionShowCutScene();
                                break;
							case "hidecutscene":
                                newAction = new ActionHideCutScene();
                                break;
                            case "blackoutscreen":
                                newAction = new ActionBlackoutScreen();
                                break;
                            case "hideblackoutscreen":
                                newAction = new ActionHideBlackoutScreen();
                                break;
                            case "idleanimations":
                                newAction = new ActionIdleAnimations();
                                break;
                            case "addmail":
                                newAction = new ActionAddMail();
                                break;
                            case "camerazoom":
                                newAction = new ActionCameraZoom();
                                break;
                            case "addcharacter":
                                newAction = new ActionAddCharacter();
                                break;
                            case "removecharacter":
                                newAction = new ActionRemoveCharacter();
                                break;
                            case "dailyreward":
                                newAction = new ActionDailyReward();
                                break;
                            case "chapterreward":
                                newAction = new ActionChapterReward();
                                break;
                            case "addquestnotification":
                                newAction = new ActionAddQuestNotification();
                                break;
                            case "unlockstoryphoto":
                                newAction = new ActionUnlockStoryPhoto();
                                break;
                            case "unlockjournalfriend":
                                newAction = new ActionUnlockJournalFriend();
                                break;
                            case "setuserstring":
                                newAction = new ActionSetUserString();
                                break;
                            case "setdirection":
                                newAction = new ActionSetDirection();
                                break;
                            case "boolanimation":
                                newAction = new ActionBoolAnimation();
                                break;
                            case "openJournal":
                                newAction = new ActionOpenJournal();
                                break; 
                            case "gotoandremove":
                                newAction = new ActionGoToAndDelete();
                                break;
                            case "showfue":
                                newAction = new ActionShowFUE();
                                break;
                            case "hidefue":
                                newAction = new ActionHideFUE();
                                break;
                            case "unlockachievement":
                                newAction = new ActionUnlockAchievement();
                                break;   
                            case "locationcolorchange":
                                newAction = new ActionLocationShadow();
                                break;
                            case "fixboostfue":
                                newAction = new ActionScheduleBoostFUE();
                                break;       
                            case "fixcharspositions":
                                newAction = new ActionFixCharactersPositions();
                                break;                                                                                                                                                                                                                                                                        
                            // An unknown type is logged and leaves newAction null, so the element
                            // is skipped without failing the stage.
                            default:
                                Debug.LogFormat("Unknown action type: {0}", actionType);
                                break;
                        }

                        // An action joins the queue only when its ReadXml returns true, so one bad
                        // parameter drops that action but keeps the rest of the stage.
                        if (newAction != null && newAction.ReadXml(actionsReader, parent, this))
                            ActionQueue.Add(newAction);
                    }

                    //Reading Conditions
                    if (reader.Name == "condition" && reader.NodeType == XmlNodeType.Element)
                    {
                        XmlReader conditionsReader = reader.ReadSubtree();
                        string conditionType = reader.GetAttribute("type");

                        ActionConditionBase condition = null;
                        switch (conditionType)
                        {
                            case "timeofday":
                                condition = new ActionConditionTimeOfDay();
                                break;
                            case "absencetime":
                                condition = new ActionConditionAbsenceTime();
                                break;
                            case "winningstreak":
                                condition = new ActionConditionWinningStreak();
                                break;
                            case "losingstreak":
                                condition = new ActionConditionLosingStreak();
                                break;
                            case "buildingcreated":
                                condition = new ActionConditionBuildingComplite();
                                break;
                            case "currentchapter":
                                condition = new ActionConditionCurrentChapter();
                                break;
                            case "match3level":
                                condition = new ActionConditionMatch3Level();
                                break;
                            case "questcomplete":
                                condition = new ActionConditionCompleteQuest();
                                break;
                            case "nextquestavailable":
                                condition = new ActionConditionNextQuest();
                                break;
                            case "buildinghasskin":
                                condition = new ActionConditionBuildingCurrentSkin();
                                break;
                            case "minquestsprogress":
                                condition = new ActionConditionMinQuestsProgress();
                                break;
                            default:
                                Debug.LogFormat("Unknown condition type: {0}", conditionType);
                                break;
                        }
                        // The same rule holds for conditions: unknown types and failed reads are
                        // left out of Conditions.
                        if (condition != null && condition.ReadXml(conditionsReader, this))
                            Conditions.Add(condition);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // A thrown exception makes ReadXML return false, and ReadXMLList then discards the
                // whole stage, including actions already queued.
                Debug.LogError(e.Message);
            }

            return false;
        }

        public bool ReadActions(BaseStageNode stage, Quest parent, string name)
        {
            Name = name;
            ParentQuest = parent;
            // Each node entry becomes an action or a condition according to its runtime type;
            // entries of neither type are skipped, and the method returns true whatever it finds.
            for (int i = 0; i < stage.actions.Count; i++)
            {
                if (stage.actions[i] is XMLScriptableObjectTools.ScActionBase)
                {
                    ActionBase newAction = ((XMLScriptableObjectTools.ScActionBase)stage.actions[i]).CreateAction(parent, this); 
                    ActionQueue.Add(newAction);
                }
                else if (stage.actions[i] is XMLScriptableObjectTools.ScConditionBase)
                {
                    ActionConditionBase condition = ((XMLScriptableObjectTools.ScConditionBase)stage.actions[i]).CreateActionCondition(this); 
                    Conditions.Add(condition);
                }
            }
            return true;
        }

        public bool Start()
        {
            // An empty stage does not start and returns false; ActionManager.Start then marks it
            // finished so that it is removed.
            if (ActionQueue.Count > 0)
            {
                IsRunning = true;
                IsFinished = false;
                if (Owner == StageType.Quest)
                {

                    // Quest-owned stages pause every character AI for the whole stage; Stop
                    // resumes all of them, including any that an action paused or resumed in
                    // between.
                    foreach (var character in GameController.Instance.GetAllCharacters())
                    {
                        if (character.Value != null && character.Value.CharacterAI != null)
                        {
                            character.Value.CharacterAI.Pause(true);
                        }
                    }
                    
                }
                return true;
            }
            return false;
        }

        public bool Stop()
        {
            if (ActionQueue.Count > 0)
            {
                for (int i = 0; i < ActionQueue.Count; i++)
                {
                    // Only actions in Running or RunningDetached get Finish; Waiting and Completed
                    // ones are dropped by the Clear that follows.
                    if (ActionQueue[i].CurrentState == ActionBase.State.Running || ActionQueue[i].CurrentState == ActionBase.State.RunningDetached)
                    {
                        ActionQueue[i].Finish();
                    }
                }
            }

            // The IsFinished flag set here is what ActionManager.Update looks for to remove the
            // stage and start the next one.
            ActionQueue.Clear();
            IsRunning = false;
            IsFinished = true;
            
            if (Owner == StageType.Quest)
            {

                foreach (var character in GameController.Instance.GetAllCharacters())
                {
                    if (character.Value != null && character.Value.CharacterAI != null)
                    {
                        character.Value.CharacterAI.Pause(false);
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Unlike Stop, this does not change IsRunning or IsFinished and does not resume character
        /// AI; NextStage calls Stop afterwards when the stage is still running.
        /// </summary>
        public void ForceFinish()
        {
            if (ActionQueue.Count > 0)
            {
                //Force finish all actions
                for (int i = 0; i < ActionQueue.Count; i++)
                {
                    // An action already in Running is finished normally. Every other state,
                    // including Waiting, Completed and RunningDetached, goes through ForceFinish,
                    // which for actions such as ActionAddCharacter still performs their effect.
                    if (ActionQueue[i].CurrentState == ActionBase.State.Running)
                    {
                        ActionQueue[i].Finish();
                    }
                    else
                    {
                        ActionQueue[i].ForceFinish();
                    }
                }
            }
            ActionQueue.Clear();
        }

        public bool UpdateConditions()
        {
            if (BaseWeight < 1) //We don't need to check conditions if weight is 0
            {
                return false;
            }

            // Weights above 10 are clamped in place; for example, BaseWeight 15 becomes 10 and
            // Weight starts at 10. With no conditions the method returns true at that weight.
            if (BaseWeight > 10)
                BaseWeight = 10;
            Weight = BaseWeight;

            foreach (ActionConditionBase condition in Conditions)
            {
                // Conditions are updated and checked in order; the first false one zeroes Weight
                // and returns, so later conditions are not updated on this call.
                condition.Update();
                if (!condition.GetState())
                {
                    Weight = 0;
                    return false;
                }
            }
            return true;
        }

        public void Update()
        {
            if (!(IsRunning))
            {
                return;
            }

            // Set only by the first pass, when an updated action is still in the Running state;
            // RunningDetached actions do not block others from starting.
            bool blockActions = false;

            if (ActionQueue.Count == 0)
            {
                // A running stage whose queue has emptied stops itself here, in the same frame the
                // manager polls it.
                Stop();
                return;
            }

            for (int i = 0; i < ActionQueue.Count; i++)
            {
                // First pass: every action whose isRunning() is true gets its Update, which may
                // move it to Completed before the second pass.
                if (ActionQueue[i].isRunning())
                {
                    ActionQueue[i].Update();
                    if (ActionQueue[i].CurrentState == ActionBase.State.Running)
                        blockActions = true;
                }
            }

            for (int i = 0; i < ActionQueue.Count; i++)
            {
                // Second pass, in queue order: at most one completed action is removed per call,
                // and the return leaves the remaining entries for the next frame.
                if (ActionQueue[i].CurrentState == ActionBase.State.Completed)
                {
                    ActionQueue.RemoveAt(i);
                    return;
                }

                // Worked example: with B set to DoNotWaitForFinish and C not, both Waiting and
                // nothing blocking, this starts B, continues, starts C and returns, all in one
                // frame. If B waited for finish, C would not start until B completes and is
                // removed on a later frame.
                if (ActionQueue[i].CurrentState == ActionBase.State.Waiting && !blockActions)
                {
                    ActionQueue[i].Start();

                    if (!(ActionQueue[i].DoNotWaitForFinish))
                        return;
                }
            }
        }
    }

    /// <summary>
    /// A scene-wide singleton that owns StageQueue; Start only ever starts the head stage, and
    /// Update moves on once a stage reports IsFinished.
    /// </summary>
    internal class ActionManager : MonoSingleton<ActionManager>
    {
        public string DebugActionList;
        List<ActionStage> StageQueue;
        public bool IsRunning;
        private ProgressFixator _fixator = new ProgressFixator();
        /// <summary>
        /// Set only through Pause; while it is true, Update does nothing, so stages and their
        /// actions freeze but keep their state.
        /// </summary>
        private bool _isPaused;

        protected override void Init()
        {
            base.Init();
            StageQueue = new List<ActionStage>();
            IsRunning = false;
        }

        public void ApplyFixes()
        {
            // IsRunning is true only while the fixes run and is false afterwards, whatever it was
            // before the call.
            IsRunning = true;
            _fixator.ApplyFixes();
            IsRunning = false;
        }

        public void AddQuestStartFinalActions(Quest parent)
        {
            // The stage's name is built from the quest id, and the stage holds only this one
            // action. It is appended after any stages already queued and is not started here;
            // Owner stays Quest and BaseWeight stays 0.
            var questAction = new ActionStage
            {
                ParentQuest = parent,
                xmlName = parent.Id + "_final_start_action",
                Name = parent.Id + "_final_start_action"
            };
            ActionShowSpeedupWindow actionShowDetailsSheet = new ActionShowSpeedupWindow();
            actionShowDetailsSheet.Create(parent, questAction);

            questAction.ActionQueue.Add(actionShowDetailsSheet);
            StageQueue.Add(questAction);
        }

        public void AddQuestFinishFinalActions(Quest parent)
        {
            var questAction = new ActionStage
            {
                ParentQuest = parent,
                xmlName = parent.Id + "_final_finish_action",
                Name = parent.Id + "_final_finish_action"
            };
            // Same shape as the start variant, but with ActionTrackQuestCompleted and a
            // _final_finish_action suffix.
            ActionTrackQuestCompleted actionShowDetailsSheet = new ActionTrackQuestCompleted();
            actionShowDetailsSheet.Create(parent, questAction);

            questAction.ActionQueue.Add(actionShowDetailsSheet);

            StageQueue.Add(questAction);
        }

        public bool ReadXMLList(string path, Quest parent)
        {
            // An empty path fails at once without touching the asset loader.
            if (path == string.Empty)
                return false;

            // Looked up in the Actions group of settings XML assets; a missing asset is logged and
            // the method returns false.
            var asset = AssetBundlesLoader.Instance.GetSettingsXMLAsset("Actions", path);
            if (!asset)
            {
                Debug.LogErrorFormat("Asset not found {0}", path);
                return false;
            }

            try
            {
                var stream = new System.IO.MemoryStream(asset.bytes);
                XmlReader cutSceneXML = XmlReader.Create(stream);

                cutSceneXML.MoveToContent();
                // Stages are read only after a cutscene element is found; without one the method
                // returns false and queues nothing.
                if (cutSceneXML.ReadToFollowing("cutscene"))
                {

                }
                else
                {
                    return false;
                }

                // Each stage element's name attribute becomes both xmlName and Name. Stages are
                // appended in document order and kept only when ActionStage.ReadXML returns true,
                // so the method still returns true when some or all stages fail.
                while (cutSceneXML.ReadToFollowing("stage"))
                {
                    ActionStage newAction = new ActionStage();

                    newAction.xmlName = cutSceneXML.GetAttribute("name");
                    XmlReader actionsReader = cutSceneXML.ReadSubtree();
                    if (newAction.ReadXML(actionsReader, parent, newAction.xmlName))
                        StageQueue.Add(newAction);
                }
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
            return false;
        }

        public bool ReadXMLListSc(string path, Quest parent)
        {
            // Flattens every cutscene in the settings asset into StageQueue in order, copying each
            // stage node's name and weight; ReadActions always returns true, so every stage node
            // is queued.
            BaseCutSceneNode settings = AssetBundlesLoader.Instance.GetBundleAssetByName<BaseCutSceneNode>("settings", path, true);
            if (settings != null)
            {
                for (int i = 0; i < settings.cutscenes.Count; i++)
                {
                    List<BaseStageNode> stages = settings.cutscenes[i].stages;
                    for (int j = 0; j < stages.Count; j++)
                    {
                        ActionStage newAction = new ActionStage();
                        newAction.xmlName = stages[j].stageName;
                        newAction.BaseWeight = stages[j].weight;

                        if (newAction.ReadActions(stages[j], parent, newAction.xmlName))
                            StageQueue.Add(newAction);
                    }
                }
                return true;
            }
            Debug.Log("noAssetLoaded");
            return false;
        }

        public bool Start()
        {
            if (StageQueue.Count > 0)
            {
                // Only the head stage is started. An empty head cannot start, so it is flagged
                // finished and Update removes it; IsRunning is set either way.
                if (!StageQueue[0].Start())
                    StageQueue[0].IsFinished = true;
                IsRunning = true;
                return true;
            }
            return false;
        }

        public bool Stop()
        {
            // Drops every stage without calling ActionStage.Stop, so no stage-level AI resume
            // happens here; the save runs only when a StorageController instance exists.
            StageQueue.Clear();
            IsRunning = false;
            if (StorageController.HasInstance)
            {
                StorageController.Instance.SaveAll(false);
            }
            return true;
        }

        public void NextStage()
        {
            if (StageQueue.Count > 0)
            {
                // ForceFinish runs all remaining actions to their end state first. Stop follows
                // only for a stage that is still running, which also resumes character AI for
                // quest stages.
                StageQueue[0].ForceFinish();
                if (StageQueue[0].IsRunning)
                    StageQueue[0].Stop();
                StageQueue.RemoveAt(0);
            }
            // With no stage left the manager stops and saves; otherwise the new head is started.
            if (StageQueue.Count == 0)
            {
                Stop();
                return;
            }
            Start();
        }

        public void Pause(bool value)
        {
            _isPaused = value;
        }

        public void Update()
        {
            if (!IsRunning)
                return;

            if (_isPaused)
                return;

            if (StageQueue.Count == 0)
            {
                Stop();
                return;
            }

            bool nextStage = false;

            // Every running stage is updated, though normally only the head has been started. The
            // first stage found finished is removed and the loop ends, so at most one stage is
            // removed per frame.
            for (int i = 0; i < StageQueue.Count; i++)
            {
                if (StageQueue[i].IsRunning)
                    StageQueue[i].Update();

                if (StageQueue[i].IsFinished)
                {
                    StageQueue.RemoveAt(i);
                    nextStage = true;
                    break;
                }
            }

            // Start always targets index 0; for example, with S1 finished ahead of S2, S1 is
            // removed and S2 is started in the same frame.
            if (nextStage)
                Start();
        }
    }
}
