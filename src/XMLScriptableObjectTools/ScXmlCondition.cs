using System.IO;
using System.Xml;
using Assets.Scripts.Cutscene;

namespace XMLScriptableObjectTools
{
    /// <summary>
    /// A condition asset that keeps the condition's XML element (e.g. &lt;condition type="questcomplete"&gt;...)
    /// and builds it as the XML path does, so one class serves every condition type.
    /// </summary>
    public class ScXmlCondition : ScConditionBase
    {
        public string xml;

        public override ActionConditionBase CreateActionCondition(ActionStage stage)
        {
            ActionStage read = new ActionStage();
            read.ReadXML(XmlReader.Create(new StringReader("<stage>" + xml + "</stage>")), null, stage.Name);
            ActionConditionBase condition = read.Conditions[0];
            condition.ParentStage = stage;
            return condition;
        }
    }
}
