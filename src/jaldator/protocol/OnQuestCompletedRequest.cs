/*
 * Reports that the player finished a quest, sending the session, the user and the quest's string
 * id as three required protobuf-net fields.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports a completed quest.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnQuestCompletedRequest")]
  public class OnQuestCompletedRequest : IExtensible
  {
    private long _sessionId;
    [ProtoMember(1, IsRequired = true, Name=@"sessionId", DataFormat = DataFormat.TwosComplement)]
    public long sessionId
    {
      get { return _sessionId; }
      set { _sessionId = value; }
    }
    private int _userId;
    [ProtoMember(2, IsRequired = true, Name=@"userId", DataFormat = DataFormat.TwosComplement)]
    public int userId
    {
      get { return _userId; }
      set { _userId = value; }
    }
    /// <summary>
    /// Starts null; set it before serializing, since the field is required and numbered 3 on the
    /// wire.
    /// </summary>
    private string _questId;
    [ProtoMember(3, IsRequired = true, Name=@"questId", DataFormat = DataFormat.Default)]
    public string questId
    {
      get { return _questId; }
      set { _questId = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
