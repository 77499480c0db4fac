/*
 * Cutscene action base that tracks a lifecycle state and its parent quest and stage. Start moves
 * the state from Waiting to Running, or to RunningDetached when DoNotWaitForFinish is set. Finish
 * and ForceFinish move it to Completed. Subclasses override Start, Update, Finish and ForceFinish
 * for their behaviour, and ReadXml for their settings. Each subclass ReadXml calls this base first
 * so that ParentQuest and ParentStage are set before parsing.
 */
using UnityEngine;

using Assets.Scripts.Quests;

namespace Assets.Scripts.Cutscene
{
    [System.Serializable]
    public class ActionBase
    {

        /// <summary>
        /// True only for Running, so an action started with DoNotWaitForFinish reports false here.
        /// </summary>
        public bool IsRunning()
        {
            return CurrentState == State.Running;
        }

        public bool IsCompleted()
        {
            return CurrentState == State.Completed;
        }

        /// <summary>
        /// Waiting is 0, so a new or freshly deserialized action starts in Waiting until Start is
        /// called.
        /// </summary>
        public enum State
        {
            Waiting = 0,
            Running = 1,
            RunningDetached = 2,
            Completed = 3,
        }

        public State CurrentState;

        public bool DoNotWaitForFinish;

        public Quest ParentQuest;

        public ActionStage ParentStage;

        /// <summary>
        /// Unlike IsRunning, this also counts RunningDetached as running.
        /// </summary>
        public bool isRunning()
        {
            if ( ( CurrentState == State.Running)
                || (CurrentState == State.RunningDetached))
            {
                return true;
            }

            return false;
        }

        public virtual void Start()
        {
            CurrentState = State.Running;
            // Choosing RunningDetached here is the only effect DoNotWaitForFinish has in this
            // class.
            if (DoNotWaitForFinish)
            {
                CurrentState = State.RunningDetached;
            }
        }

        public virtual void Finish()
        {
            CurrentState = State.Completed;
        }

        public virtual void ForceFinish()
        {
            CurrentState = State.Completed;
            // The log line is written only when the general settings have DebugMode on; the state
            // change happens either way.
            if (ResourceManager.GetGeneralSettings().DebugMode == true)
            {
                Debug.LogFormat("Action {0} finished forcefully", this.GetType().ToString());
            }
        }

        public virtual void Update()
        {

        }

        /// <summary>
        /// Resets DoNotWaitForFinish, so an action reused through Create waits for completion
        /// unless a subclass sets the flag again.
        /// </summary>
        public virtual void Create(Quest parent, ActionStage stage)
        {
            DoNotWaitForFinish = false;
            ParentQuest = parent;
            ParentStage = stage;
        }

        /// <summary>
        /// Returns false because it parses nothing; subclasses ignore this result and return their
        /// own.
        /// </summary>
        public virtual bool ReadXml(System.Xml.XmlReader subtree, Quest parent, ActionStage stage = null)
        {
            ParentQuest = parent;
            ParentStage = stage;
            return false;
        }
    }
}
