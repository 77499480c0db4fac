/*
 * Reports lives sent to or asked from friends as a protobuf-net message; isSend picks the
 * direction and amount counts the friends involved.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports lives sent to friends (isSend) or asked of them, and how many friends.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnUserLivesActionRequest")]
  public class OnUserLivesActionRequest : IExtensible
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
    /// <summary>
    /// Written as a varint 0 or 1; required, so an ask (false) is still sent explicitly.
    /// </summary>
    private bool _isSend;
    [ProtoMember(3, IsRequired = true, Name=@"isSend", DataFormat = DataFormat.Default)]
    public bool isSend
    {
      get { return _isSend; }
      set { _isSend = value; }
    }
    /// <summary>
    /// Counts friends per the class summary, not lives; sending to 3 friends sets amount to 3.
    /// </summary>
    private int _amount;
    [ProtoMember(4, IsRequired = true, Name=@"amount", DataFormat = DataFormat.TwosComplement)]
    public int amount
    {
      get { return _amount; }
      set { _amount = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
