/*
 * Carries the server's answer to an account creation as a protobuf-net message: a nested
 * LoginResponse under field 1 or an error text under field 2.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// loginResponse is present when the account was created; otherwise error says why.
  /// </summary>
  [Serializable, ProtoContract(Name=@"CreateAccountResponse")]
  public class CreateAccountResponse : IExtensible
  {
    /// <summary>
    /// Optional with default null, so it is left off the wire when unset and a reader gets null
    /// back; check for null before using it.
    /// </summary>
    private LoginResponse _loginResponse = null;
    [DefaultValue(null)]
    [ProtoMember(1, IsRequired = false, Name=@"loginResponse", DataFormat = DataFormat.Default)]
    public LoginResponse loginResponse
    {
      get { return _loginResponse; }
      set { _loginResponse = value; }
    }
    private string _error = null;
    [DefaultValue(null)]
    [ProtoMember(2, IsRequired = false, Name=@"error", DataFormat = DataFormat.Default)]
    public string error
    {
      get { return _error; }
      set { _error = value; }
    }
    /// <summary>
    /// Holds fields this contract does not know, so a message read and written again keeps them.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
