/*
 * Sends only the session and user ids, as two required protobuf-net fields; the message type
 * itself says that friends were invited.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports that the player invited friends; the body is the session only.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnUserInviteFriendsRequest")]
  public class OnUserInviteFriendsRequest : IExtensible
  {
    /// <summary>
    /// Required, so written even when 0; with TwosComplement a value of -1 would take ten bytes.
    /// </summary>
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
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
