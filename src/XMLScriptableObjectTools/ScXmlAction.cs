using System.IO;
using System.Xml;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Quests;

namespace XMLScriptableObjectTools
{
    /// <summary>
    /// An action asset that keeps the action's XML element (e.g. &lt;action type="showtext"&gt;...&lt;/action&gt;)
    /// and builds it as the XML path does, so one class serves every action type.
    /// </summary>
    public class ScXmlAction : ScActionBase
    {
        public string xml;

        public override ActionBase CreateAction(Quest parent, ActionStage stage)
        {
            ActionStage read = new ActionStage();
            read.ReadXML(XmlReader.Create(new StringReader("<stage>" + xml + "</stage>")), parent, stage.Name);
            ActionBase action = read.ActionQueue[0];
            action.ParentStage = stage;
            return action;
        }
    }
}
