/*
 * Moves the scene camera during a cutscene, either following a named character or moving to a
 * fixed map point. Start locates the camera controller, freezes it, and issues the follow or move
 * command. Update finishes the action once the controller is no longer moving to a target. Finish
 * can release the follow target and always unfreezes the camera. ReadXml reads the point, the
 * character name, the detach flag, the time and DoNotWaitForFinish.
 */
using Assets.Scripts.Quests;

using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionCamera : ActionBase
    {
        /// <summary>
        /// Map point on the ground plane: x maps to world x and y to world z.
        /// </summary>
        public Vector2 Target;
        public string CharacterToFollow;
        /// <summary>
        /// When true, Finish releases the camera's target transform at Default priority.
        /// </summary>
        public bool DetachCamera;
        public float Time;

        /// <summary>
        /// Found in Start and reused by Update and Finish, so Start must run before either.
        /// </summary>
        CameraController _cameraController;
        public override void Start()
        {
            base.Start();

            _cameraController = Object.FindObjectOfType<CameraController>();

            _cameraController.IsFreezed = true;

            // A non-empty character name takes precedence and Target is then ignored.
            if (!string.IsNullOrEmpty(CharacterToFollow))
            {
                var character = MonoSingleton<GameController>.Instance.GetCharacterByName(CharacterToFollow);
                // Uses Unity's object truth test, so a missing or destroyed character issues no
                // camera command.
                if (character)
                {
                    _cameraController.SetTargetTransform(character.transform, _cameraController.defaultLerpValue, CameraController.CommandPriority.Default);
                }
            }
            else
            {
                // Example: targetx 5 and targety -2 give the world point (5, 0, -2).
                var target = new Vector3(Target.x, 0, Target.y);
                _cameraController.MoveCameraByTargetPosition(target, _cameraController.defaultLerpValue, CameraController.CommandPriority.Default);
            }
        }

        public override void Finish()
        {
            base.Finish();

            if (DetachCamera)
            {
                _cameraController.ResetTargetTransform(CameraController.CommandPriority.Default);
            }

            // Unfreezing is unconditional; only the target reset depends on DetachCamera.
            _cameraController.IsFreezed = false;
        }

        public override void Update()
        {
            // Polls every update; if no move was issued in Start, the first Update finishes the
            // action as soon as the controller reports it is not moving.
            if (!_cameraController.IsMovingToTarget)
            {
                Finish();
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
                // Cleared before parsing so a missing targetx or targety stays 0.
                Target = new Vector2();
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
                        case "targetx":
                            // Invariant culture: "1.5" always parses as one and a half, whatever
                            // the device locale.
                            Target.x = System.Convert.ToSingle(parseValue, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "targety":
                            Target.y = System.Convert.ToSingle(parseValue, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "charactertofollow":
                            CharacterToFollow = parseValue;
                            break;
                        case "detachcamera":
                            DetachCamera = System.Convert.ToBoolean(parseValue);
                            break;
                        case "time":
                            Time = System.Convert.ToSingle(parseValue, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "donotwaitforfinish":
                            DoNotWaitForFinish = System.Convert.ToBoolean(parseValue);
                            break;
                        default:
                            Debug.LogFormat("Unknown parameter: {0}:{1}", parseName, parseValue);
                            break;
                    }
                }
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
