using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Quests
{
    /// <summary>
    /// Quest rows of the journal, one per quest group that has an open quest, for the current day
    /// and the unlocked event packs. Rows come from a pool; a completed row plays its close
    /// animation and destroys itself, so it leaves the pool for good.
    /// </summary>
    public class UIQuestsContainer : MonoBehaviour
    {
        public UIQuestElement elementTemplate;
        public RectTransform elementsRoot;
        public int initialPoolSize;
        public GameObject poolContainer;

        private UIPool<UIQuestElement> _elementsPool;

        /// <summary>
        /// Rows in the order they were added.
        /// </summary>
        private List<UIQuestElement> _elements = new List<UIQuestElement>();

        /// <summary>
        /// Must run before the rows are filled, since the pool is made here.
        /// </summary>
        public void Init()
        {
            _elementsPool = new UIPool<UIQuestElement>(elementTemplate, elementsRoot, initialPoolSize, poolContainer);
        }

        public void RemoveAllQuests()
        {
            _elementsPool.DestroyAll();
            _elements.Clear();
        }

        public void UpdateAllTexts()
        {
            foreach (UIQuestElement element in _elements)
            {
                element.UpdateTexts();
            }
        }

        /// <summary>
        /// Removes the rows whose group has no open quest left.
        /// </summary>
        public void RemoveCompletedQuests()
        {
            for (int i = _elements.Count - 1; i >= 0; i--)
            {
                UIQuestElement element = _elements[i];
                if (element.GetQuestGroup().GetAvalailableQuest() == null)
                {
                    _elements.RemoveAt(i);
                    _elementsPool.GetActived().Remove(element);
                    element.DestroyItem();
                }
            }
        }

        /// <summary>
        /// Refreshes the rows already shown and adds a row for every other group with an open
        /// quest; new rows play their spawn animation when playAnimation is set.
        /// </summary>
        public void AddAvalailableQuests(bool playAnimation)
        {
            QuestSystem questSystem = MonoSingleton<QuestSystem>.Instance;
            List<QuestGroup> groups = questSystem.GetCurrentChapter().GetCurrentDay().GetAvailableQuestGroups();
            foreach (EventPack eventPack in questSystem.GetUnlokedEventPacks())
            {
                groups.AddRange(eventPack.GetAvailableQuestGroups());
            }

            foreach (QuestGroup group in groups)
            {
                UIQuestElement element = _elements.Find(x => x.GetQuestGroupId() == group.GroupId);
                if (element != null)
                {
                    element.UpdateCurrentQuest();
                    continue;
                }

                element = _elementsPool.Get(true);
                element.transform.SetAsLastSibling();
                element.SetQuestGroup(group);
                _elements.Add(element);

                if (playAnimation)
                {
                    element.PlaySpawnAnimation();
                }
            }
        }

        /// <summary>
        /// The first row shown, or null when there is none.
        /// </summary>
        public UIQuestElement GetFirstQuestElement()
        {
            return _elements.Count > 0 ? _elements[0] : null;
        }
    }
}
