/*
 * Vehicle subclass of BaseCharacter. After base setup it fetches an optional MainCharacterAI and,
 * only when one is present, gives it the character name; building clicks and Start do nothing.
 */
using UnityEngine;

namespace CharacterSystem
{
    public class CarObject : BaseCharacter
    {
        private GameController _gameController;

        protected override void Awake()
        {
            base.Awake();
            CharacterAI = GetComponent<MainCharacterAI>();
            if (CharacterAI != null)
                CharacterAI.characterName = characterName;
        }

        public override void OnBuildingClick(PetAnimal.EatState state)
        {
        }


        // Use this for initialization
        void Start()
        {
        }
    }
}
