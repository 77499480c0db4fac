/*
 * Reports the end of a level attempt. Session, user, level and a won flag are required tags 1 to
 * 4. Moves left and duration are optional tags 5 and 6, and both default to 0.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"LevelEndRequest")]
  public class LevelEndRequest : IExtensible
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
    private int _levelId;
    [ProtoMember(3, IsRequired = true, Name=@"levelId", DataFormat = DataFormat.TwosComplement)]
    public int levelId
    {
      get { return _levelId; }
      set { _levelId = value; }
    }
    private bool _won;
    /// <summary>
    /// Required, so false is still written explicitly as a varint 0 under tag 4 rather than being
    /// omitted.
    /// </summary>
    [ProtoMember(4, IsRequired = true, Name=@"won", DataFormat = DataFormat.Default)]
    public bool won
    {
      get { return _won; }
      set { _won = value; }
    }
    private int _movesLeft = default(int);
    /// <summary>
    /// Skipped on the wire when 0, so finishing with no moves left looks the same as a sender that
    /// never set the field.
    /// </summary>
    [DefaultValue(default(int))]
    [ProtoMember(5, IsRequired = false, Name=@"movesLeft", DataFormat = DataFormat.TwosComplement)]
    public int movesLeft
    {
      get { return _movesLeft; }
      set { _movesLeft = value; }
    }
    private int _duration = default(int);
    /// <summary>
    /// The message states no unit for this value; it is an int sent as a varint and is also dropped
    /// when 0.
    /// </summary>
    [DefaultValue(default(int))]
    [ProtoMember(6, IsRequired = false, Name=@"duration", DataFormat = DataFormat.TwosComplement)]
    public int duration
    {
      get { return _duration; }
      set { _duration = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
