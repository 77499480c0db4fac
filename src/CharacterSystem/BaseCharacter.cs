/*
 * Shared base for scene characters. Awake caches the animator controller, the movement controller
 * and the transform, and tags the object "Character". The position and rotation helpers work on
 * that cached transform. SetCharacterSkin switches between child skin objects. For the character
 * named "Alice" it also sets the magic box wardrobe's current skin, marks that skin unlocked and
 * refreshes daily challenges. On destroy the component raises OnRemoveCharacter once and clears
 * its subscribers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CharacterSystem
{
    [RequireComponent(typeof(CharacterAnimatorController))]
    public class BaseCharacter : MonoBehaviour
    {
        public string characterName;
        public Vector3 dialogueOffset;
        public CharacterAnimatorController AnimController;
        public MovementController MovementController;
        public MainCharacterAI CharacterAI;
        public List<GameObject> Skins;

        private Transform _transform;
        private string _curentSkinId;

        public event System.Action<BaseCharacter> OnRemoveCharacter;
    
        protected virtual void Awake()
        {
            AnimController = GetComponent<CharacterAnimatorController>();
            this.MovementController = GetComponent<MovementController>();
            _transform = transform;
            gameObject.tag = "Character";
        }

        /// <summary>
        /// Returns Vector3.zero while no transform is cached, for example before Awake has run.
        /// </summary>
        public Vector3 GetPosition()
        {
            if (_transform == null)
            {
                return Vector3.zero;
            }
            return _transform.position;
        }

        /// <summary>
        /// Reads transform directly rather than the cached field, so it also works before Awake.
        /// </summary>
        public Vector3 GetRotation()
        {
            return transform.eulerAngles;
        }

        public void SetPosition(Vector3 pos)
        {
            _transform.position = pos;
        }

        /// <summary>
        /// Takes Euler angles in degrees, the same form that GetRotation returns.
        /// </summary>
        public void SetRotation(Vector3 rot)
        {
            _transform.rotation = Quaternion.Euler(rot);
        }

        /// <summary>
        /// A null or empty id leaves the skins as they are and records the name of the active skin
        /// as current; if several are active, the last one wins. A matching id hides all skins,
        /// shows that one and stops at the first match. An unknown id changes nothing.
        /// </summary>
        public void SetCharacterSkin(string id)
        {
            if (Skins == null)
            {
                return;
            }
            for (var i = 0; i < Skins.Count; i++)
            {
                if (Skins[i] == null)
                {
                    continue;
                }
        
                // Looked up on every loop pass; when the window is absent it is null and the
                // wardrobe update is skipped.
                var magicBoxWindow = UIMainController.Instance.GetWindow<UIMagicBoxWindow>("MagicBox");
                if (string.IsNullOrEmpty(id))// Просто возвращяем скин 
                {
                    if (Skins[i].activeSelf)
                    {
                        _curentSkinId = Skins[i].name;
                    }
                    // With an empty id this block runs for every non-null skin, each time using
                    // the id recorded so far.
                    if ("Alice".Equals(characterName) && magicBoxWindow != null && magicBoxWindow.wardrobeContainer != null)
                    {
                        magicBoxWindow.wardrobeContainer.currentCharacterSkin = GameController.Instance.MagicBox.GetCharacterSkinByName(_curentSkinId);
                        if (magicBoxWindow.wardrobeContainer.currentCharacterSkin != null)
                        {
                            magicBoxWindow.wardrobeContainer.currentCharacterSkin.Unlocked = true;
                            GameController.Instance.DailyChallenges.UpdateChallenges();
                        }
                    }
                } else if (Skins[i].name == id)
                {
                    DisableAllSkins();

                    Skins[i].SetActive(true);
                    _curentSkinId = id;
                    if ("Alice".Equals(characterName) && magicBoxWindow != null && magicBoxWindow.wardrobeContainer != null)
                    {
                        magicBoxWindow.wardrobeContainer.currentCharacterSkin = GameController.Instance.MagicBox.GetCharacterSkinByName(_curentSkinId);
                        if (magicBoxWindow.wardrobeContainer.currentCharacterSkin != null)
                        {
                            magicBoxWindow.wardrobeContainer.currentCharacterSkin.Unlocked = true;
                            GameController.Instance.DailyChallenges.UpdateChallenges();
                        }
                    }
                    return;
                }
            }
        }
        /// <summary>
        /// Turns a null id into an empty string.
        /// </summary>
        public string GetCurrentCharacterSkin()
        {
            return string.IsNullOrEmpty(_curentSkinId)? string.Empty : _curentSkinId;
        }

        /// <summary>
        /// Called only after SetCharacterSkin has checked Skins for null.
        /// </summary>
        private void DisableAllSkins()
        {
            for (var i = 0; i < Skins.Count; i++)
            {
                if (Skins[i] == null)
                {
                    continue;
                }
                Skins[i].SetActive(false);
            }
        }

        public virtual void OnBuildingClick(PetAnimal.EatState state){}

        /// <summary>
        /// Clearing the event after raising it drops the subscriber references held by this
        /// component.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (OnRemoveCharacter != null)
            {
                OnRemoveCharacter(this);
                OnRemoveCharacter = null;
            }
        }
    }
}
