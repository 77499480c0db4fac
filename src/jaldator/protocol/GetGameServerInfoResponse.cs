/*
 * Tells the client whether it must update first and, if not, which game server address to use, as
 * a protobuf-net message with three numbered fields.
 */
using System;
using ProtoBuf;
using System.ComponentModel;
namespace jaldator.protocol  {
  /// <summary>
  /// When updateRequired is set the server sends no address; ip and port are read only
  /// otherwise.
  /// </summary>
  [Serializable, ProtoContract(Name=@"GetGameServerInfoResponse")]
  public class GetGameServerInfoResponse : IExtensible
  {
    /// <summary>
    /// Required, so it is written even when false; field number 1, not the property name, is its
    /// identity on the wire.
    /// </summary>
    private bool _updateRequired;
    [ProtoMember(1, IsRequired = true, Name=@"updateRequired", DataFormat = DataFormat.Default)]
    public bool updateRequired
    {
      get { return _updateRequired; }
      set { _updateRequired = value; }
    }
    private string _ip = null;
    [DefaultValue(null)]
    [ProtoMember(2, IsRequired = false, Name=@"ip", DataFormat = DataFormat.Default)]
    public string ip
    {
      get { return _ip; }
      set { _ip = value; }
    }
    /// <summary>
    /// A port of 0 equals the declared default and is not written; a reader finding no field 3 gets
    /// 0 back, the same value.
    /// </summary>
    private int _port = default(int);
    [DefaultValue(default(int))]
    [ProtoMember(3, IsRequired = false, Name=@"port", DataFormat = DataFormat.TwosComplement)]
    public int port
    {
      get { return _port; }
      set { _port = value; }
    }
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
