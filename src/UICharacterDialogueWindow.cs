/*
 * Drives cutscene dialogue: shows the dialogue panel, types localized lines into a text field with
 * a tween, names the speaker on the left or right, and shows a speech bubble over the speaking
 * character in the game window. Dialogue objects are loaded by name from Resources on first use,
 * cached under the objects root, hidden whenever the panel hides and destroyed when the window
 * closes. An accept callback is armed together with the accept and skip buttons; skipping, and the
 * Android back button while the panel is shown, advance the action manager to the next stage.
 */
using Assets.Scripts.Cutscene;
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICharacterDialogueWindow : UIBaseWindow
{
    /// <summary>
    /// True between ShowDialoguePanel and HideDialoguePanel; gates the back-button skip.
    /// </summary>
    public bool IsDialoguePanelShown { get; private set; }
    public UIDialogueBubble DialogueBubble
    {
        // Resolved through the game UI window on every access rather than cached.
        get { return UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").dialogueBubble; }
    }

    public Image characterImage;
    public Image secondCharacterImage;
    public Image backImage;
    public TMP_Text characterNameTextElement;
    public TMP_Text characterNameRightTextElement;
    public TMP_Text dialogueTextElement;
    public GameObject goCharacterNameLeft;
    public GameObject goCharacterNameRight;
    public GameObject goAcceptButton;
    public GameObject goSkipButton;
    public Transform dialogueObjectsRoot;
    public UIElementBaseAnimation cutSceneAnaimtion;
    public UIElementBaseAnimation dialogueAnimation;
    /// <summary>
    /// Seconds per character; the whole line takes this times its length.
    /// </summary>
    public float dialogueTextAnimDuration;


    private System.Action _acceptButtonClick;
    private DG.Tweening.Tweener _textTweener;
    /// <summary>
    /// Keyed by prefab name under DialogueGO; filled by GetDialogueGO and emptied only by
    /// ClearDialogueObjects.
    /// </summary>
    private Dictionary<string, BaseDialogueGameObject> _dialogueObjects = new Dictionary<string, BaseDialogueGameObject>();

    protected override void CreateWindow()
    {
        base.CreateWindow();
        HideDialoguePanel(true);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        HideDialoguePanel(true);
        // Destroying the cached objects means the next cutscene instantiates them again.
        ClearDialogueObjects();
    }

    public override void TryCloseWindowByEscapeButton()
    {
        // When the panel is hidden the back press is ignored and the window stays open.
        if (IsDialoguePanelShown && Application.platform == RuntimePlatform.Android)
        {
            OnSkipButtonClick();
        }
    }

    public void OpenCutScene()
    {
        SwitchWindow(nameId);
        goAcceptButton.SetActive(false);
        goSkipButton.SetActive(false);
    }

    public void ShowDialoguePanel()
    {
        dialogueAnimation.ShowElement(UIAnimationMode.Force);
        IsDialoguePanelShown = true;
    }

    public void HideCutScene()
    {
        HideDialoguePanel(true);
        CloseWindow();
    }

    public void HideDialoguePanel(bool immediately = false)
    {
        dialogueAnimation.HideElement(immediately ? UIAnimationMode.Force : UIAnimationMode.Animated);
        HideAllDialogueObjects();
        IsDialoguePanelShown = false;
    }

    /// <summary>
    /// The bubble only gets a placeholder ellipsis, and only when a character with that name
    /// exists; the full line, after user-input substitution, is typed into the panel.
    /// </summary>
    public void ShowDialogText(string characterName, string textKey, DialogueNamePosition namePosition = DialogueNamePosition.Left)
    {
        var character = MonoSingleton<GameController>.Instance.GetCharacterByName(characterName);
        if (character != null)
        {
            DialogueBubble.Show(character, "...");
        }

        SetNameText(characterName, namePosition);
        string localizedText = Language.Get(textKey, "Dialogues");
        localizedText = TextUtils.ReplaceDialogueTextByUserInput(localizedText);
        AnimateDialogueText(localizedText);
    }

    public void ShowAcceptButton(Action acceptButtonClick)
    {
        goAcceptButton.SetActive(true);
        goSkipButton.SetActive(true);
        _acceptButtonClick = acceptButtonClick;
    }

    public void HideAcceptButton()
    {
        goAcceptButton.SetActive(false);
        goSkipButton.SetActive(false);
        _acceptButtonClick = null;
    }

    /// <summary>
    /// The callback runs before the buttons hide, and HideAcceptButton then clears it, so a second
    /// click does nothing until it is armed again.
    /// </summary>
    public void OnAcceptedButtonClick()
    {
        if (_acceptButtonClick != null)
        {
            _acceptButtonClick();
        }
        HideAcceptButton();
    }

    public void OnSkipButtonClick()
    {
        ActionManager.Instance.NextStage();
    }

    public void PlayDialogueAnimation(string dialogueObjectName, DialogueObjectActionType type, string actionValue)
    {
        // Creates the object on first use, so the name must match a prefab under DialogueGO in
        // Resources.
        BaseDialogueGameObject dialogueObject = GetDialogueGO(dialogueObjectName);
        dialogueObject.DoAction(type, actionValue);
    }

    public void ChangeDialogueSprite(string dialogueObjectName, DialogueGameObjectSpriteType spriteType, string spriteName)
    {
        var dialogueObject = GetDialogueGO(dialogueObjectName);
        // Falls back to a location asset when DialoguePrefabs has no prefab of that name.
        var characterPrefab = ResourceManager.GetResource<GameObject>("DialoguePrefabs", spriteName) ?? ResourceManager.GetLocationAsset<GameObject>(spriteName);
        dialogueObject.ChangeCharacterImage(spriteType, characterPrefab);
    }

    public bool IsAnimationPlaying(string dialogueObjectName)
    {
        BaseDialogueGameObject dialogueObject;
        // Unknown names report false instead of creating the object.
        if (_dialogueObjects.TryGetValue(dialogueObjectName, out dialogueObject))
        {
            return dialogueObject.IsActionPlaying();
        }
        return false;
    }

    private void AnimateDialogueText(string dialogueText)
    {
        // Killing the previous tween stops two lines typing into the field at once.
        if (_textTweener != null)
        {
            _textTweener.Kill();
        }
        dialogueTextElement.text = string.Empty;
        // Example: a 40-character line at 0.05 s per character types over 2 s.
        _textTweener = ((TextMeshProUGUI)dialogueTextElement).DOText(dialogueText, dialogueTextAnimDuration * dialogueText.Length);
    }

    private void SetNameText(string character, DialogueNamePosition namePosition = DialogueNamePosition.Left)
    {
        // Other enum values leave both name labels unchanged.
        switch (namePosition)
        {
            case DialogueNamePosition.Left:
                characterNameTextElement.text = GetLocalizedCharacterName(character);
                goCharacterNameLeft.SetActive(true);
                goCharacterNameRight.SetActive(false);
                break;
            case DialogueNamePosition.Right:
                characterNameRightTextElement.text = GetLocalizedCharacterName(character);
                goCharacterNameLeft.SetActive(false);
                goCharacterNameRight.SetActive(true);
                break;
        }
    }

    private string GetLocalizedCharacterName(string character)
    {
        return Language.Get(string.Format("CharacterName.{0}", character), "Dialogues");
    }

    private BaseDialogueGameObject GetDialogueGO(string dialogueObjectName)
    {
        if (!_dialogueObjects.ContainsKey(dialogueObjectName))
        {
            CreateDialogueGO(dialogueObjectName);
        }
        return _dialogueObjects[dialogueObjectName];
    }

    private void CreateDialogueGO(string dialogueObjectName)
    {
        var goPrefab = Resources.Load<GameObject>("DialogueGO/" + dialogueObjectName);
        var goObj = GameObject.Instantiate(goPrefab).GetComponent<BaseDialogueGameObject>();
        // Passing false keeps the prefab's local layout under the root.
        goObj.transform.SetParent(dialogueObjectsRoot, false);
        _dialogueObjects.Add(dialogueObjectName, goObj);

        SetRootDirty();
    }

    private void SetRootDirty()
    {
        // Toggling the root off and on re-runs its components' enable logic so it refreshes with
        // the new child.
        dialogueObjectsRoot.gameObject.SetActive(false);
        dialogueObjectsRoot.gameObject.SetActive(true);
    }

    private void HideAllDialogueObjects()
    {
        foreach (var dialogueObject in _dialogueObjects.Values)
        {
            // Objects stay cached; they are only told to hide.
            dialogueObject.DoAction(DialogueObjectActionType.Hide, string.Empty);
        }
    }

    private void ClearDialogueObjects()
    {
        foreach (var dialogueObject in _dialogueObjects.Values)
        {
            UnityEngine.GameObject.Destroy(dialogueObject.gameObject);
        }

        // Cleared after destroying so GetDialogueGO cannot return a destroyed object.
        _dialogueObjects.Clear();
    }
}
