/*
 * Sets or clears a bool animator parameter on a named character, or on every animation object with
 * that name when no character matches. The same call also turns each target to a given direction.
 * The work happens in Start, which completes the action in the same call, so the action never
 * waits. ReadXml reads the target name, the animation parameter, the direction and the bool value.
 */
using System.Collections.Generic;

using Assets.Scripts.Quests;

using UnityEngine;

using CharacterSystem;

namespace Assets.Scripts.Cutscene
{
    class ActionBoolAnimation : ActionBase
    {
        public string CharacterName;
        public string Animation;
        public int DirectionToLook;
        /// <summary>
        /// Value written to the animation parameter: true sets it, false clears it.
        /// </summary>
        public bool IsPlayAnimation;
        private BaseCharacter character;
        private List<AnimationObject> animationObjects;
        
        /// <summary>
        /// Completes in the same call, so the state passes through Running straight to Completed.
        /// </summary>
        public override void Start()
        {
            base.Start();

            PlayBoolAnimation();

            Finish();
        }

        /// <summary>
        /// After the base marks the action completed, the parameter is applied again only when it
        /// is being cleared; a true value is not reapplied.
        /// </summary>
        public override void ForceFinish()
        {
            base.ForceFinish();

            if (!IsPlayAnimation)
            {
                PlayBoolAnimation();
            }
        }

        void PlayBoolAnimation()
        {
            // Characters take precedence: the animation-object list is consulted only when no
            // character has this name.
            character = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterName);
            
            
            if (character != null)
            {
                character.MovementController.SetDirection(DirectionToLook);

                character.AnimController.PlayBoolAnimation(Animation, IsPlayAnimation);
            }
            else
            {            
                animationObjects = new List<AnimationObject>();
                animationObjects = MonoSingleton<GameController>.Instance.GetAnimationObjectByName(CharacterName);

                if(animationObjects.Count>0)
                {                
                    // Every animation object sharing the name gets the same direction and the same
                    // parameter value.
                    foreach (var animationObject in animationObjects)
                    {
                        animationObject.MovementController.SetDirection(DirectionToLook);

                        animationObject.AnimController.PlayBoolAnimation(Animation, IsPlayAnimation);
                    }
                }
            }
        }

        public override bool ReadXml(System.Xml.XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);
            var parseName = string.Empty;
            var parseValue = string.Empty;
            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != System.Xml.XmlNodeType.Element)
                    {
                        continue;
                    }

                    parseName = subtree.Name;
                    subtree.Read();
                    parseValue = subtree.Value;
                    switch (parseName)
                    {
                        case "character":
                            CharacterName = parseValue;
                            break;
                        case "animation":
                            Animation = parseValue;
                            break;
                        case "directiontolookafter":
                            // Integer direction handed to the movement controller's SetDirection
                            // before the parameter is applied.
                            DirectionToLook = System.Convert.ToInt32(parseValue);
                            break;
                        // Parsed with Convert.ToBoolean, which accepts "true" or "false" in any
                        // letter case.
                        case "setboolparametr":
                            IsPlayAnimation = System.Convert.ToBoolean(parseValue);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", parseName, parseValue);
                            break;
                    }
                }
                // Unknown element names are logged and skipped, so they do not make parsing fail.
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", parseName, parseValue);
            }
            return false;
        }
    }
}
