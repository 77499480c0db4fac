/*
 * Tells the server which skin a player put on which building, as a protobuf-net message of the
 * session, the user and two string ids, each field required.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  /// <summary>
  /// Reports a skin applied to a building.
  /// </summary>
  [Serializable, ProtoContract(Name=@"OnBuildingCustomizedRequest")]
  public class OnBuildingCustomizedRequest : IExtensible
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
    /// Both ids are strings sent as given; they start null, so set them before the request is
    /// serialized.
    /// </summary>
    private string _buildingId;
    [ProtoMember(3, IsRequired = true, Name=@"buildingId", DataFormat = DataFormat.Default)]
    public string buildingId
    {
      get { return _buildingId; }
      set { _buildingId = value; }
    }
    private string _skinId;
    [ProtoMember(4, IsRequired = true, Name=@"skinId", DataFormat = DataFormat.Default)]
    public string skinId
    {
      get { return _skinId; }
      set { _skinId = value; }
    }
    /// <summary>
    /// Keeps unknown fields, so a message read and written again loses none of them.
    /// </summary>
    private IExtension extensionObject;
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
