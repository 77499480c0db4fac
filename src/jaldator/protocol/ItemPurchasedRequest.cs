/*
 * Describes one item purchase as a protobuf-net message. The session and user ids, item name,
 * price and level are required tags 1 to 5. The currency flag and the coin count are optional tags
 * 6 and 7, with defaults of false and 0. A receiver therefore reads those defaults both when the
 * sender set them explicitly and when it left the fields out.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"ItemPurchasedRequest")]
  public class ItemPurchasedRequest : IExtensible
  {
    private long _sessionId;
    /// <summary>
    /// A 64-bit session id paired with the 32-bit userId below; every request here that carries a
    /// session sends both fields at tags 1 and 2.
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
    private string _itemName;
    [ProtoMember(3, IsRequired = true, Name=@"itemName", DataFormat = DataFormat.Default)]
    public string itemName
    {
      get { return _itemName; }
      set { _itemName = value; }
    }
    private float _itemPrice;
    /// <summary>
    /// FixedSize stores the float as four bytes rather than as a varint, so a price such as 0.99 is
    /// rounded to the nearest single-precision value before it is sent.
    /// </summary>
    [ProtoMember(4, IsRequired = true, Name=@"itemPrice", DataFormat = DataFormat.FixedSize)]
    public float itemPrice
    {
      get { return _itemPrice; }
      set { _itemPrice = value; }
    }
    private int _levelId;
    [ProtoMember(5, IsRequired = true, Name=@"levelId", DataFormat = DataFormat.TwosComplement)]
    public int levelId
    {
      get { return _levelId; }
      set { _levelId = value; }
    }
    /// <summary>
    /// Optional, with a declared default of false; protobuf-net skips writing the field while it is
    /// false, so tag 6 appears on the wire only when the flag is true.
    /// </summary>
    private bool _hardCurrency = default(bool);
    [DefaultValue(default(bool))]
    [ProtoMember(6, IsRequired = false, Name=@"hardCurrency", DataFormat = DataFormat.Default)]
    public bool hardCurrency
    {
      get { return _hardCurrency; }
      set { _hardCurrency = value; }
    }
    /// <summary>
    /// Also omitted when it is 0, so a real balance of zero after the purchase cannot be told apart
    /// from an unset field.
    /// </summary>
    private int _coinsAfterBuy = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(7, IsRequired = false, Name=@"coinsAfterBuy", DataFormat = DataFormat.TwosComplement)]
    public int coinsAfterBuy
    {
      get { return _coinsAfterBuy; }
      set { _coinsAfterBuy = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
