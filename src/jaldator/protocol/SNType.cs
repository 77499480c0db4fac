/*
 * Wraps a platform or social-network enum in its own protobuf-net message so that it can be
 * embedded as a submessage, as the login, account-creation and SN-connect requests do. Its single
 * required field at tag 1 holds the enum's number.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"SNType")]
  public class SNType : IExtensible
  {
  
    [ProtoContract(Name=@"SNTypeEnum")]
    public enum SNTypeEnum
    {
            
      [ProtoEnum(Name=@"MOBILE_ANDROID", Value=1)]
      MOBILE_ANDROID = 1,
            
      [ProtoEnum(Name=@"MOBILE_IPHONE", Value=2)]
      MOBILE_IPHONE = 2,
            
      [ProtoEnum(Name=@"FACEBOOK", Value=3)]
      FACEBOOK = 3,
            
      [ProtoEnum(Name=@"VK", Value=4)]
      VK = 4
    }
  
    private SNType.SNTypeEnum _snType;
    /// <summary>
    /// Written as a plain varint of the enum value; FACEBOOK, for example, goes out as 3.
    /// </summary>
    [ProtoMember(1, IsRequired = true, Name=@"snType", DataFormat = DataFormat.TwosComplement)]
    public SNType.SNTypeEnum snType
    {
      get { return _snType; }
      set { _snType = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
