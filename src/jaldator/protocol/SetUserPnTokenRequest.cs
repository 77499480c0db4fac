/*
 * Registers the device's push-notification token with the server, naming in pnType the push
 * service that issued it, as a protobuf-net message of four required fields.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Push-notification token of the device and the push service that issued it.
  /// </summary>
  [Serializable, ProtoContract(Name=@"SetUserPnTokenRequest")]
  public class SetUserPnTokenRequest : IExtensible
  {
  
    /// <summary>
    /// Wire values come from ProtoEnum Value, so GCM goes out as 1 and IPHONE as 2; no member has
    /// the value 0.
    /// </summary>
    [ProtoContract(Name=@"PnType")]
    public enum PnType
    {
            
      [ProtoEnum(Name=@"GCM", Value=1)]
      GCM = 1,
            
      [ProtoEnum(Name=@"IPHONE", Value=2)]
      IPHONE = 2
    }
  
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
    /// A new request holds 0 here, which names neither member, so set pnType before sending.
    /// </summary>
    private SetUserPnTokenRequest.PnType _pnType;
    [ProtoMember(3, IsRequired = true, Name=@"pnType", DataFormat = DataFormat.TwosComplement)]
    public SetUserPnTokenRequest.PnType pnType
    {
      get { return _pnType; }
      set { _pnType = value; }
    }
    /// <summary>
    /// Starts null; the token is sent unchanged as a length-prefixed string.
    /// </summary>
    private string _pnToken;
    [ProtoMember(4, IsRequired = true, Name=@"pnToken", DataFormat = DataFormat.Default)]
    public string pnToken
    {
      get { return _pnToken; }
      set { _pnToken = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
