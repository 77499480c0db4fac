/*
 * Sends the player's profile and balances to the server as one protobuf-net message. The profile
 * strings are optional and left off the wire when null, while score, lives, both currencies and
 * energy are required and always written. Unlike LoginResponse, where the same balances are
 * optional, a balance of 0 here still goes out as an explicit field.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// Profile and balances of the player.
  /// </summary>
  [Serializable, ProtoContract(Name=@"UpdateUserInfoRequest")]
  public class UpdateUserInfoRequest : IExtensible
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
    /// imageUrl, name and email default to null and are then skipped, so a request can carry the
    /// balances without any profile text.
    /// </summary>
    private string _imageUrl = null;
    [DefaultValue(null)]
    [ProtoMember(3, IsRequired = false, Name=@"imageUrl", DataFormat = DataFormat.Default)]
    public string imageUrl
    {
      get { return _imageUrl; }
      set { _imageUrl = value; }
    }
    private string _name = null;
    [DefaultValue(null)]
    [ProtoMember(4, IsRequired = false, Name=@"name", DataFormat = DataFormat.Default)]
    public string name
    {
      get { return _name; }
      set { _name = value; }
    }
    private string _email = null;
    [DefaultValue(null)]
    [ProtoMember(5, IsRequired = false, Name=@"email", DataFormat = DataFormat.Default)]
    public string email
    {
      get { return _email; }
      set { _email = value; }
    }
    /// <summary>
    /// Required like the other balances, so a score of 0 is still written as field 6 with value 0.
    /// </summary>
    private int _score;
    [ProtoMember(6, IsRequired = true, Name=@"score", DataFormat = DataFormat.TwosComplement)]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    private int _lives;
    [ProtoMember(7, IsRequired = true, Name=@"lives", DataFormat = DataFormat.TwosComplement)]
    public int lives
    {
      get { return _lives; }
      set { _lives = value; }
    }
    private int _softCurrency;
    [ProtoMember(8, IsRequired = true, Name=@"softCurrency", DataFormat = DataFormat.TwosComplement)]
    public int softCurrency
    {
      get { return _softCurrency; }
      set { _softCurrency = value; }
    }
    /// <summary>
    /// TwosComplement encodes a negative balance as a ten-byte varint, while values from 0 to 127
    /// take one byte.
    /// </summary>
    private int _hardCurrency;
    [ProtoMember(9, IsRequired = true, Name=@"hardCurrency", DataFormat = DataFormat.TwosComplement)]
    public int hardCurrency
    {
      get { return _hardCurrency; }
      set { _hardCurrency = value; }
    }
    private int _energy;
    [ProtoMember(10, IsRequired = true, Name=@"energy", DataFormat = DataFormat.TwosComplement)]
    public int energy
    {
      get { return _energy; }
      set { _energy = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
