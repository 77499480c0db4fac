/*
 * Main character subclass. After base setup it takes its MainCharacterAI and passes it the
 * character name. It ignores building clicks, and Start caches the GameController.
 */
using UnityEngine;

namespace CharacterSystem
{
    public class AlicePerson : BaseCharacter
    {
        private GameController _gameController;

        protected override void Awake()
        {
            base.Awake();
            CharacterAI = GetComponent<MainCharacterAI>();
            CharacterAI.characterName = characterName;
        }

        public override void OnBuildingClick(PetAnimal.EatState state)
        {
            
        }

        // Use this for initialization
        void Start()
        {
            _gameController = FindObjectOfType<GameController>();
        }
    }
}
