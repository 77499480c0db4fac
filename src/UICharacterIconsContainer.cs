/*
 * Keeps at most one eat-state icon per character, keyed by characterName. A new icon is built from
 * the prefab for the requested state, placed under iconsRoot, given this container's
 * RectTransform, and attached to the character. When a character already has an icon of a
 * different state it is swapped; the same state leaves it untouched. Awake builds the prefab
 * lookup and must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICharacterIconsContainer : MonoBehaviour
{
    public UICharacterIconNeedEatState NeedEatStatePrefab;
    public UICharacterIconGetRewardState GetRewardButtonStatePrefab;

    public Transform iconsRoot;

    /// <summary>
    /// Characters that share a characterName share one icon slot.
    /// </summary>
    private Dictionary<string, UICharactersIconBase> _icons = new Dictionary<string, UICharactersIconBase>();
    private Dictionary<PetAnimal.EatState, UICharactersIconBase> _prefabs;

    private void Awake()
    {
        _prefabs = new Dictionary<PetAnimal.EatState, UICharactersIconBase>
        {
            { PetAnimal.EatState.NeedEat, NeedEatStatePrefab },
            { PetAnimal.EatState.GetReward, GetRewardButtonStatePrefab },
        };
    }

    public void AddCharacterIcon(CharacterSystem.BaseCharacter character, PetAnimal.EatState type)
    {
        string characterName = character.characterName;
        if (_icons.ContainsKey(characterName))
        {
            UICharactersIconBase oldIcon = _icons[characterName];
            if (type != oldIcon.GetIconType())
            {
                UICharactersIconBase buildingIcon = CreateBuildingIcon(type);
                buildingIcon.AttachToBuilding(character);
                // The new icon is stored before the old one is destroyed, so the map always holds
                // a live icon.
                _icons[characterName] = buildingIcon;
                DestroyCharacterIcon(oldIcon);
            }
        }
        else
        {
            UICharactersIconBase buildingIcon = CreateBuildingIcon(type);
            buildingIcon.AttachToBuilding(character);
            _icons.Add(characterName, buildingIcon);
        }
    }

    public void RemoveCharacterIcon(CharacterSystem.BaseCharacter character)
    {
        string characterName = character.characterName;
        // Removing a character with no icon is a no-op.
        if (_icons.ContainsKey(characterName))
        {
            UICharactersIconBase icon = _icons[characterName];
            _icons.Remove(characterName);
            DestroyCharacterIcon(icon);
        }
    }
    private UICharactersIconBase CreateBuildingIcon(PetAnimal.EatState type)
    {
        // A state with no prefab entry throws KeyNotFoundException.
        UICharactersIconBase icon = ((GameObject)Instantiate(_prefabs[type].gameObject)).GetComponent<UICharactersIconBase>();
        icon.transform.SetParent(iconsRoot, false);
        MakeDirtyIconsRoot();
        icon.parentRectTransform = transform as RectTransform;
        return icon;
    }

    private void DestroyCharacterIcon(UICharactersIconBase icon)
    {
        Destroy(icon.gameObject);
    }

    /// <summary>
    /// Deactivating and reactivating the root in one call re-runs OnDisable and OnEnable on it and
    /// its active children, so enable-time refreshes happen.
    /// </summary>
    private void MakeDirtyIconsRoot()
    {
        iconsRoot.gameObject.SetActive(false);
        iconsRoot.gameObject.SetActive(true);
    }
}
