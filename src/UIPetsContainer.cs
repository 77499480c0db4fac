/*
 * Pooled list of pet tiles, keyed by each pet's Id. It also drives pet selection, horizontal
 * scrolling, a level progress strip and the jump into a match-3 session. UpdateContainer syncs the
 * tiles with every pet from the MagicBox and selects the first one. Tiles call back into
 * SwitchAllPetTabs and ChangeTitleText when clicked. Pool elements are cast to UIPetAnimal
 * throughout, so the pool must create that type.
 */
using System.Collections.Generic;
using Assets.Scripts.Cutscene;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UIPetsContainer : UIContainerWithPool<UILockedObject, BaseLockedObject>
{
    public List<UIPetAnimal> PetAnimals = new List<UIPetAnimal>();
    public TMP_Text bottomTextElement;
    public Button PlayButton;
    [HideInInspector]
    public UIPetAnimal SelectedPetElement;
    public GameObject PogressContentArea;
    public ScrollRect PetsScrollRect;
    public ScrollRect PogressContentScrollRect;
    public UIPetProgressElement PogressElement;

    protected override string GetKey(BaseLockedObject origin)
    {
        return origin.Id;
    }

    public void UpdateContainer()
    {
        IEnumerable<PetAnimal> enumeratorSkins = MonoSingleton<GameController>.Instance.MagicBox.GetAllPetAnimals();
        
        bool needApply = true;
        foreach (PetAnimal origin in enumeratorSkins)
        {
            if (!Contains(origin))
            {
                Add(origin);
            }

            // The parent link and list entry are set on every pass, so tiles created earlier are
            // linked too; the Contains check keeps the list free of duplicates.
            GetByOrigin(origin).ParentContainer = this;

            if (!PetAnimals.Contains((UIPetAnimal)GetByOrigin(origin)))
            {
                PetAnimals.Add((UIPetAnimal)GetByOrigin(origin));
            }

            GetByOrigin(origin).UpdateImage();

            // Only the first pet in enumeration order is auto-selected on each refresh.
            if (needApply)
            {
                GetByOrigin(origin).OnIconSkinClick();
                needApply = false;
            }
        }
    }

    public UIPetAnimal GetOrigin(PetAnimal petAnimal)
    {
        return (UIPetAnimal) GetByOrigin(petAnimal);
    }

    public void SwitchAllPetTabs(UIPetAnimal uiSkin)
    {
        foreach (UIPetAnimal element in PetAnimals)
        {
            if (element.Equals(uiSkin))
            {
            }
            else
            {
                element.SetState(false);
            }
        }
    }

    public void ChangeTitleText(string text)
    {
        bottomTextElement.text = text;
    }

    public void RefreshSkinsText()
    {
        foreach (UIPetAnimal element in PetAnimals)
        {
            element.SetBottomTextValue();
        }
    }

    public void OpenStartMarch3Window()
    {
        if (MonoSingleton<ActionManager>.Instance.IsRunning)
        {
            return;
        }
        
        // Starts only for a selected pet that is unlocked and not Available; every other case
        // returns without changing the unlock type.
        if (SelectedPetElement == null || SelectedPetElement.Origin.Unlocked == false || SelectedPetElement.Origin.Available)
        {
            return;
        }
        
        MonoSingleton<GameController>.Instance.MagicBox.ChangeUnlockType(MagicBoxController.UnlockItemsType.PetsUnlock);
        
        // If a match-3 session already exists, only the unlock type changes. Otherwise SceneLoader
        // starts the session, or the scene loads directly when there is no SceneLoader instance.
        if (Match3Engine.SessionAssistant.main == null)
        {
            if (MonoSingleton<SceneLoader>.Instance == null)
            {
                SceneManager.LoadScene("Match3Scene");
            }
            else
            {
                MonoSingleton<SceneLoader>.Instance.TryStartMatch3();
            }
        }
    }

    private int[] GetRandomMatch3LevelsList(int minMatch3Level, int match3UnLockCount, int currentMatch3UnLockCount)
    {
        List<int> list = new List<int>();
        // Collects distinct random levels until their number equals the difference of the two
        // counts. Random.Range's int maximum is exclusive, so with counts 5 and 2, min 3 and
        // current level 10, this returns three distinct values from 3 to 9.
        while (list.Count < match3UnLockCount - currentMatch3UnLockCount)
        {
            int randomInt = Random.Range(minMatch3Level, MonoSingleton<GameController>.Instance.GetMatch3Level());
            if (!list.Contains(randomInt))
            {
                list.Add(randomInt);
            }
        }

        return list.ToArray();
    }

    public void PetProgressView(int match3LevelsCount, int currentCount)
    {
        ClearProgressArea();
        // Builds one element per level, numbered from 1, and needs a selected pet for the last
        // one. With 4 levels and currentCount 2, elements 1 and 2 are passed, 1 is Bottom, 2 Top,
        // 3 Bottom, and 4 is the Center showing the pet's sprite.
        for (int i = 1; i < match3LevelsCount + 1; i++)
        {
            UIPetProgressElement img = Instantiate(PogressElement);
            img.transform.SetParent(PogressContentArea.transform, false);
            if (i <= currentCount)
            {
                img.ChangeStatusToPassed();
            }
            
            img.SetTextValue(i.ToString());
            if (i == match3LevelsCount)
            {
                img.SetElementType(UIPetProgressElement.PrElementType.Center);
                img.SetPetSprite(SelectedPetElement.PhotoImage.sprite);
            }
            else if (i == 0 || i % 2 == 0)
            {
                img.SetElementType(UIPetProgressElement.PrElementType.Top);
            }
            else
            {
                img.SetElementType(UIPetProgressElement.PrElementType.Bottom);
            }
            
        }

    }

    public void ClearProgressArea()
    {
        foreach (Transform element in PogressContentArea.transform)
        {
            // Destroy is deferred to the end of the frame, so old elements still exist while new
            // ones are added in the same frame.
            Destroy(element.gameObject);
        }

        
        // Resets the strip to its right end and its content to the anchor.
        PogressContentScrollRect.horizontalNormalizedPosition = 1.0f;
        RectTransform rectTransform = PogressContentArea.transform as RectTransform;
        if (rectTransform != null) rectTransform.anchoredPosition = Vector3.zero;
    }
    
    public void MoveSkinsLeft()
    {
        // Each step moves a third of the scroll range and is clamped to [0, 1], so 0.2 steps left
        // to 0.
        PetsScrollRect.horizontalNormalizedPosition -= 0.33f;

        if (PetsScrollRect.horizontalNormalizedPosition <= 0.0f)
        {
            PetsScrollRect.horizontalNormalizedPosition = 0.0f;
        }
    }

    public void MoveSkinsRight()
    {
        PetsScrollRect.horizontalNormalizedPosition += 0.33f;

        if (PetsScrollRect.horizontalNormalizedPosition >= 1.0f)
        {
            PetsScrollRect.horizontalNormalizedPosition = 1.0f;
        }
    }
}
