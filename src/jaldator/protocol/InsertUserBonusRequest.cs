using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// A bonus granted to the player: its kind, amount and a free-text description.
  /// </summary>
  [Serializable, ProtoContract(Name=@"InsertUserBonusRequest")]
  public class InsertUserBonusRequest : IExtensible
  {
  
    /// <summary>
    /// No kind of bonus is named anywhere in the game, so the values pass through as plain numbers.
    /// </summary>
    [ProtoContract(Name=@"BonusType", EnumPassthru = true)]
    public enum BonusType
    {
    }
  
    private long _sessionId;
    /// <summary>
    /// StandInAnalyticsServer.Reply reads sessionId and userId by property name through reflection,
    /// so renaming either breaks its session check; the tag numbers 1 to 5 are the wire format and
    /// must match the sender's.
    /// </summary>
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
    private InsertUserBonusRequest.BonusType _type;
    [ProtoMember(3, IsRequired = true, Name=@"type", DataFormat = DataFormat.TwosComplement)]
    public InsertUserBonusRequest.BonusType type
    {
      get { return _type; }
      set { _type = value; }
    }
    private int _amount;
    [ProtoMember(4, IsRequired = true, Name=@"amount", DataFormat = DataFormat.TwosComplement)]
    public int amount
    {
      get { return _amount; }
      set { _amount = value; }
    }
    private string _description = null;
    /// <summary>
    /// With IsRequired false and a null default, a null description is left off the wire.
    /// </summary>
    [DefaultValue(null)]
    [ProtoMember(5, IsRequired = false, Name=@"description", DataFormat = DataFormat.Default)]
    public string description
    {
      get { return _description; }
      set { _description = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
