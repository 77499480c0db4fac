/*
 * Drives a character's behaviour by picking weighted ActionStage entries and running them one at a
 * time from the head of ActionQueue. Stage sets load by name into AvailableActions, keyed by stage
 * name, either from XML or from a BaseNode asset when the game settings flag readFromScObj is on.
 * AddRandomActionToQueue picks a stage by weight and queues a duplicate of it. Update refreshes
 * conditions about once a second and starts, advances and removes the head stage. When
 * _ClearAfterRun is set, a one-off set falls back to the default set. The Load methods reset state
 * before choosing a set, and Pause, Enable and Finish stop stages and empty the queue.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Cutscene;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class MainCharacterAI : MonoBehaviour
{
    private const string CONFIG_PATH = "CharacterActions";

    private const string ACTIONS_DEFAULT = "DefaultIdle";
    private const string ACTIONS_START_GAME = "AliceOnStartGame";
    private const string ACTIONS_AFTER_MATCH3 = "AliceOnReturnFromMatch3";
    private const string ACTIONS_SPECIAL = "SpecialActions";
    public Dictionary<string, ActionStage> AvailableActions = new Dictionary<string, ActionStage>();
    public List<ActionStage> ActionQueue = new List<ActionStage>();

    public bool MainCharacter = false;
    public bool AiIsRunning = false;
    public bool IsPaused = false;
    public bool IsEnabled = true;
    public string characterName;
    public string currentActionName;
    public bool isOutsideCharacter;

    private ActionStage currentSpecialStage;

    private ActionStage _previousStage;
    private float _conditionTimer = 0;
    private bool _ClearAfterRun = false;
    private List<string> _keys = new List<string>();
    Passers.PassersData _passerData;
    /// <summary>
    /// When set and CanGetRandomAction is true, the entry at spamPointIndex replaces the default
    /// set name in LoadDefaultActions.
    /// </summary>
    public Passers.PassersData passerData
    {
        get
        {
            return _passerData;
        }
        set
        {
            _passerData = value;
        }
    }
    /// <summary>
    /// The head of the queue is the current stage; this returns null when the queue is empty.
    /// </summary>
    public ActionStage GetCurrentAction()
    {
        if (ActionQueue.Count == 0)
            return null;
        return ActionQueue[0];
    }
    /// <summary>
    /// Only the main character, and only after returning from Match3Scene, loads a set here. In
    /// every other case AvailableActions stays empty until a later load.
    /// </summary>
    public void Start()
    {
        if (!IsEnabled)
            return;
        if (MainCharacter)
        {
            string lastScene = SceneLoader.Instance.LastSceneName;
			switch (lastScene)
			{
				case "Match3Scene":
					LoadAfterMatch3Actions();
                    break;
            }
        }
    }
    /// <summary>
    /// Counts failed fallback loads so that Update stops calling LoadDefaultActions again after one
    /// failure. Only LoadStartGameActions resets it.
    /// </summary>
    private int tryLoadCount = 0;
    public void RestoreFromCache()
    {
        if (GameController.Instance && GameController.Instance.Actions != null)
        {
            GameController.Instance.Actions.ReplayActions(characterName);
        }
    }
    /// <summary>
    /// The name is built as characterName + "DefaultIdle_" + chapter id; for example, "Cat" in
    /// chapter "c1" gives "CatDefaultIdle_c1". Cache replay and StartIdle run even when the load
    /// fails. Clearing _ClearAfterRun lets the default set keep running instead of being reloaded
    /// after each stage.
    /// </summary>
    public bool LoadDefaultActions()
    {
        ClearActions();
        string uutId = Assets.Scripts.Quests.QuestSystem.Instance.CurrentChaperId;                
        string defaultActionsName = characterName + ACTIONS_DEFAULT + "_" + uutId;
        if (passerData != null && passerData.CanGetRandomAction())
        {
            defaultActionsName = passerData.logicCollection.Collection[passerData.spamPointIndex].name;
        }
        bool result = AddActionStage(defaultActionsName);

        RestoreFromCache();

        _ClearAfterRun = false;
        StartIdle();

        return result;
    }
    /// <summary>
    /// Falls back to the default set when the start-game file cannot be read, and resets
    /// tryLoadCount so later fallbacks are allowed again.
    /// </summary>
    public void LoadStartGameActions()
    {
        ClearActions();
        tryLoadCount = 0;
        if (AddActionStage(ACTIONS_START_GAME) == false)
        {
            LoadDefaultActions();
            return;
        }

        _ClearAfterRun = true;
        StartIdle();
    }
    /// <summary>
    /// The load result is ignored. If nothing loads, AvailableActions stays empty, and the next
    /// random pick loads the default set.
    /// </summary>
    public void LoadAfterMatch3Actions()
    {
        ClearActions();
        AddActionStage(ACTIONS_AFTER_MATCH3);

        _ClearAfterRun = true;
        StartIdle();
    }
    /// <summary>
    /// Finish, called through ClearActions, already empties the queue and sets AiIsRunning to
    /// false. This method does not restart the AI.
    /// </summary>
    public void LoadSpecialActions()
    {
        ClearActions();
        ActionQueue.Clear();
        string defaultActionsName = characterName + ACTIONS_SPECIAL;
        AddActionStage(defaultActionsName);
        _ClearAfterRun = true;
    }
    /// <summary>
    /// The special stage is placed in front of the saved queue and also held in
    /// currentSpecialStage, so Update runs it first. When it finishes, Update clears the field and
    /// removes it from the head. Stages that were running are stopped by Finish before the old
    /// queue is restored. The last line is needed because that same Finish call set AiIsRunning to
    /// false.
    /// </summary>
    public void RunRandomSpecialAction()
    {
        if (!AiIsRunning || currentSpecialStage != null)
            return;

        //Save current Actions and remove availables
        var bakActionQueue = new List<ActionStage>(ActionQueue);
        // A copy is kept because LoadSpecialActions clears the dictionary, so the earlier
        // available stages can be restored.
        var bakAvailableActions = new Dictionary<string, ActionStage>(AvailableActions);

        //Create a new queue with special stage ActionS
        LoadSpecialActions();
        AddRandomActionToQueue();
        if (ActionQueue.Count > 0)
        {
            currentSpecialStage = ActionQueue[0];
            //Add current Actions after the special stage
            bakActionQueue.Insert(0, currentSpecialStage);
        }
        AvailableActions = bakAvailableActions;
        ActionQueue = bakActionQueue;
        //Run it
        AiIsRunning = true;
    }
    private void ClearActions()
    {
        AvailableActions.Clear();
        Finish();
    }
    public void StartIdle()
    {
        AiIsRunning = true;
    }
    public void BreakStage()
    {
        if (ActionQueue.Count > 0)
        {
            var action = ActionQueue[0];
            if (AiIsRunning && action.IsRunning)
            {
                action.Stop();
            }
        }
    }
    public void Finish()
    {
        if (ActionQueue.Count > 0)
        {
            for (int i = 0; i < ActionQueue.Count; i++)
            {
                if (ActionQueue[i].IsRunning)
                {
                    ActionQueue[i].Stop();
                }
            }
            ActionQueue.Clear();
        }
        AiIsRunning = false;
    }

    public void Update()
    {
        if (!IsEnabled)
            return;
        if (ActionQueue.Count != 0)
        {
            currentActionName = ActionQueue[0].Name;
        }
        else
        {
            currentActionName = string.Empty;
        }

        // update conditions in all available stages every second to have actual information
        _conditionTimer += Time.deltaTime;

        // The timer is reset to 0 rather than reduced by one second, so the refresh interval is
        // slightly longer than a second.
        if (_conditionTimer > 1f)
        {
            bool hasAvailableStage = false;
            foreach (var action in AvailableActions)
            {                
                if (action.Value.UpdateConditions())
                    hasAvailableStage = true;                
            }

            // A one-off set with no stage whose conditions currently pass is replaced by the
            // default set. A failed load increments tryLoadCount so it is not retried every
            // second.
            if (_ClearAfterRun && hasAvailableStage == false && tryLoadCount == 0)
                if (!LoadDefaultActions())
                    tryLoadCount++;

            _conditionTimer = 0;
        }

        // work with action queue
        if (AiIsRunning && !IsPaused)
        {
            ActionStage currentAction = GetCurrentAction();
            // A running special stage takes precedence over the queue head.
            if (currentSpecialStage != null)
                currentAction = currentSpecialStage;
            if (currentAction == null)
            {
                GetNextAction();
                return;
            }

            if (currentAction.IsRunning)
            {
                currentAction.Update();
                return;
            }
            else if (currentAction.IsFinished)
            {
                currentSpecialStage = null;
                if (ActionQueue.Count > 0)
                {
                    ActionQueue.RemoveAt(0);
                    // After each finished stage of a one-off set, the default set is loaded, which
                    // also clears the queue.
                    if (_ClearAfterRun && tryLoadCount == 0)
                        if (!LoadDefaultActions())
                            tryLoadCount++;
                }
                return;
            }

            // Starts the current stage if it is not running.
            if (!currentAction.IsRunning)
                currentAction.Start();
        }
    }

    /// <summary>
    /// Outside characters ignore pausing. Pausing force-finishes every queued stage and drops
    /// AvailableActions. After unpausing, the next random pick therefore finds the pool empty and
    /// loads the default set.
    /// </summary>
    public void Pause(bool val)
    {
        if (isOutsideCharacter)
            return;
        IsPaused = val;
        if (val == true)
        {
            if (ActionQueue.Count > 0)
            {
                for (int i = 0; i < ActionQueue.Count; i++)
                {
                    ActionQueue[i].ForceFinish();
                }
                ClearActions();
                ActionQueue.Clear();
            }
        }
        if (IsPaused == false)
        {
            AiIsRunning = true;
        }
    }

    /// <summary>
    /// Disabling stops running stages and empties the queue but keeps AvailableActions and
    /// AiIsRunning. Start and Update return early while disabled.
    /// </summary>
    public void Enable(bool val)
    {        
        IsEnabled = val;

        if (val == false)
        {
            if (ActionQueue.Count > 0)
            {
                for (int i = 0; i < ActionQueue.Count; i++)
                {
                    if (ActionQueue[i].IsRunning)
                    {
                        ActionQueue[i].Stop();
                    }
                }
                ActionQueue.Clear();
            }
        }
    }

    private void GetNextAction()
    {
        // add new random action if queue is empty 
        if (ActionQueue.Count == 0)
        {
            AddRandomActionToQueue();
        }

        // start action if it's already not running
        if (ActionQueue.Count > 0 && !GetCurrentAction().IsRunning)
        {
            ActionQueue[0].Start();
        }
    }

    /// <summary>
    /// Each key is added to _keys as many times as its Weight. For example, weights A=1 and B=3
    /// give [A,B,B,B], so B is chosen 3 times in 4. The duplicate is queued so the stored stage
    /// stays reusable.
    /// </summary>
    private void AddRandomActionToQueue()
    {
        // An empty pool triggers a default load; if that fails, nothing is queued.
        if (AvailableActions.Count == 0)
            if (!LoadDefaultActions())
                return;

        //choose next stage
        _keys.Clear();
        foreach (var availableAction in AvailableActions)
        {            
            availableAction.Value.UpdateConditions();

            if (availableAction.Value.Weight <= 0)
                continue;
            for (int i = 0; i < availableAction.Value.Weight; i++)
            {                
                _keys.Add(availableAction.Key);                
            }
        }

        if (_keys.Count == 0)
            return;

        int rndIndex = Random.Range(0, _keys.Count);
        ActionQueue.Add(AvailableActions[_keys[rndIndex]].Duplicate());
    }

    public void RemoveActionsStage(string name)
    {
        if (AvailableActions.ContainsKey(name))
        {
            AvailableActions.Remove(name);
        }
    }

    /// <summary>
    /// Building stages go straight into the queue rather than into AvailableActions, and
    /// GetNextAction starts the head if it is not running.
    /// </summary>
    public void AddBuildingActionStage(BuildingActionData buildingActionData)
    {
        var stages = ResourceManager.GetGameSettings().readFromScObj ? ReadActionStagesSc(buildingActionData.Name, buildingActionData) : ReadActionStages(buildingActionData.Name, buildingActionData);

        if (stages == null)
            return;

        foreach (var action in stages)
        {
            ActionQueue.Add(action);
        }
        
        GetNextAction();
    }

    /// <summary>
    /// For duplicate names the stage loaded first is kept. With cache set, the path is recorded in
    /// GameController's pool so RestoreFromCache can load it again later.
    /// </summary>
    public bool AddActionStage(string path, bool cache = false)
    {
        var stages = ResourceManager.GetGameSettings().readFromScObj ? ReadActionStagesSc(path) : ReadActionStages(path);

        if (stages == null)
            return false;

        foreach (var action in stages)
        {
            string actionName = action.Name;
            if (!AvailableActions.ContainsKey(actionName))
            {
                AvailableActions.Add(actionName, action);
            }
        }

        if (cache)
            GameController.Instance.Actions.AddActionsToPool(characterName, path);        
        
        return true;
    }

    private List<ActionStage> ReadActionStages(string path, BuildingActionData buActData = null)
    {
        TextAsset textAsset = AssetBundlesLoader.Instance.GetSettingsXMLAsset(CONFIG_PATH, path);
        if (!textAsset)
        {
            Debug.LogFormat("Problem loading XML {0}", path);
            return null;
        }

        MemoryStream xmlStream = new MemoryStream(textAsset.bytes);
        XmlReader file = XmlReader.Create(xmlStream);

        List<ActionStage> stages = new List<ActionStage>();

        try
        {

            file.MoveToContent();
            while (file.ReadToFollowing("stage"))
            {
                string stageName = file.GetAttribute("name");
                // The weight is clamped to 0..10; "15" becomes 10 and "-2" becomes 0. A missing
                // attribute gives 0, because Convert.ToInt32 returns 0 for a null string.
                int weight = Convert.ToInt32(file.GetAttribute("weight"));
                if (weight < 0)
                    weight = 0;
                if (weight > 10)
                    weight = 10;

                ActionStage newStage = new ActionStage();
                newStage.BaseWeight = weight;

                if (buActData != null)
                {
                    newStage.BActionData = buActData;
                }
                // ReadSubtree limits parsing to this stage element. Stages whose ReadXML returns
                // false are dropped.
                XmlReader subTree = file.ReadSubtree();
                if (newStage.ReadXML(subTree, null, stageName))
                {
                    newStage.Owner = ActionStage.StageType.Character;
                    stages.Add(newStage);
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception discards the stages parsed so far and returns null, which callers
            // treat as a failed load.
            Debug.LogError(ex.Message);
            return null;
        }
        finally
        {
            file.Close();
        }
        return stages;
    }

    /// <summary>
    /// Unlike the XML path, weights are not clamped here. A missing asset returns null, while an
    /// asset with no stages returns an empty list, which AddActionStage still reports as success.
    /// </summary>
    private List<ActionStage> ReadActionStagesSc(string path, BuildingActionData buActData = null)
    {
        BaseNode rootConfig = AssetBundlesLoader.Instance.GetBundleAssetByName<BaseNode>("settings", path, true);
        if (rootConfig != null)
        {
            List<ActionStage> stages = new List<ActionStage>();
            for (int i = 0; i < rootConfig.stages.Count; i++)
            {
                BaseStageNode stage = rootConfig.stages[i];
                ActionStage newStage = new ActionStage();

                newStage.xmlName = stage.stageName;
                newStage.BaseWeight = stage.weight;

                if (buActData != null)
                {
                    newStage.BActionData = buActData;
                }
                if (newStage.ReadActions(stage, null, newStage.xmlName))
                {
                    newStage.Owner = ActionStage.StageType.Character;
                    stages.Add(newStage);
                }
            }

            return stages;
        }
        return null;
    }
}
