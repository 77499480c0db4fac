/*
 * Holds only a session id and a user id as required tags 1 and 2. With no further payload, its
 * layout is identical to that of the logout, user-active and SN-disconnect messages.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"KeepAliveRequest")]
  public class KeepAliveRequest : IExtensible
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
