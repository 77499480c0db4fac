/*
 * Spawns background passer characters at named waypoints and keeps them cycling: each character
 * that leaves the scene frees its point and is respawned after a random delay.
 * SpawnCharactersWithDelay fills _spamPoints with the free point names per zone and schedules one
 * spawn per database entry. SpawnCharacter takes a random free point, records it in
 * _unavailablePoints and subscribes to the character's removal. While a cutscene action runs,
 * spawning stops; once every passer is gone, WaitForQuestFinish waits for the action and all
 * pending spawns to end, clears all state and starts over.
 */
using System.Collections;
using System.Collections.Generic;
using CharacterSystem;
using UnityEngine;

public class PassersController : MonoBehaviour
{
    public Passers.PassersDataBase dataBase;
    public bool dontSpamNext;
    
    Dictionary<string, BaseCharacter> _characters = new Dictionary<string, BaseCharacter>();
    Dictionary<WaypointsZone, List<string>> _spamPoints = new Dictionary<WaypointsZone, List<string>>();
    Dictionary<string, string> _unavailablePoints = new Dictionary<string, string>();

    bool _isDestroy;

    Coroutine _waitForQuestFinish;
    /// <summary>
    /// Count of scheduled SpawnCharacter calls not yet run: incremented when one is scheduled and
    /// decremented first thing when it runs, so WaitForQuestFinish can wait for it to reach 0.
    /// </summary>
    int _invokeSpamChars;
    /// <summary>
    /// Latches true once a running action is seen and stays true until WaitForQuestFinish resets
    /// it, blocking every spawn in the meantime.
    /// </summary>
    bool _questStarted;

    List<Color> _carColors = new List<Color>() {Color.cyan, Color.green, Color.yellow, Color.white, Color.magenta};

    void Start()
    {
        SpamCharacters();
    }

    public void SpamCharacters()
    {
        var settings = ResourceManager.GetGameSettings();
        if(settings != null && settings.activatePassSystem)
            SpawnCharactersWithDelay();
    }

    void OnDestroy()
    {
        foreach (var character in _characters)
        {
            if(MonoSingleton<GameController>.HasInstance)
                MonoSingleton<GameController>.Instance.RemoveCharacterFromScene(character.Key);
            else
                Destroy(character.Value.gameObject);
        }
        _isDestroy = true;
    }

    void OnRemoveCharacter(BaseCharacter character)
    {
        character.OnRemoveCharacter -= OnRemoveCharacter;
        if(_characters.ContainsKey(character.characterName))
            _characters.Remove(character.characterName);

        // Return the character's point to its zone's free list without duplicating it, so a later
        // spawn can reuse it.
        if (_spamPoints.ContainsKey(character.MovementController.Zone)
         && _unavailablePoints.ContainsKey(character.characterName))
        {
            if(!_spamPoints[character.MovementController.Zone].Contains(_unavailablePoints[character.characterName]))
                _spamPoints[character.MovementController.Zone].Add(_unavailablePoints[character.characterName]);
            _unavailablePoints.Remove(character.characterName);
        }

        if (_isDestroy)
        {
            return;
        }
        
        if (CheckIfQuestRunning())
        {
            _questStarted = true;
        }

        // A restart waits until the last passer is gone, and only one waiter may run; otherwise
        // the same character is rescheduled, and that spawn returns early if a quest has started.
        if (_questStarted && _characters.Count < 1 && _waitForQuestFinish == null)
        {
            _waitForQuestFinish = StartCoroutine(WaitForQuestFinish());
        }
        else
        {
            SpawnCharacterWithDelay(character.characterName);
        }
    }

    bool CheckIfQuestRunning()
    {
        return MonoSingleton<Assets.Scripts.Cutscene.ActionManager>.HasInstance 
            ? MonoSingleton<Assets.Scripts.Cutscene.ActionManager>.Instance.IsRunning : false;
    }

    void SpawnCharacter(Passers.PassersData data)
    {
        _invokeSpamChars--;
        if (_isDestroy)
        {
            return;
        }

        if (CheckIfQuestRunning()
            || _questStarted)
        {
            _questStarted = true;
            return;
        }
        
        Debug.LogWarning("spam character: " + data.characterName);

        BaseCharacter res = null;
        // Random.Range with ints excludes the upper bound, so index covers every free point; the
        // chosen point is then removed so it is not picked again until OnRemoveCharacter returns
        // it.
        var index = Random.Range(0, _spamPoints[data.zoneOfPoints].Count);
        var positionName = _spamPoints[data.zoneOfPoints][index];
        data.spamPointIndex = data.spawnCollection.Collection.FindIndex(x => x.name == positionName);
        
        _spamPoints[data.zoneOfPoints].RemoveAt(index);

        var pos = PathfinderManager.Instance.ZonePathfinder(data.zoneOfPoints).GetNamedPoint(positionName);
        if (!_unavailablePoints.ContainsKey(data.characterName)
            && !_unavailablePoints.ContainsValue(positionName))
            _unavailablePoints.Add(data.characterName, positionName);
        
        MonoSingleton<GameController>.Instance.CreateCharacterInScene(data.characterName, pos, Vector3.zero, out res, true);
        if (res == null)
            return;
        res.OnRemoveCharacter += OnRemoveCharacter;
        res.CharacterAI.passerData = data;
        SetSpecificSettings(res);
        _characters.Add(res.characterName, res);

    }

    void SpawnCharacterWithDelay(string characterName)
    {
        if (_isDestroy)
        {
            return;
        }
        var data = dataBase.data.Collection.Find(x => x.characterName == characterName);
        if (!_characters.ContainsKey(characterName))
        {
            _invokeSpamChars++;
            // A delay entry is picked at random from the character's list, and GetRandom on that
            // entry gives the wait.
            InvokeHelper.Invoke(() => SpawnCharacter(data), data.delays[Random.Range(0, data.delays.Count)].GetRandom());
        }
        
    }

    void SpawnCharactersWithDelay()
    {
        int count = dataBase.data.Collection.Count;
        
        for (var i = 0; i < count; i++)
        {
            var zone = dataBase.data.Collection[i].zoneOfPoints;
            if(!_spamPoints.ContainsKey(zone))
                _spamPoints.Add(zone, new List<string>());
            
            var spawnCollection = dataBase.data.Collection[i].spawnCollection.Collection;
            for (var j = 0; j < spawnCollection.Count; j++)
            {
                if(!_spamPoints[zone].Contains(spawnCollection[j].name))
                    _spamPoints[zone].Add(spawnCollection[j].name);
            }
        }

        for (var i = 0; i < count; i++)
        {
            // A fresh copy per iteration is needed because a for loop shares one i across
            // iterations; without it every delayed lambda would read the final value, count.
            var index = 0;
            index = i;
            InvokeHelper.Invoke(() => SpawnCharacterWithDelay(dataBase.data.Collection[index].characterName),
                                dataBase.delay.GetRandom());
        }
    }

    void SetSpecificSettings(BaseCharacter character)
    {
        // Compares the GameObject name and tints the first child MeshRenderer's material with one
        // of the five colors.
        if (character.name == "BeetleCar")
            character.GetComponentInChildren<MeshRenderer>().material.color = _carColors[Random.Range(0, _carColors.Count)];
    }

    IEnumerator WaitForQuestFinish()
    {
        // Resumes only when no action is running and no scheduled spawn is pending, so no delayed
        // SpawnCharacter fires after the state below is cleared.
        yield return new WaitWhile(() => 
               MonoSingleton<Assets.Scripts.Cutscene.ActionManager>.Instance.IsRunning
            || _invokeSpamChars != 0);

        _waitForQuestFinish = null;
        _questStarted = false;
        _characters.Clear();
        _spamPoints.Clear();
        _unavailablePoints.Clear();
        SpamCharacters();
    }
}
