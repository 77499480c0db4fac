/*
 * Within a session identified by the session and user ids at tags 1 and 2, names a social-network
 * account to connect: its network type at tag 3 and its user id on that network at tag 4. All four
 * tags are required.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"UserSNConnectRequest")]
  public class UserSNConnectRequest : IExtensible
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
    private SNType _connectedSNType;
    /// <summary>
    /// An embedded SNType submessage, so the enum number sits at tag 1 inside a length-prefixed
    /// block under tag 3.
    /// </summary>
    [ProtoMember(3, IsRequired = true, Name=@"connectedSNType", DataFormat = DataFormat.Default)]
    public SNType connectedSNType
    {
      get { return _connectedSNType; }
      set { _connectedSNType = value; }
    }
    private string _connectedSNUserId;
    /// <summary>
    /// This user id is a string, unlike the int userId at tag 2, so identifiers from the network
    /// are passed through as text.
    /// </summary>
    [ProtoMember(4, IsRequired = true, Name=@"connectedSNUserId", DataFormat = DataFormat.Default)]
    public string connectedSNUserId
    {
      get { return _connectedSNUserId; }
      set { _connectedSNUserId = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
