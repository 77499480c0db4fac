/*
 * Displays one goal slot of the collect panel, an icon plus a counter that HUDController creates
 * and updates. The counter shows either a bare count or count/need. RefreshData redraws it using
 * _onlyCount, and only SetData(string, int) sets that flag.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UICollectTaskInfo : MonoBehaviour
{
    [System.Serializable]
    public class TaskSprite
    {
        public int chipId;
        public Sprite sprite;
        public Sprite secSprite;
    }


    public int Id;
    public int Need;
    public int Count;
    public Image Icon;
    public Image SecIcon;

    public TMP_Text TaskText;
    public TMP_Text Counter;

    public TaskSprite[] TaskSprites;


    private bool _onlyCount;


    public void SetData(int count)
    {

        Count = count;
        Counter.text = count.ToString();
    }

    /// <summary>
    /// An unmet goal shows the count in red and "/need" in a darker red, for example 3 of 10; a
    /// count equal to need, such as 10/10, shows plain. A count above need is also coloured.
    /// </summary>
    public void SetData(int count, int need)
    {
        Count = count;
        Need = need;

        if (Count != Need)
        {
            Counter.text = UITextMultyColor.GetStringWithColorKeys(new KeyValuePair<string, string>(count.ToString(), "#FF4E4E"),
                new KeyValuePair<string, string>("/" + need, "#922500"));
        }
        else
        {
            Counter.text = count + "/" + need;
        }
    }

    public void SetData(string task, int count)
    {
        Count = count;

        if (TaskText)
        {
            TaskText.text = task;
        }
        if (Counter)
        {
            Counter.text = count.ToString();
        }

        _onlyCount = true;
    }

    public void SetData(string task, int count, int need)
    {
        Count = count;
        Need = need;

        if (TaskText)
        {
            TaskText.text = task;
        }
        if (Counter)
        {
            Counter.text = count + "/" + need;
        }
    }

    /// <summary>
    /// Redraws from the stored Count and Need; the count-only form is used only after
    /// SetData(string, int) has set the flag.
    /// </summary>
    public void RefreshData()
    {
        if (_onlyCount)
        {
            SetData(Count);
        }
        else
        {
            SetData(Count, Need);
        }
    }

    /// <summary>
    /// The first entry whose chipId matches wins; with no match, both icons stay as they were. The
    /// secondary icon is hidden when its sprite is null.
    /// </summary>
    public void SetIcon(int id)
    {
        foreach (var spr in TaskSprites)
        {
            if (spr.chipId == id)
            {
                Icon.sprite = spr.sprite;
                SecIcon.sprite = spr.secSprite;
                SecIcon.enabled = SecIcon.sprite != null;
                break;
            }
        }
    }

    public Vector3 GetPos()
    {
        // Uses the first Image found on this object or its children and takes its rect centre in
        // world space. It falls back to this object's own RectTransform when there is no Image; z
        // is zeroed to match the HUD's other positions.
        var img = GetComponentInChildren<Image>();
        var rect = img != null ? img.GetComponent<RectTransform>() : GetComponent<RectTransform>();
        var v = rect.TransformPoint(rect.rect.center);
        v.z = 0;

        return v;
    }
}
