/*
 * A serializable holder for offline event packs plus a break session id and break event.
 */
using System.Collections.Generic;

[System.Serializable]
public class SessionsDTO {
    public List<GameServerOfflineEventsPack> Packs;
    public string BreakSid;
    public GameServerOfflineEvent BreakEvent;
}
