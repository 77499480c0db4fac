/*
 * Text-input popup. The caller passes a prompt, a character limit and an initial value to
 * OpenPopup and gets the text back through the callback. OnValidateInput checks each typed
 * character against the text it would produce, and the submit sprite shows whether the field is
 * non-empty. Submit, Enter, keypad Enter and Escape all go through OnSubmitButtonClick. It invokes
 * the callback as Accepted with the text and closes the window, but only when the field is
 * non-empty and a callback exists.
 */
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIUserInputWindow : UIPopupWindow
{
    private const string LATIN_SYMBOLS = "a-zA-ZА-Яа-яЁёЄєЇїÄäÖöÜüẞßÀàÂâÆæÇçÉéÈèÊêËëÎîÏïÔôŒœÙùÛûÜüŸÿàèéìíòóùúÁáÉéÍíÑñÓóÚúÜü¿¿ÇçĞğÖöŞşÜüÆæØøÅåÃÁÀÂÇÉÊÍÕÓÔÚÜãáàâçéêíõóôúü0-9_ ";

    public TMP_Text textElement;

    public TMP_InputField inputField;

    public TMP_Text placeHolderElement;

    public Image buttonImage;

    public Sprite validNameButton;

    public Sprite invalidNameButton;

    /// <summary>
    /// Anchored at both ends, so the whole text must use characters from this set, which includes
    /// digits, underscore and space; an empty string also matches.
    /// </summary>
    private Regex _latinSymbolsRegex = new Regex(@"^[a-zA-ZА-Яа-яЁёЄєЇїÄäÖöÜüẞßÀàÂâÆæÇçÉéÈèÊêËëÎîÏïÔôŒœÙùÛûÜüŸÿàèéìíòóùúÁáÉéÍíÑñÓóÚúÜü¿¿ÇçĞğÖöŞşÜüÆæØøÅåÃÁÀÂÇÉÊÍÕÓÔÚÜãáàâçéêíõóôúü0-9_ ]*$");

    /// <summary>
    /// Fails when the text starts with a space or is empty.
    /// </summary>
    private Regex _firstNoSpaceRegex = new Regex(@"^[^ ]");

    /// <summary>
    /// Matches any run of two or more spaces anywhere in the text.
    /// </summary>
    private Regex _multipleSpaces = new Regex(@"[ ]{2,}");

    protected override void CreateWindow()
    {
        base.CreateWindow();
        this.UpdateSubmitButtonSprite(string.Empty);
        // onValidateInput runs for each typed character; returning the null character rejects it.
        this.inputField.onValueChanged.AddListener(this.UpdateSubmitButtonSprite);
        this.inputField.onValidateInput = this.OnValidateInput;
    }

    public override void TryCloseWindowByEscapeButton()
    {
        this.OnSubmitButtonClick();
    }

    public void OpenPopup(Action<PopupCallbackParameters> callback, UserInputPopupParameters parameters)
    {
        this.UpdateSubmitButtonSprite(string.Empty);
        this.placeHolderElement.text = Language.Get("EnterText", "Dialogues");
        this.textElement.text = parameters.Text;
        // The limit and text are set after base.OpenPopup. Assigning the text fires
        // onValueChanged, which refreshes the button sprite.
        base.OpenPopup(callback);
        
        this.inputField.characterLimit = parameters.CharacterLimit;
        
        if(!string.IsNullOrEmpty(parameters.InitialValue))
        {
            this.inputField.text = parameters.InitialValue;
        } else
        {
            this.inputField.text = string.Empty;
        }
    }

    public void OnSubmitButtonClick()
    {
        if (this.IsInputValid())
        {
            // With no callback the window stays open.
            if (this._callback == null)
            {
                return;
            }

            this._callback.Invoke(new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted, CustomData = this.inputField.text });
            this.CloseWindow();
        }
    }

    private void UpdateSubmitButtonSprite(string arg0)
    {
        this.buttonImage.sprite =
            this.IsInputValid() ? this.validNameButton : this.invalidNameButton;
    }

    private bool IsInputValid()
    {
        return !string.IsNullOrEmpty(this.inputField.text);
    }

    private char OnValidateInput(string text, int charIndex, char ch)
    {
        // Checks run on the text as it would look with ch inserted. Typing a second space after
        // "Ann " gives "Ann  ", which the multiple-spaces check rejects.
        string testText = text.Insert(charIndex, ch.ToString());

        // The latin-only check applies only when the current language's input_filter entry in the
        // Common table is latin; other languages skip it.
        var filter = Language.Get("input_filter", "Common");
        if ("latin".Equals(filter))
        {
            if (!this._latinSymbolsRegex.IsMatch(testText))
            {
                return '\0';
            }
        }

        if (!this._firstNoSpaceRegex.IsMatch(testText))
        {
            return '\0';
        }

        if (this._multipleSpaces.IsMatch(testText))
        {
            return '\0';
        }

        return ch;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            this.OnSubmitButtonClick();
        }
    }
}
