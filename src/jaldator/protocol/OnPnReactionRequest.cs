/*
 * Reports the player's response to a push notification as a protobuf-net message: the session and
 * user, whether the push triggered the reaction, and the push's type and message id as plain ints.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports how the player reacted to a push notification.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnPnReactionRequest")]
  public class OnPnReactionRequest : IExtensible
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
    /// Required, so false is written too and reaches the server as an explicit field with value 0.
    /// </summary>
    private bool _pushTriggered;
    [ProtoMember(3, IsRequired = true, Name=@"pushTriggered", DataFormat = DataFormat.Default)]
    public bool pushTriggered
    {
      get { return _pushTriggered; }
      set { _pushTriggered = value; }
    }
    /// <summary>
    /// An int here, not the PnType enum of SetUserPnTokenRequest, so any value is accepted on read
    /// without being matched against enum members.
    /// </summary>
    private int _pushType;
    [ProtoMember(4, IsRequired = true, Name=@"pushType", DataFormat = DataFormat.TwosComplement)]
    public int pushType
    {
      get { return _pushType; }
      set { _pushType = value; }
    }
    private int _pushMessageId;
    [ProtoMember(5, IsRequired = true, Name=@"pushMessageId", DataFormat = DataFormat.TwosComplement)]
    public int pushMessageId
    {
      get { return _pushMessageId; }
      set { _pushMessageId = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
