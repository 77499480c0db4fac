/*
 * Answers a social-network connect request as a protobuf-net message: a required success flag and,
 * optionally, the LoginResponse of the bound account.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// On success loginResponse holds the account now bound to the social network.
  /// </summary>
  [Serializable, ProtoContract(Name=@"UserSNConnectResponse")]
  public class UserSNConnectResponse : IExtensible
  {
    private bool _success;
    [ProtoMember(1, IsRequired = true, Name=@"success", DataFormat = DataFormat.Default)]
    public bool success
    {
      get { return _success; }
      set { _success = value; }
    }
    /// <summary>
    /// Optional and null by default, so it reads back null when the sender left it out; check for
    /// null before use.
    /// </summary>
    private LoginResponse _loginResponse = null;
    [DefaultValue(null)]
    [ProtoMember(2, IsRequired = false, Name=@"loginResponse", DataFormat = DataFormat.Default)]
    public LoginResponse loginResponse
    {
      get { return _loginResponse; }
      set { _loginResponse = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
