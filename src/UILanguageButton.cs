/*
 * A language choice button whose language name is its GameObject name, read in Start. Its owner
 * must set SettingsWindow and call AddListener; after that, a click asks the settings window to
 * switch to this language.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILanguageButton : MonoBehaviour, ILocalize
{
	public Image FlagImage;
	public TextMeshProUGUI TextAct;
	public TextMeshProUGUI TextNonAct;
	public UnityEngine.UI.Button ToggleBtn;
	[HideInInspector]
	public UISettingsWindow SettingsWindow;
	private string languageName;

	private void Start()
    {
        languageName = this.gameObject.name;
    }
    public void AddListener()
	{
		ToggleBtn.onClick.AddListener(OnThisButtonClick);
	}

	public void OnDestroy()
	{
		ToggleBtn.onClick.RemoveAllListeners();
	}

	private void OnThisButtonClick()
	{
		SettingsWindow.OnSwitchLanguage(languageName);
		TextAct.gameObject.SetActive(true);
	}

	private void Update()
	{
	}

	public void OnLanguageSwitch()
	{
        // Both labels show the same name, whichever one is active.
        TextAct.text = languageName;
	    TextNonAct.text = languageName;
    }
}
