/*
 * Loads character skins and pet animals from a settings XML asset and shop elements from a
 * UIShopData bundle asset into id-keyed dictionaries, then overlays saved progress onto them.
 * ReadXml and ReadUIShopElementsData must both run before ApplyProgress, because progress is
 * applied only to ids already present. Applying pet progress can also create the pet's character
 * when it is unlocked but not yet cached by StorageController. The lookups return null for unknown
 * ids rather than throwing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using System.Xml;
using System.IO;

public class MagicBoxController
{
    private const string XML_NAME = "magicbox";
    

    private Dictionary<string, CharacterSkin> _characterSkins = new Dictionary<string, CharacterSkin>();
    private Dictionary<string, PetAnimal> _petAnimals = new Dictionary<string, PetAnimal>();
    private Dictionary<string, ShopElement> _shopElements = new Dictionary<string, ShopElement>();
    public enum UnlockItemsType { SkinsUnlock = 0, PetsUnlock = 1 , GrowArea = 2 }

    /// <summary>
    /// Returns null rather than an empty sequence when no skins are loaded, so callers must check
    /// for null before enumerating.
    /// </summary>
    public IEnumerable<CharacterSkin> GetAllCharacterSkins()
    {
        if (_characterSkins.Count == 0)
            return null;

        return _characterSkins.Values;
    }

    public IEnumerable<PetAnimal> GetAllPetAnimals()
    {
        return _petAnimals.Values;
    }

    public IEnumerable<ShopElement> GetAllShopElements()
    {
        return _shopElements.Values;
    }

    /// <summary>
    /// A null petId throws from ContainsKey; only GetCharacterSkinByName guards against null or
    /// empty ids.
    /// </summary>
    public PetAnimal GetPetAnimalByName(string petId)
    {
        if (!_petAnimals.ContainsKey(petId))
            return null;

        return _petAnimals[petId];
    }

    /// <summary>
    /// Checks run in order: no skins loaded, null or empty id, unknown id; each returns null, so a
    /// null id never reaches the dictionary.
    /// </summary>
    public CharacterSkin GetCharacterSkinByName(string skinId)
    {
        if (_characterSkins.Count == 0)
            return null;

        if (string.IsNullOrEmpty(skinId))
            return null;

        if (!_characterSkins.ContainsKey(skinId))
            return null;

        return _characterSkins[skinId];
    }

    public ShopElement GetShopElementByName(string shopElementId)
    {
        if (!_shopElements.ContainsKey(shopElementId))
            return null;

        return _shopElements[shopElementId];
    }

    public void SetSelectedSkin(CharacterSkin skin)
    {
    }


    public void ChangeUnlockType(UnlockItemsType type)
    {
    }

   /// <summary>
   /// Parses the wardrope and petanimals sections the same way the journal loader does: each
   /// section clears its dictionary, keeps the first entry for a duplicate id, and any exception
   /// logs and returns false with whatever was read so far left in place.
   /// </summary>
   public bool ReadXml()
    {
        TextAsset xmlasset = MonoSingleton<AssetBundlesLoader>.Instance.GetSettingsXMLAsset(null, XML_NAME);
        if (!xmlasset)
        {
            Debug.Log("Problem loading journal XML");
            return false;
        }
        // The memory stream and reader are closed in finally whether parsing succeeds or fails.
        MemoryStream mst = new MemoryStream(xmlasset.bytes);
        XmlReader xmlread = XmlReader.Create(mst);

        try
        {
            xmlread.MoveToContent();
            while (xmlread.Read())
            {
                if (xmlread.NodeType == XmlNodeType.Element)
                {
                    switch (xmlread.Name)
                    {
                        case "wardrope":
                            {
                                var subread = xmlread.ReadSubtree();
                                subread.MoveToContent();
                                _characterSkins.Clear();

                                while (subread.ReadToFollowing("characterskin"))
                                {
                                    var characterSkin = new CharacterSkin();

                                    characterSkin.Id = subread.GetAttribute("id");
                                    characterSkin.CharacterName = subread.GetAttribute("characterName");

                                    if (!_characterSkins.ContainsKey(characterSkin.Id))
                                    {
                                        _characterSkins.Add(characterSkin.Id, characterSkin);
                                    }
                                }
                            }
                            break;
                        case "petanimals":
                            {
                                var subread = xmlread.ReadSubtree();
                                subread.MoveToContent();
                                _petAnimals.Clear();

                                while (subread.ReadToFollowing("pet"))
                                {
                                    var petAnimal = new PetAnimal();
                                    // Position, eating count and eating interval come from
                                    // attributes on the pet element itself, read before descending
                                    // into its children.
                                    petAnimal.Id = subread.GetAttribute("id");
                                    petAnimal.CharacterName = subread.GetAttribute("characterName");
                                    // Parsed with the invariant culture, so decimals take a dot.
                                    petAnimal.StartPosition.x = Convert.ToSingle(subread.GetAttribute("positionx"), System.Globalization.CultureInfo.InvariantCulture);
                                    petAnimal.StartPosition.y = Convert.ToSingle(subread.GetAttribute("positiony"), System.Globalization.CultureInfo.InvariantCulture);
                                    petAnimal.StartPosition.z = Convert.ToSingle(subread.GetAttribute("positionz"), System.Globalization.CultureInfo.InvariantCulture);
                                    // As with the positions, a missing attribute yields 0 here;
                                    // text that does not parse throws and aborts the whole read.
                                    petAnimal.EatingCount = Convert.ToInt32(subread.GetAttribute("eatingcount"));
                                    petAnimal.TimeBetweenEating = Convert.ToInt32(subread.GetAttribute("timebetweeneating"));

                                    var subsubread = subread.ReadSubtree();
                                    while (subsubread.Read())
                                    {
                                        if (xmlread.NodeType == XmlNodeType.Element)
                                        {
                                            switch (xmlread.Name)
                                            {
                                                case "petrewards":
                                                    {
                                                        var subTextread = xmlread.ReadSubtree();
                                                        petAnimal.ReadPetRewards(subTextread);
                                                    }
                                                    break;
                                            }
                                        }
                                    }

                                    // A duplicate pet id discards the pet just parsed, rewards
                                    // included.
                                    if (!_petAnimals.ContainsKey(petAnimal.Id))
                                    {
                                        _petAnimals.Add(petAnimal.Id, petAnimal);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
        finally
        {
            xmlread.Close();
            mst.Close();
        }
        return true;
   }

   /// <summary>
   /// Unlike ReadXml, this does not clear _shopElements, so calling it again keeps the entries
   /// already added and only adds new ids.
   /// </summary>
   public void ReadUIShopElementsData()
   {
       UIShopData shopElementsData = AssetBundlesLoader.Instance.GetBundleAssetByName< UIShopData > ("settings", "UIShopData");

       if (shopElementsData == null)
       {
           Debug.LogError("UIShopData not found!");
           return;
       }
       for (int i = 0; i < shopElementsData.elements.Count; i++)
       {
           ShopElement shopElement = new ShopElement();
           UIShopElementData shopData = shopElementsData.elements[i];

           shopElement.Id = shopData.id;
           shopElement.elementName = shopData.elementName;
           shopElement.questToStartId = shopData.questToStartId;
           // CharacterName is filled from the element name, not from a separate field.
           shopElement.CharacterName = shopData.elementName;
           shopElement.shopElementType = shopData.shopElementType;
           shopElement.costCoins = shopData.costCoins;
           shopElement.costKeys = shopData.costKeys;
          
           shopElement.match3Condition = shopData.match3Condition;
           shopElement.buildingCondition = shopData.buildingCondition;
           shopElement.questCondition = shopData.questCondition;

           // Ид может быть уже занят, например, если в аркадах есть элемент
           if (!_shopElements.ContainsKey(shopElement.Id))
           {
               // Elements not flagged AvailableInMyShop at load are never added, so ApplyProgress
               // cannot later enable them through myShopProgress.
               if (shopElement.AvailableInMyShop)
                   _shopElements.Add(shopElement.Id, shopElement);
           }
       }
   }

    /// <summary>
    /// Each list is matched by id against what the loaders put in the dictionaries; unknown ids are
    /// skipped, and saved values overwrite the loaded ones outright, including setting flags back
    /// to false.
    /// </summary>
    public void ApplyProgress(List<StorageController.SSkins> charSkinsProgress, List<StorageController.SPets> petsProgress, List<StorageController.SMyShop> myShopProgress )
    {
        foreach (var ch in charSkinsProgress)
            if (_characterSkins.ContainsKey(ch.Id))
            {
                _characterSkins[ch.Id].Available = ch.IsAvailable;
                _characterSkins[ch.Id].Unlocked = ch.Unlocked;

                // The Alice0 skin is forced available and unlocked after the saved values are
                // copied, so a save can never lock it; IsShowMagixBoxButton does not count it.
                if (ch.Id == "Alice0")
                {
                    _characterSkins[ch.Id].Available = true;
                    _characterSkins[ch.Id].Unlocked = true;
                }
            }

        // Применяем сохранения питомцам
        foreach (var petData in petsProgress)
        {
            if (_petAnimals.ContainsKey(petData.Id))
            {
                _petAnimals[petData.Id].Unlocked = petData.Unlocked;
                _petAnimals[petData.Id].CurrentEatingCount = petData.CurrentEatingCount;
                _petAnimals[petData.Id].LastEatTime = petData.LastEatTime;
                // The timer and locked-object status are refreshed only after Unlocked,
                // CurrentEatingCount and LastEatTime are all restored.
                _petAnimals[petData.Id].RecalculateTimer();
                _petAnimals[petData.Id].ChangeLockedObjectStatus();

                // Питомцы могли быть получены не из магии, например, они есть во всех аркадах( а такие питомцы сохраняются только при замочке в магии )
                // Выясним, подгрузили ли мы питомца
                bool inCache = MonoSingleton<StorageController>.Instance.IsCharacterInCacheByName(petData.Id);
                // Only an unlocked pet missing from the character cache gets a character created;
                // cached or locked pets are left alone.
                if (petData.Unlocked && !inCache)
                {
                   CreateCharacter(petData.Id); ;
                }
            }
        }

        // Применяем ШОП
        foreach (var shopElement in myShopProgress)
        {
            if (_shopElements.ContainsKey(shopElement.Id))
            {
                // Saved AvailableInMyShop overwrites the loaded value, so an element loaded into
                // the shop can be hidden again by progress, though it stays in the dictionary.
                _shopElements[shopElement.Id].Unlocked = shopElement.Unlocked;
                _shopElements[shopElement.Id].Available = shopElement.IsAvailable;
                _shopElements[shopElement.Id].AvailableInMyShop = shopElement.AvailableInMyShop;
                _shopElements[shopElement.Id].ChangeLockedObjectStatus();
            }
        }
    }

    /// <summary>
    /// Does nothing when id is not a loaded pet; otherwise hands the pet to
    /// UnlockPetAndCreateCharacter.
    /// </summary>
    private void CreateCharacter(string id)
    {
        PetAnimal petAnimal = GetPetAnimalByName(id);
        if (petAnimal != null)
            petAnimal.UnlockPetAndCreateCharacter(false);
    }

    /// <summary>
    /// Returns true as soon as any skin other than Alice0 or any pet is unlocked; with nothing
    /// loaded or nothing unlocked it returns false. Shop elements are not considered.
    /// </summary>
    public bool IsShowMagixBoxButton()
    {
        foreach (KeyValuePair<string, CharacterSkin> skin in _characterSkins)
        {
            if ("Alice0".Equals(skin.Key))
                continue;

            if (skin.Value.Unlocked)
                return true;
        }

        foreach (KeyValuePair<string, PetAnimal> petAnimal in _petAnimals)
        {
            if (petAnimal.Value.Unlocked)
                return true;
        }

        return false;
    }
}
