/*
 * Zooms the scene camera to a value, either instantly or animated. Start finds the camera
 * controller and issues the zoom. An instant zoom finishes in Start. An animated zoom is finished
 * by Update once the controller stops reporting IsZooming. ReadXml reads the zoom value, the
 * immediately flag and DoNotWaitForFinish.
 */
using Assets.Scripts.Quests;

using UnityEngine;

namespace Assets.Scripts.Cutscene
{
    class ActionCameraZoom : ActionBase
    {
        /// <summary>
        /// Target zoom passed unchanged to the camera controller's zoom calls.
        /// </summary>
        public float zoomValue;
        /// <summary>
        /// When true, the zoom is applied instantly and the action completes inside Start.
        /// </summary>
        public bool immediately;

        /// <summary>
        /// Found in Start and reused by Update, so Start must run first.
        /// </summary>
        CameraController _cameraController;

        public override void Start()
        {
            base.Start();

            _cameraController = Object.FindObjectOfType<CameraController>();

            if (immediately)
            {
                _cameraController.ZoomCameraImmediately(zoomValue);
                // Finish is called here because an instant zoom has nothing left to wait for.
                Finish();
            }
            else
            {
                _cameraController.ZoomCamera(zoomValue);
            }
        }

        public override void Finish()
        {
            base.Finish();
        }

        public override void Update()
        {
            // Polled every update for the animated path; finishes on the first update where the
            // controller is no longer zooming.
            if (!_cameraController.IsZooming)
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
                        case "zoomvalue":
                            // Parsed with the invariant culture's decimal separator.
                            zoomValue = System.Convert.ToSingle(parseValue, System.Globalization.CultureInfo.InvariantCulture);
                            break;
                        case "immediately":
                            // Convert.ToBoolean accepts "true" or "false" in any letter case.
                            immediately = System.Convert.ToBoolean(parseValue);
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
                // Logs the exception message and the last element in one line, then returns false;
                // fields parsed before the failure keep their values.
                Debug.LogErrorFormat("Error {0}: {1} {2}", e.Message, parseName, parseValue);
            }
            return false;
        }
    }
}
