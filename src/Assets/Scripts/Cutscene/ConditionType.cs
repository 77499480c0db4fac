namespace Assets.Scripts.Cutscene
{
    /// <summary>
    /// Kind of a cutscene condition. ActionConditionBase only declares a field of this type;
    /// nothing sets or reads it, since the condition class itself is chosen from the XML type.
    /// </summary>
    public enum ConditionType
    {
    }
}
