/*
 * Plays an animation on a named character or, when no character has that name, on every animation
 * object registered under it, and completes once the animation has ended. Start chooses the target
 * once: a character first, then the list from GetAnimationObjectByName. Update then polls the
 * chosen target each frame, and Finish is called at once when neither exists.
 */
using Assets.Scripts.Quests;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;
using CharacterSystem;

namespace Assets.Scripts.Cutscene
{
    class ActionAnimation : ActionBase
    {
        public string CharacterName;
        public string Animation;
        public int DirectionToLook;
        public bool PlayInReverse;
        public float Time;

        private CharacterSystem.BaseCharacter character;

        public int PlayCount = 1;

        /// <summary>
        /// Filled only when no character matches CharacterName and stays null when a character is
        /// found; Update checks character first, so the list is not read in that case.
        /// </summary>
        private List<AnimationObject> animationObjects; 

        public ActionAnimation() : base() { }

        public override void Start()
        {
            base.Start();

            character = GameController.Instance.GetCharacterByName(CharacterName);
            if (character != null)
            {
                character.MovementController.SetDirection(DirectionToLook);
                character.AnimController.PlayAnimation(Animation, Time, PlayCount, PlayInReverse);
            }
            else
            {
                animationObjects = new List<AnimationObject>();
                animationObjects = GameController.Instance.GetAnimationObjectByName(CharacterName);
                // Every matching object gets the same direction and animation parameters; an empty
                // list means there is nothing to play, so the action completes at once.
                if (animationObjects.Count>0)
                {
                    foreach (AnimationObject animationObject in animationObjects)
                    {
                        animationObject.MovementController.SetDirection(DirectionToLook);
                        animationObject.AnimController.PlayAnimation(Animation, Time, PlayCount, PlayInReverse);
                    }
                }
                else
                {
                    Finish();
                }
            }
            
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            if (character != null)
            {
                if (character.AnimController.isSetAnimationEnd)
                {
                    Finish();
                }
            }
            else if (animationObjects.Count>0)
            {
                // Completes only when every object with an animation controller reports its end:
                // the first one still playing returns early, and objects with a null controller
                // are ignored. For example, three objects where two have ended and one is still
                // playing keep the action running.
                foreach (AnimationObject animationObject in animationObjects)
                {
                    if (animationObject.AnimController != null && !animationObject.AnimController.isSetAnimationEnd)
                    {
                        return;
                    }
                }
                Finish();
            }
            
        }

        public override bool ReadXml(XmlReader subtree, Quest parent, ActionStage stage)
        {
            base.ReadXml(subtree, parent, stage);

            string param = string.Empty;
            string value = string.Empty;

            try
            {
                subtree.MoveToContent();
                while (subtree.Read())
                {
                    if (subtree.NodeType != XmlNodeType.Element)
                        continue;

                    param = subtree.Name;
                    subtree.Read();
                    value = subtree.Value;
                    switch (param)
                    {
                        case "character":
                            CharacterName = value;
                            break;
                        case "animation":
                            Animation = value;
                            break;
                        case "directiontolookafter":
                            // Unlike ActionAnimWithDirection, the direction here comes from the
                            // directiontolookafter element and stays 0 when that element is
                            // absent.
                            DirectionToLook = Convert.ToInt32(value);
                            break;
                        case "playcount":
                            // Defaults to 1 when missing; Convert.ToInt32 throws on text like 1.5,
                            // which ends parsing with a false return.
                            PlayCount = Convert.ToInt32(value);
                            break;
                        case "playinreverse":
                            PlayInReverse = Convert.ToBoolean(value);
                            break;
                        case "time":
                            // Parsed as a float, so fractional times are accepted.
                            Time = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = Convert.ToBoolean(value);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0} : {1}", param, value);
                            break;
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                Debug.LogErrorFormat("{0} {1}", param, value);
            }

            return false;
        }
    }
}
