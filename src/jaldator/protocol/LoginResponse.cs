/*
 * Carries a login result as a protobuf-net message: the two ids are required, and level, score,
 * lives, both currencies and energy follow as optional fields. It is also nested whole inside
 * CreateAccountResponse and UserSNConnectResponse, so changing its field numbers changes the wire
 * form of those messages too.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// A failed login answers with userId and sessionId -1; the balances follow the account.
  /// </summary>
  [Serializable, ProtoContract(Name=@"LoginResponse")]
  public class LoginResponse : IExtensible
  {
    /// <summary>
    /// A failure's -1 is written with TwosComplement as a ten-byte varint and reads back with its
    /// sign, so comparing against -1 works after a round trip.
    /// </summary>
    private int _userId;
    [ProtoMember(1, IsRequired = true, Name=@"userId", DataFormat = DataFormat.TwosComplement)]
    public int userId
    {
      get { return _userId; }
      set { _userId = value; }
    }
    /// <summary>
    /// A long, unlike userId, so session values beyond the int range fit; required, so it is
    /// written even when 0.
    /// </summary>
    private long _sessionId;
    [ProtoMember(2, IsRequired = true, Name=@"sessionId", DataFormat = DataFormat.TwosComplement)]
    public long sessionId
    {
      get { return _sessionId; }
      set { _sessionId = value; }
    }
    /// <summary>
    /// Optional with default 0, so a level of 0 is skipped on the wire and a reader finding no
    /// field 3 gets 0 again; the balances below behave the same way.
    /// </summary>
    private int _level = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(3, IsRequired = false, Name=@"level", DataFormat = DataFormat.TwosComplement)]
    public int level
    {
      get { return _level; }
      set { _level = value; }
    }
    private int _score = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(4, IsRequired = false, Name=@"score", DataFormat = DataFormat.TwosComplement)]
    public int score
    {
      get { return _score; }
      set { _score = value; }
    }
    private int _lives = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(5, IsRequired = false, Name=@"lives", DataFormat = DataFormat.TwosComplement)]
    public int lives
    {
      get { return _lives; }
      set { _lives = value; }
    }
    private int _softCurrency = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(6, IsRequired = false, Name=@"softCurrency", DataFormat = DataFormat.TwosComplement)]
    public int softCurrency
    {
      get { return _softCurrency; }
      set { _softCurrency = value; }
    }
    private int _hardCurrency = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(7, IsRequired = false, Name=@"hardCurrency", DataFormat = DataFormat.TwosComplement)]
    public int hardCurrency
    {
      get { return _hardCurrency; }
      set { _hardCurrency = value; }
    }
    private int _energy = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(8, IsRequired = false, Name=@"energy", DataFormat = DataFormat.TwosComplement)]
    public int energy
    {
      get { return _energy; }
      set { _energy = value; }
    }
    /// <summary>
    /// Fields unknown to this contract land here instead of being dropped.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
