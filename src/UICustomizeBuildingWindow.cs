/*
 * Lets the player preview and pick a skin for one building. OpenCustomizeBuildingWindow records
 * the building, the callback and the building's current skin, then rebuilds pooled list elements
 * from its skin options; clicking an element previews that skin on the building. Accept applies
 * the selection, buying it first when needed or granting it in free mode. Decline reverts the
 * preview or, in free mode, applies the default skin. Both paths end in
 * CloseCustomizeBuildingWindow, which logs analytics, fires the callback and closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICustomizeBuildingWindow : UIBaseWindow
{
	public UICustomizeBuildingElement customizeBuildingTemplate;
	public Transform customizeBuildingsRoot;

	public UIAdvancedLayoutGroup advancedLayoutGroup;
	public UICustomizeBuildingHint hintElement;
	public GameObject elementsPoolContainer;

	/// <summary>
	/// Cleared in CloseWindow, so a later close never invokes the previous caller's callback.
	/// </summary>
	Action<PopupCallbackParameters> _callback;
	Building _targetBuilding;
	/// <summary>
	/// Skin the building had when the window opened; TrackBuildingCustomized compares against it.
	/// </summary>
	BuildingSkinOption _skinAfter;
	BuildingSkinOption _selectedSkin;
	
	bool _freeCustomization;
	
	UIPool<UICustomizeBuildingElement> _elementsPool;
	
	List<UICustomizeBuildingElement> _list = new List<UICustomizeBuildingElement>();
	
	protected override void CreateWindow()
	{
		base.CreateWindow();
		
		// The pool is built only here, so OpenCustomizeBuildingWindow depends on CreateWindow
		// having run first.
		_elementsPool = new UIPool<UICustomizeBuildingElement>( customizeBuildingTemplate, customizeBuildingsRoot, 3, elementsPoolContainer );
	}
	
	public override void OpenWindow()
	{
		base.OpenWindow();

		hintElement.HideHint();
	}
	
	public override void CloseWindow()
	{
		_callback = null;
		
		base.CloseWindow();
	}

	/// <summary>
	/// Escape behaves exactly like decline, reverting or resetting the skin before closing.
	/// </summary>
	public override void TryCloseWindowByEscapeButton()
	{
		OnDeclineButtonClick();
	}

	public void OpenCustomizeBuildingWindow( Building building, Action<PopupCallbackParameters> callback, bool freeCustomization = false )
	{
		SwitchWindow( nameId );
		_callback = callback;
		
		_targetBuilding = building;
		_skinAfter = _targetBuilding.GetCurrentBuildingSkin();
		_selectedSkin = _targetBuilding.GetCurrentBuildingSkin();

		_freeCustomization = freeCustomization;

		Dictionary<string, BuildingSkinOption> skinOptions = _targetBuilding.SkinOptions;
		
		// Old elements go back to the pool before refilling, so _list order matches this fill
		// order, which SelectBuildingSkin indexes into.
		ClearElements();
		FillElements( skinOptions.Values );
	}

	public void OnAcceptButtonClick()
	{
		if (_freeCustomization)
		{
			_targetBuilding.GetFreeCustomization(_selectedSkin);
			CloseCustomizeBuildingWindow();
			return;
		}
		// An unpurchased skin is bought first; if buying a purchasable skin fails, the preview is
		// reverted and the bank popup opens.
		if (!_selectedSkin.Purchased)
		{
			if (!_targetBuilding.BuyCustomiazation(_selectedSkin))
			{
				if (!_selectedSkin.NotPurchasable)
				{
					_targetBuilding.UpdateGameObjectCurrentSkin(BuildingTransitionType.None);
					UIBankPopup window = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
					
					window.OpenPopup(delegate
					{
						return;
					});
				}
			}
		}
		
		_targetBuilding.TryUpdateCustomization(_selectedSkin);

		CloseCustomizeBuildingWindow();
	}

	public void OnDeclineButtonClick()
	{
		if (_freeCustomization)
		{
			_targetBuilding.GetFreeCustomization(_targetBuilding.GetDefaultCustomizeSkin());
			CloseCustomizeBuildingWindow();
			return;
		}
		
		// Restores the building's stored skin, dropping whatever skin was previewed.
		_targetBuilding.UpdateGameObjectCurrentSkin(BuildingTransitionType.None);
		CloseCustomizeBuildingWindow();
	}

	void ClearElements()
	{
		_elementsPool.DestroyAll();
		
		_list.Clear();
	}

	void FillElements( IEnumerable<BuildingSkinOption> skinOptions )
	{
		foreach ( BuildingSkinOption skinOption in skinOptions )
		{
			// Hides skins that can't be bought and aren't owned; owned or buyable skins are
			// listed.
			if (skinOption.NotPurchasable && !skinOption.Purchased) continue;
			
			UICustomizeBuildingElement element = CreateNewElement();
			element.SetSkin( skinOption );
		}
		
		advancedLayoutGroup.RebuildLayout();
	}

	UICustomizeBuildingElement CreateNewElement()
	{
		UICustomizeBuildingElement newElement = _elementsPool.Get();
		
		newElement.transform.SetParent( customizeBuildingsRoot, false );
		// The lambda captures this element, so each click reports its own element.
		newElement.button.onClick.AddListener( () => OnElementClick( newElement ) );
		_list.Add( newElement );

		return newElement;
	}

	void OnElementClick( UICustomizeBuildingElement element )
	{
		hintElement.ShowHint(element, _freeCustomization);
		_selectedSkin = element.SkinOption;
		_targetBuilding.UpdateGameObjectSkin( element.SkinOption.Name, BuildingTransitionType.None );
	}

	void CloseCustomizeBuildingWindow()
	{
		TrackBuildingCustomized();
		
		if ( _callback != null )
		{
			// Reported as Accepted for accept and decline alike.
			_callback.Invoke( new PopupCallbackParameters { CallbackType = PopupCallbackType.Accepted } );
		}
		
		// Must run after the callback, since CloseWindow nulls _callback.
		CloseWindow();
	}

	void TrackBuildingCustomized()
	{
		if ( !AnalyticsController.HasInstance ) return;

		BuildingSkinOption skinOptionAfter = _targetBuilding.GetCurrentBuildingSkin();

		// Free mode always logs; otherwise it logs only when the current skin differs (!=) from
		// the one recorded at open.
		if ( _freeCustomization || _skinAfter != skinOptionAfter )
		{
			AnalyticsController.Instance.TrackBuildingCustomized(_targetBuilding.buildingName,skinOptionAfter.Name);
		}
	}

	public void SelectBuildingSkin(int index)
	{
		// The index counts only listed elements, so filtered-out skins are skipped; an index out
		// of range throws.
		OnElementClick(_list[index]);
	}
}
