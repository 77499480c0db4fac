/*
 * Base for event pack unlock conditions; returning false from ReadXml drops the condition.
 */
using System.Xml;

public abstract class UnlockConditionBase
{
    public abstract bool IsFullfilled();

    public abstract bool ReadXml(XmlReader subtree);
}
