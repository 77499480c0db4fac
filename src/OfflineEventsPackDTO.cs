/*
 * A serializable pack of offline server events plus its creation time, written under the names
 * "actions" and "time".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class OfflineEventsPackDTO
{
    [DataMember(Name = "actions")]
    public List<GameServerOfflineEvent> actions;

    [DataMember(Name = "time")]
    public long time;

    public OfflineEventsPackDTO(List<GameServerOfflineEvent> list)
    {
        actions = list;
        // Time in milliseconds at construction, not at sending; the list is stored as passed, not
        // copied.
        time = DateTimeUtils.GetCurrentTimeInMs();
    }
}
