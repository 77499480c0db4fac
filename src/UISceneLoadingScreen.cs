/*
 * Drives the scene loading screen. On open it activates the skin object matching the current
 * themed skin; a UIUpdater then keeps pushing the active loading mode's progress into the slider
 * and the label. Modes come from a fixed table holding one instance per enum value, and switching
 * modes while the screen is visible restarts the text handling and the updater. Closing stops the
 * updater, kills any loading text tween and hides the hint.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UISceneLoadingScreen : UIBaseWindow
{
	public enum LoadingMode
	{
		Default = 0,
		Resources = 1,
		Locations = 2
	}

	public float startDelay;

	public TMP_Text loadingTextElement;
	
	public Slider progressBar;
	public UIUpdater progressBarUpdater;

	public TMP_Text hintTextElement;
	public GameObject hintTextBackImage;
	public string[] hintTextKeys;
	
	public List<SkinObject> SkinObjects;
	Tween _loadingTextTween;

	/// <summary>
	/// One shared instance per LoadingMode; ChangeLoadingMode relies on these being the same
	/// objects, so a switch to the current mode is a no-op by reference.
	/// </summary>
	Dictionary<LoadingMode, BaseLoadingMode> _loadingModes = new Dictionary<LoadingMode, BaseLoadingMode>
	{
		{LoadingMode.Default, new DefaultLoadingMode()},
		{LoadingMode.Resources, new ResourcesLoadingMode()},
		{LoadingMode.Locations, new LocationsLoadingMode()}
	};

	BaseLoadingMode _currentLoadingMode;

	protected override void CreateWindow()
	{
		base.CreateWindow();
		
		// Stays on Default until ChangeLoadingMode is called, so progress reads as 1: a full bar
		// with no percentage.
		_currentLoadingMode = _loadingModes[LoadingMode.Default];
	}

	void SetLoadingSkin()
	{
		string skin = ResourceManager.GetGameSettings().GetCurrentTematicSkinName();
		
		// An empty skin name activates the "default" object but leaves the others as they are. A
		// named skin activates its matches and deactivates the rest. If nothing matches,
		// windowAnimation keeps its previous value.
		if( skin.Equals( String.Empty ) )
		{
			foreach (SkinObject item in SkinObjects)
			{
				if( item.name.Equals("default") )
				{
					item.gObj.SetActive(true);
					windowAnimation = item.gObj.GetComponent<UITweenWindowAnimation>();
				}
			}
		}
		else
		{
			foreach (SkinObject item in SkinObjects)
			{
				if (item.name.Equals(skin))
				{
					item.gObj.SetActive(true);
					windowAnimation = item.gObj.GetComponent<UITweenWindowAnimation>();
				}
				else
					item.gObj.SetActive(false);
			}
		}
	}

	public override void OpenWindow()
	{
		// The skin is chosen only when the screen was hidden, so reopening an already visible
		// screen keeps its current skin and animation.
		if (!IsWindowVisible())
		{
			SetLoadingSkin();
		}

		base.OpenWindow();

		AnimateLoadingText();
		progressBarUpdater.StartUpdater( UpdateProgressBar );
	}

	public override void CloseWindow()
	{
		base.CloseWindow();

		KillLoadingTween();
		HideRandomHintText();
		progressBarUpdater.StopUpdater();
	}

	public void ChangeLoadingMode( LoadingMode loadingMode )
	{
		// An enum value missing from the table throws KeyNotFoundException.
		BaseLoadingMode newLoadingMode = _loadingModes[loadingMode];
		
		if ( _currentLoadingMode != newLoadingMode )
		{
			_currentLoadingMode = newLoadingMode;
			
			if ( IsWindowVisible() )
			{
				AnimateLoadingText();
				progressBarUpdater.StartUpdater( UpdateProgressBar );
			}
		}
	}

	public void ShowRandomHintText()
	{
		hintTextBackImage.SetActive(true);
		// Integer Random.Range excludes its max, so the index falls in [0, Length); an empty
		// hintTextKeys yields 0 and throws on indexing.
		string randomHintKey = hintTextKeys[UnityEngine.Random.Range(0, hintTextKeys.Length)];
		string hintTextValue = Language.Get(randomHintKey, "Predefined");
		hintTextElement.text = hintTextValue;
	}

	public void HideRandomHintText()
	{
		hintTextBackImage.SetActive(false);
	}

	void AnimateLoadingText()
	{
		KillLoadingTween();
	}

	void KillLoadingTween()
	{
		if ( _loadingTextTween != null )
		{
			_loadingTextTween.Kill();
			_loadingTextTween = null;
		}
	}

	void UpdateProgressBar()
	{
		progressBar.value = _currentLoadingMode.GetProgressValue();
		UpdateProgresText();
	}

	void UpdateProgresText()
	{
		string progreessStartString = _currentLoadingMode.GetLoadingStartAnimationText();
		string progreessEndString = _currentLoadingMode.GetLoadingEndAnimationText();
		
		// When the progress text is empty, the label ends with a trailing space after the start
		// text.
		loadingTextElement.text =string.Format("{0} {1}",progreessStartString,GetProgressText());
	}

	string GetProgressText()
	{
		// Only exactly 1 shows no suffix; other values are truncated, e.g. 0.456 gives "(45%)" and
		// 0.999 gives "(99%)".
		if (  _currentLoadingMode.GetProgressValue()  == 1)
			return string.Empty;
		
		return string.Format("({0}%)",(int)( _currentLoadingMode.GetProgressValue() * 100));
	}
}
