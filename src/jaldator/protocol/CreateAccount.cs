/*
 * Defines the protobuf-net contracts for an account-creation request, which carries a
 * social-network identity, a client platform, a numeric client version and a language code.
 * ClientType and SNType are separate messages that each wrap a single enum, so
 * CreateAccountRequest embeds them as nested submessages rather than as bare enum fields. Every
 * field here is marked required, so protobuf-net writes each one even when it holds its default
 * value. Fields that a class does not know are kept in its extension object when read and written
 * back when the object is serialized again.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Message whose only content is the platform enum, so the platform can be embedded inside other
  /// messages.
  /// </summary>
  [Serializable, ProtoContract(Name=@"ClientType")]
  public class ClientType : IExtensible
  {
  
    [ProtoContract(Name=@"ClientTypeEnum")]
    public enum ClientTypeEnum
    {
            
      /// <summary>
      /// The wire carries each ProtoEnum Value, so renumbering an entry breaks any peer that still
      /// uses the old number.
      /// </summary>
      [ProtoEnum(Name=@"WEB", Value=1)]
      WEB = 1,
            
      [ProtoEnum(Name=@"IPHONE", Value=2)]
      IPHONE = 2,
            
      [ProtoEnum(Name=@"ANDROID", Value=3)]
      ANDROID = 3
    }
  
    private ClientType.ClientTypeEnum _clientType;
    /// <summary>
    /// TwosComplement writes the enum's number as a plain varint; ANDROID, for example, goes out as
    /// the key byte 0x08 followed by the byte 0x03.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name=@"clientType", DataFormat = DataFormat.TwosComplement)]
    public ClientType.ClientTypeEnum clientType
    {
      get { return _clientType; }
      set { _clientType = value; }
    }
    private IExtension extensionObject;
    /// <summary>
    /// Creates the unknown-field store lazily, and only when createIfMissing is true; otherwise the
    /// field may still be null.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
  [Serializable, ProtoContract(Name=@"CreateAccountRequest")]
  public class CreateAccountRequest : IExtensible
  {
    private SNType _snType;
    /// <summary>
    /// Sent as a length-prefixed SNType submessage under tag 1, not as a bare enum number.
    /// </summary>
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
    [ProtoMember(3, IsRequired = true, Name=@"clientType", DataFormat = DataFormat.Default)]
    public ClientType clientType
    {
      get { return _clientType; }
      set { _clientType = value; }
    }
    private int _clientVersion;
    /// <summary>
    /// A signed int written as a plain varint without zigzag encoding, so a negative version would
    /// take ten bytes on the wire.
    /// </summary>
    [ProtoMember(4, IsRequired = true, Name=@"clientVersion", DataFormat = DataFormat.TwosComplement)]
    public int clientVersion
    {
      get { return _clientVersion; }
      set { _clientVersion = value; }
    }
    private string _langCode;
    /// <summary>
    /// Written as a length-prefixed UTF-8 string under tag 5; an empty string still produces the
    /// key and a zero length.
    /// </summary>
    [ProtoMember(5, IsRequired = true, Name=@"langCode", DataFormat = DataFormat.Default)]
    public string langCode
    {
      get { return _langCode; }
      set { _langCode = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
