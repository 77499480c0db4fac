/*
 * Reports that an item was used at a level, identified by session and user, as a protobuf-net
 * message with four required tags and one optional count. Tags 1 to 3 match the purchase message,
 * but levelId sits at tag 4 here rather than tag 5. The tag numbers therefore cannot be copied
 * between the two classes.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"ItemUsedRequest")]
  public class ItemUsedRequest : IExtensible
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
    private string _itemName;
    [ProtoMember(3, IsRequired = true, Name=@"itemName", DataFormat = DataFormat.Default)]
    public string itemName
    {
      get { return _itemName; }
      set { _itemName = value; }
    }
    private int _levelId;
    [ProtoMember(4, IsRequired = true, Name=@"levelId", DataFormat = DataFormat.TwosComplement)]
    public int levelId
    {
      get { return _levelId; }
      set { _levelId = value; }
    }
    /// <summary>
    /// Optional, defaults to 0 and is skipped on the wire when 0, so a count of zero before use
    /// reads back the same as a count that was never set.
    /// </summary>
    private int _beforeUsingCount = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(5, IsRequired = false, Name=@"beforeUsingCount", DataFormat = DataFormat.TwosComplement)]
    public int beforeUsingCount
    {
      get { return _beforeUsingCount; }
      set { _beforeUsingCount = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
