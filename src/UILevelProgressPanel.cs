/*
 * HUD panel for the running level: it shows the level number, the moves or remaining time, and one
 * collect slot per chip id, kept in _slots for later lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UILevelProgressPanel : MonoBehaviour
{
    public TMP_Text LevelNumLabel;
    public TMP_Text MovesCountLabel;
    public TMP_Text TimeLeftLabel;
    public Transform CollectSlotsContainer;
    public GameObject CollectSlotTemplate;
    Dictionary<int, UICollectTaskInfo> _slots = new Dictionary<int, UICollectTaskInfo>();
    /*******************************************PUBLIC******************************************/
    public void SetLevelNum(int levelNum)
    {
        LevelNumLabel.text = levelNum.ToString();
    }
    public void SetSeqLevelNum(int levelNum, int levelCount)
    {
        LevelNumLabel.text = string.Format("{0}/{1}", levelNum, levelCount);
    }
    public void SetMovesCount(int count)
    {
        MovesCountLabel.text = count.ToString();
    }
    public void SetTimeLeft(float time)
    {
        // Negative time shows as 00:00.
        TimeLeftLabel.text = ToTimerFormat(Mathf.Max(0f, time));
    }
    public void SetTimeLimitMode(bool enabled)
    {
        // The moves and timer rows are exclusive: enabling time limit mode hides the moves row.
        MovesCountLabel.transform.parent.gameObject.SetActive(!enabled);
        TimeLeftLabel.transform.parent.gameObject.SetActive(enabled);
    }
    public void ClearSlots()
    {
        foreach (var v in _slots) {
            Destroy(v.Value.gameObject);
        }
        _slots.Clear();
    }
    public UICollectTaskInfo AddSlot(int chipId)
    {
        GameObject newSlot = Instantiate(CollectSlotTemplate, CollectSlotsContainer, false) as GameObject;
        UICollectTaskInfo slot = newSlot.GetComponent<UICollectTaskInfo>();
        slot.SetIcon(chipId);
        // Each chipId may have one slot. Dictionary.Add throws on a duplicate key, so ClearSlots
        // must run before the slots are rebuilt.
        _slots.Add(chipId, slot);
        return slot;
    }
    public UICollectTaskInfo GetSlot(int id)
    {
        UICollectTaskInfo info;
        // Returns null when no slot exists for id.
        if (_slots.Count > 0 && _slots.TryGetValue(id, out info)) {
            return info;
        }
        return null;
    }
    /*******************************************PRIVATE*****************************************/
    private string ToTimerFormat(float t)
    {
        string result = string.Empty;
        // Minutes are not capped: 125.7 gives 2 and 5, shown as 02:05, and 6000 gives 100:00,
        // since padding only adds a zero to a single digit.
        int minute = Mathf.FloorToInt(t / 60);
        int second = Mathf.FloorToInt(t - 60 * minute);
        result += minute.ToString();
        if (result.Length < 2) result = "0" + result;
        result += ":";
        if (second.ToString().Length < 2) result += "0";
        result += second.ToString();
        return result;
    }
}
