/*
 * Carries a game id, a secret key string and a client version as one protobuf-net message, using
 * tags 1 to 3. All three are required, so each is written even when it is zero or empty.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"GetGameServerInfoRequest")]
  public class GetGameServerInfoRequest : IExtensible
  {
    private int _gameId;
    [ProtoMember(1, IsRequired = true, Name=@"gameId", DataFormat = DataFormat.TwosComplement)]
    public int gameId
    {
      get { return _gameId; }
      set { _gameId = value; }
    }
    private string _secretKey;
    /// <summary>
    /// Goes out as a length-prefixed string under tag 2; the message applies no encoding or hashing
    /// of its own to the key.
    /// </summary>
    [ProtoMember(2, IsRequired = true, Name=@"secretKey", DataFormat = DataFormat.Default)]
    public string secretKey
    {
      get { return _secretKey; }
      set { _secretKey = value; }
    }
    private int _clientVersion;
    [ProtoMember(3, IsRequired = true, Name=@"clientVersion", DataFormat = DataFormat.TwosComplement)]
    public int clientVersion
    {
      get { return _clientVersion; }
      set { _clientVersion = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
