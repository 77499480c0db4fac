/*
 * Ends a session using only the required session id and user id at tags 1 and 2. The layout
 * matches the keep-alive message, so the bytes alone do not show which of the two they encode.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"LogoutRequest")]
  public class LogoutRequest : IExtensible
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
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
}
