/*
 * Carries a login attempt with four required tags: social-network type, social-network user id,
 * client platform and client version. These tags match the first four of the account-creation
 * request, which also sends a language code at tag 5.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"LoginRequest")]
  public class LoginRequest : IExtensible
  {
    private SNType _snType;
    [ProtoMember(1, IsRequired = true, Name=@"snType", DataFormat = DataFormat.Default)]
    public SNType snType
    {
      get { return _snType; }
      set { _snType = value; }
    }
    private string _snUserId;
    [ProtoMember(2, IsRequired = true, Name=@"snUserId", DataFormat = DataFormat.Default)]
    public string snUserId
    {
      get { return _snUserId; }
      set { _snUserId = value; }
    }
    private ClientType _clientType;
    /// <summary>
    /// ClientType is a nested message, so the platform number sits one level deeper than the enum
    /// itself.
    /// </summary>
    [ProtoMember(3, IsRequired = true, Name=@"clientType", DataFormat = DataFormat.Default)]
    public ClientType clientType
    {
      get { return _clientType; }
      set { _clientType = value; }
    }
    private int _clientVersion;
    [ProtoMember(4, IsRequired = true, Name=@"clientVersion", DataFormat = DataFormat.TwosComplement)]
    public int clientVersion
    {
      get { return _clientVersion; }
      set { _clientVersion = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
