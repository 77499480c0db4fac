using Assets.Scripts.Cutscene;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.AI
{
    /// <summary>
    /// Keeps action files pooled per character so they can be replayed
    /// </summary>
    public class AIActions
    {
        /// <summary>
        /// Character names and corresponding action file paths that were used before
        /// </summary>
        public Dictionary<string, List<string>> ActionsPool = new Dictionary<string, List<string>>();

        /// <summary>
        /// Add specific files paths for specific character to pool of actions
        /// </summary>
        public void AddActionsToPool(string characterName, string fileName)
        {
            // Creates the character's list on first use; a path already in the list is not added
            // again, so replays never load a file twice.
            if (!ActionsPool.ContainsKey(characterName))
                ActionsPool.Add(characterName, new List<string>());
            if (!ActionsPool[characterName].Contains(fileName))
                ActionsPool[characterName].Add(fileName);
        }

        /// <summary>
        /// Replays actions for specific character from current pool 
        /// </summary>
        public void ReplayActions(string characterName)
        {
            // Characters with no pooled paths are skipped; GetCharacterByName is assumed to return
            // a non-null character for pooled names.
            if (ActionsPool.ContainsKey(characterName))
            {
                MainCharacterAI ai = GameController.Instance.GetCharacterByName(characterName).CharacterAI;
                if (ai == null)
                    return;
                foreach (var action in ActionsPool[characterName])
                    ai.AddActionStage(action);
            }
        }
    }
}
