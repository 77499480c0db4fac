/*
 * Models one building's construction and customization as a state machine and drives its scene
 * object. Skins come from XML in three groups: one default skin, progress skins for the building
 * and built states, and customization options bought with coins. Skin changes and the build timer
 * resolve the skin for the current state in GetCurrentBuildingSkin and pass its name plus a
 * transition type to the attached BuildingGameObject. The quest given to StartTimedBuild receives
 * clicks: a speed-up popup while building, completion while waiting. Purchases and applied options
 * are saved through the storage controller.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

public class Building
{
    /// <summary>
    /// Lifecycle states; GetCurrentBuildingSkin, the skin child objects and the UI icons all choose
    /// their behaviour from this value.
    /// </summary>
    public enum State
    {
        Default,
        Progress,
        Building,
        WaitingForButton,
        Built,
        Customizeable
    }

    public string buildingName;
    public BuildingGameObject Object;
    /// <summary>
    /// Customization skins keyed by name (XML type "final" or any unrecognized type); membership
    /// here is what lets FinishTimedBuild make the building customizable.
    /// </summary>
    public Dictionary<string, BuildingSkinOption> SkinOptions;
    /// <summary>
    /// Progress skins keyed by name (XML type "progress"), used in the Progress, Built, Building
    /// and WaitingForButton states.
    /// </summary>
    public Dictionary<string, BuildingSkinOption> SkinProgress;
    public BuildingSkinOption DefaultSkin;
    /// <summary>
    /// Name of the selected skin; it may belong to either dictionary, and the current state decides
    /// which one is searched.
    /// </summary>
    public string CurrentSkin { get; private set; }

    private State _currentState;
    public State CurrentState { get { return _currentState; } }

    public Quest Parent;

    /// <summary>
    /// Sets the state without refreshing the scene object, so a later SetGameObject or skin change
    /// must push the visual.
    /// </summary>
    public void SetInitialState(State state)
    {
        _currentState = state;
    }

    /// <summary>
    /// Marks the building built and switches to the named progress skin; names that are not
    /// progress skins leave state and skin untouched.
    /// </summary>
    public void StepProgress(string name)
    {
        if (SkinProgress.ContainsKey(name))
        {
            // State changes before the skin so the lookup in GetCurrentBuildingSkin searches the
            // progress skins rather than falling back to the default.
            _currentState = State.Built;
            ChangeProgressSkin(name);
        }
    }

    /// <summary>
    /// Called when the build timer ends: the building waits for the player's button, the object
    /// plays a progress transition and the camera moves to it.
    /// </summary>
    public void BuildTimerTimeout(bool timerSkipped = false)
    {
        _currentState = State.WaitingForButton;
        UpdateGameObjectCurrentSkin(BuildingTransitionType.Progress);


        if (Object != null)
        {
            Object.AimCamera();
        }
    }

    /// <summary>
    /// Records the quest that later clicks act on; no visual refresh happens here.
    /// </summary>
    public void StartTimedBuild(Quest parent)
    {
        Parent = parent;
        _currentState = State.Building;
    }

    /// <summary>
    /// Ends a timed build as customizable when the current skin is a customization option,
    /// otherwise as plain built; the scene object is not updated here.
    /// </summary>
    public void FinishTimedBuild()
    {
        if (SkinOptions.ContainsKey(CurrentSkin))
        {
            _currentState = State.Customizeable;
        }
        else
        {
            _currentState = State.Built;
        }
    }

    public void Build()
    {
        _currentState = State.Built;
    }

    public void MakeCustomizeable()
    {
        _currentState = State.Customizeable;
    }

    /// <summary>
    /// Returns the first entry the options dictionary enumerates; First throws when there are no
    /// options.
    /// </summary>
    public BuildingSkinOption GetDefaultCustomizeSkin()
    {
        return SkinOptions.First().Value;
    }

    public void SetInitialSkin(string skinName)
    {
        CurrentSkin = skinName;
    }

    public void ChangeProgressSkin(string skinName)
    {
        if (SkinProgress.ContainsKey(skinName))
        {
            CurrentSkin = skinName;
            UpdateGameObjectCurrentSkin(BuildingTransitionType.Progress);
        }
    }

    public void ChangeCustomizeSkin(string skinName, BuildingTransitionType transitionType = BuildingTransitionType.None)
    {
        if (SkinOptions.ContainsKey(skinName))
        {
            CurrentSkin = skinName;
            UpdateGameObjectCurrentSkin(transitionType);
        }
    }

    /// <summary>
    /// Resolves the skin for the current state, e.g. state Customizeable with a CurrentSkin found
    /// only in SkinProgress falls through to DefaultSkin, while Building and WaitingForButton try
    /// progress skins first and then options. The Default state always yields DefaultSkin.
    /// </summary>
    public BuildingSkinOption GetCurrentBuildingSkin()
    {
        switch (CurrentState)
        {
            case State.Progress:
            case State.Built:
                if (SkinProgress.ContainsKey(CurrentSkin))
                {
                    return SkinProgress[CurrentSkin];
                }
                break;
            case State.Customizeable:
                if (SkinOptions.ContainsKey(CurrentSkin))
                {
                    return SkinOptions[CurrentSkin];
                }
                break;
            case State.Building:
            case State.WaitingForButton:
                if (SkinProgress.ContainsKey(CurrentSkin))
                {
                    return SkinProgress[CurrentSkin];
                }
                else if (SkinOptions.ContainsKey(CurrentSkin))
                {
                    return SkinOptions[CurrentSkin];
                }
                break;
        }
        return DefaultSkin;
    }

    /// <summary>
    /// Applies an option without charging coins: marks it purchased, switches to it with the
    /// free-customization transition and saves; ignored unless customizable.
    /// </summary>
    public void GetFreeCustomization(BuildingSkinOption skinOption)
    {
        if (!IsCustomizable()) return;

        skinOption.Purchased = true;
        ChangeCustomizeSkin(skinOption.Name, BuildingTransitionType.FreeCustomization);
        MonoSingleton<StorageController>.Instance.SaveAll();
    }

    /// <summary>
    /// Charges the price and marks the option purchased without applying it; TryUpdateCustomization
    /// applies it. Returns false when not customizable or the coins cannot be spent.
    /// </summary>
    public bool BuyCustomiazation(BuildingSkinOption skinOption)
    {
        if (!IsCustomizable()) return false;
        if (!MonoSingleton<GameController>.Instance.TrySpendCoins(skinOption.Price)) return false;

        skinOption.Purchased = true;
        MonoSingleton<StorageController>.Instance.SaveAll();
        return true;
    }

    /// <summary>
    /// Switches to an already purchased option with no transition animation and saves.
    /// </summary>
    public bool TryUpdateCustomization(BuildingSkinOption skinOption)
    {
        if (!IsCustomizable() || !skinOption.Purchased) return false;

        ChangeCustomizeSkin(skinOption.Name);
        MonoSingleton<StorageController>.Instance.SaveAll();
        return true;
    }

    public bool IsDefaultState()
    {
        return CurrentState == State.Default;
    }

    /// <summary>
    /// Both Built and Customizeable count as built.
    /// </summary>
    public bool IsBuilt()
    {
        return CurrentState == State.Built || CurrentState == State.Customizeable;
    }

    /// <summary>
    /// Links the scene object both ways before refreshing it, because its UpdateSkin reads
    /// Parent.CurrentState.
    /// </summary>
    public void SetGameObject(BuildingGameObject o)
    {
        Object = o;
        o.Parent = this;

        UpdateGameObjectCurrentSkin();
    }

    public bool IsCustomizable()
    {
        return CurrentState == State.Customizeable;
    }

    public void StartBuildingCustomize()
    {
        if (IsCustomizable())
        {
            UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").OpenCustomizeBuildingWindow(this, (x) => { });
        }
    }


    /// <summary>
    /// While building this opens the speed-up popup for the parent quest; while waiting for the
    /// button it completes the quest; other states or a null parent do nothing.
    /// </summary>
    public void OnBuildingClick()
    {
        switch (CurrentState)
        {
            case State.Building:
                if (Parent != null)
                {
                    UISpeedUpPopup speedUpWindow = UIMainController.Instance.GetWindow<UISpeedUpPopup>("SpeedUpPopup");
                    speedUpWindow.OpenPopup((x) => { }, Parent);
                }
                break;
            case State.WaitingForButton:
                if (Parent != null)
                {
                    Parent.Complete();
                }
                break;
        }
    }

    public void UpdateGameObjectCurrentSkin(BuildingTransitionType transitionType = BuildingTransitionType.None)
    {
        UpdateGameObjectSkin(GetCurrentBuildingSkin().Name, transitionType);
    }

    /// <summary>
    /// A missing scene object or an empty name is ignored, so the model can change before an object
    /// is attached.
    /// </summary>
    public void UpdateGameObjectSkin(string skinName, BuildingTransitionType transitionType = BuildingTransitionType.None)
    {
        if (Object != null && !string.IsNullOrEmpty(skinName))
        {
            Object.UpdateSkin(skinName, transitionType);
        }
    }

    /// <summary>
    /// Rebuilds both skin dictionaries from every "skin" element after the reader's position, then
    /// shows the default skin. Missing price or notpurchasable attributes convert to 0 and false,
    /// purchase flags start false, and a repeated name within one group makes Add throw.
    /// </summary>
    public bool ReadXml(XmlReader reader)
    {
        // Existing dictionaries are cleared rather than replaced, so anything holding them sees
        // the reloaded contents.
        if (SkinOptions == null)
        {
            SkinOptions = new Dictionary<string, BuildingSkinOption>();
        }
        else
        {
            SkinOptions.Clear();
        }

        if (SkinProgress == null)
        {
            SkinProgress = new Dictionary<string, BuildingSkinOption>();
        }
        else
        {
            SkinProgress.Clear();
        }

        reader.MoveToContent();
        while (reader.ReadToFollowing("skin"))
        {
            string type = reader.GetAttribute("type");

            BuildingSkinOption option = new BuildingSkinOption();
            option.BuildingId = buildingName;
            option.Name = reader.GetAttribute("name");
            option.Price = Convert.ToInt32(reader.GetAttribute("price"));
            option.NotPurchasable = System.Convert.ToBoolean(reader.GetAttribute("notpurchasable"));
            option.UISprite = reader.GetAttribute("uisprite");
            option.Purchased = false;

            switch (type)
            {
                case "default":
                    DefaultSkin = option;
                    break;
                case "progress":
                    SkinProgress.Add(option.Name, option);
                    break;
                case "final":
                default:
                    SkinOptions.Add(option.Name, option);
                    break;
            }
        }

        UpdateGameObjectSkin(DefaultSkin.Name);
        return true;
    }

    private void OnBuildingChange(State oldState, string oldSkin, State newState, string newSkin)
    {
        Debug.Log(string.Format("{0} {1} {2} {3}", oldState, oldSkin, newState, newSkin));
    }

}
