/*
 * Sends a cheat report as a protobuf-net message keyed by the session and user ids, with the
 * description as optional free text.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports a cheat used by the player, described in free text.
  /// </summary>
  [Serializable, ProtoContract(Name=@"InsertUserCheatRequest")]
  public class InsertUserCheatRequest : IExtensible
  {
    /// <summary>
    /// TwosComplement writes a plain varint, so a negative id such as -1 takes ten bytes, while a
    /// small positive id takes one or two.
    /// </summary>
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
    /// Null by default and then not written, so a report without a description carries only the two
    /// ids.
    /// </summary>
    private string _description = null;
    [DefaultValue(null)]
    [ProtoMember(3, IsRequired = false, Name=@"description", DataFormat = DataFormat.Default)]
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
