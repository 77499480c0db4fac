/*
 * Reports that a timed build was finished early for coins, as a protobuf-net message in which
 * every field is required and so written even at its zero value.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports a timed build skipped for coins: total build time, the time it was skipped at and
  /// the coins spent.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnBuildUpSpeedRequest")]
  public class OnBuildUpSpeedRequest : IExtensible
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
    /// Required but a reference type that starts null, so fill it before the request is serialized.
    /// </summary>
    private string _questId;
    [ProtoMember(3, IsRequired = true, Name=@"questId", DataFormat = DataFormat.Default)]
    public string questId
    {
      get { return _questId; }
      set { _questId = value; }
    }
    /// <summary>
    /// Both time fields are TwosComplement varints, so small values stay short: 600 takes two bytes
    /// after the tag, since it lies above 127 and below 16384.
    /// </summary>
    private int _timeTotal;
    [ProtoMember(4, IsRequired = true, Name=@"timeTotal", DataFormat = DataFormat.TwosComplement)]
    public int timeTotal
    {
      get { return _timeTotal; }
      set { _timeTotal = value; }
    }
    private int _timeWhenSpeedUpHappened;
    [ProtoMember(5, IsRequired = true, Name=@"timeWhenSpeedUpHappened", DataFormat = DataFormat.TwosComplement)]
    public int timeWhenSpeedUpHappened
    {
      get { return _timeWhenSpeedUpHappened; }
      set { _timeWhenSpeedUpHappened = value; }
    }
    /// <summary>
    /// Always written, so a skip that cost 0 coins still sends field 6 with value 0.
    /// </summary>
    private int _coinsSpent;
    [ProtoMember(6, IsRequired = true, Name=@"coinsSpent", DataFormat = DataFormat.TwosComplement)]
    public int coinsSpent
    {
      get { return _coinsSpent; }
      set { _coinsSpent = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
