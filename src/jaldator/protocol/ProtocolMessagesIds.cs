/*
 * Lists the numeric message identifiers of the protocol and wraps one of them in a protobuf-net
 * message whose only field is an int messageId at tag 1. Requests and responses are numbered in
 * pairs, each response being its request's value plus one: LOGIN_REQUEST 6 pairs with
 * LOGIN_RESPONSE 7, and KEEP_ALIVE_REQUEST 30 pairs with KEEP_ALIVE_RESPONSE 31.
 * RECONNECT_TO_MAIN_SERVER 3 and SESSION_EXPIRED_RESPONSE 10 stand alone without a partner.
 */
using System;
using ProtoBuf;
namespace jaldator.protocol  {
  [Serializable, ProtoContract(Name=@"ProtocolMessagesIds")]
  public class ProtocolMessagesIds : IExtensible
  {
    [ProtoContract(Name=@"ProtocolMessagesIdsEnum")]
    public enum ProtocolMessagesIdsEnum
    {
            
      /// <summary>
      /// Each ProtoEnum Value must equal the C# value beside it; otherwise the code would use one
      /// number and the wire another.
      /// </summary>
      [ProtoEnum(Name=@"GET_GAME_SERVER_INFO_REQUEST", Value=1)]
      GET_GAME_SERVER_INFO_REQUEST = 1,
            
      [ProtoEnum(Name=@"GET_GAME_SERVER_INFO_RESPONSE", Value=2)]
      GET_GAME_SERVER_INFO_RESPONSE = 2,
            
      [ProtoEnum(Name=@"RECONNECT_TO_MAIN_SERVER", Value=3)]
      RECONNECT_TO_MAIN_SERVER = 3,
            
      [ProtoEnum(Name=@"CREATE_ACCOUNT_REQUEST", Value=4)]
      CREATE_ACCOUNT_REQUEST = 4,
            
      [ProtoEnum(Name=@"CREATE_ACCOUNT_RESPONSE", Value=5)]
      CREATE_ACCOUNT_RESPONSE = 5,
            
      [ProtoEnum(Name=@"LOGIN_REQUEST", Value=6)]
      LOGIN_REQUEST = 6,
            
      [ProtoEnum(Name=@"LOGIN_RESPONSE", Value=7)]
      LOGIN_RESPONSE = 7,
            
      [ProtoEnum(Name=@"LOGOUT_REQUEST", Value=8)]
      LOGOUT_REQUEST = 8,
            
      [ProtoEnum(Name=@"LOGOUT_RESPONSE", Value=9)]
      LOGOUT_RESPONSE = 9,
            
      [ProtoEnum(Name=@"SESSION_EXPIRED_RESPONSE", Value=10)]
      SESSION_EXPIRED_RESPONSE = 10,
            
      /// <summary>
      /// After the lone id 10, requests move to odd numbers (11, 13 and so on up to 21), with each
      /// response on the following even number.
      /// </summary>
      [ProtoEnum(Name=@"USER_SN_CONNECT_REQUEST", Value=11)]
      USER_SN_CONNECT_REQUEST = 11,
            
      [ProtoEnum(Name=@"USER_SN_CONNECT_RESPONSE", Value=12)]
      USER_SN_CONNECT_RESPONSE = 12,
            
      [ProtoEnum(Name=@"USER_SN_DISCONNECT_REQUEST", Value=13)]
      USER_SN_DISCONNECT_REQUEST = 13,
            
      [ProtoEnum(Name=@"USER_SN_DISCONNECT_RESPONSE", Value=14)]
      USER_SN_DISCONNECT_RESPONSE = 14,
            
      [ProtoEnum(Name=@"USER_ACTIVE_REQUEST", Value=15)]
      USER_ACTIVE_REQUEST = 15,
            
      [ProtoEnum(Name=@"USER_ACTIVE_RESPONSE", Value=16)]
      USER_ACTIVE_RESPONSE = 16,
            
      [ProtoEnum(Name=@"LEVEL_END_REQUEST", Value=17)]
      LEVEL_END_REQUEST = 17,
            
      [ProtoEnum(Name=@"LEVEL_END_RESPONSE", Value=18)]
      LEVEL_END_RESPONSE = 18,
            
      [ProtoEnum(Name=@"ITEM_PURCHASED_REQUEST", Value=19)]
      ITEM_PURCHASED_REQUEST = 19,
            
      [ProtoEnum(Name=@"ITEM_PURCHASED_RESPONSE", Value=20)]
      ITEM_PURCHASED_RESPONSE = 20,
            
      [ProtoEnum(Name=@"ITEM_USED_REQUEST", Value=21)]
      ITEM_USED_REQUEST = 21,
            
      [ProtoEnum(Name=@"ITEM_USED_RESPONSE", Value=22)]
      ITEM_USED_RESPONSE = 22,
            
      /// <summary>
      /// Numbering jumps from 22 to 30, so the values 23 to 29 match no entry.
      /// </summary>
      [ProtoEnum(Name=@"KEEP_ALIVE_REQUEST", Value=30)]
      KEEP_ALIVE_REQUEST = 30,
            
      [ProtoEnum(Name=@"KEEP_ALIVE_RESPONSE", Value=31)]
      KEEP_ALIVE_RESPONSE = 31,
            
      /// <summary>
      /// The next block starts at 50, which leaves 32 to 49 unassigned.
      /// </summary>
      [ProtoEnum(Name=@"SET_USER_PN_TOKEN_REQUEST", Value=50)]
      SET_USER_PN_TOKEN_REQUEST = 50,
            
      [ProtoEnum(Name=@"SET_USER_PN_TOKEN_RESPONSE", Value=51)]
      SET_USER_PN_TOKEN_RESPONSE = 51,
            
      /// <summary>
      /// From 60 onward, requests are even and responses odd, running without gaps up to 81.
      /// </summary>
      [ProtoEnum(Name=@"UPDATE_USER_INFO_REQUEST", Value=60)]
      UPDATE_USER_INFO_REQUEST = 60,
            
      [ProtoEnum(Name=@"UPDATE_USER_INFO_RESPONSE", Value=61)]
      UPDATE_USER_INFO_RESPONSE = 61,
            
      [ProtoEnum(Name=@"INSERT_USER_BONUS_REQUEST", Value=62)]
      INSERT_USER_BONUS_REQUEST = 62,
            
      [ProtoEnum(Name=@"INSERT_USER_BONUS_RESPONSE", Value=63)]
      INSERT_USER_BONUS_RESPONSE = 63,
            
      [ProtoEnum(Name=@"INSERT_USER_CHEAT_REQUEST", Value=64)]
      INSERT_USER_CHEAT_REQUEST = 64,
            
      [ProtoEnum(Name=@"INSERT_USER_CHEAT_RESPONSE", Value=65)]
      INSERT_USER_CHEAT_RESPONSE = 65,
            
      [ProtoEnum(Name=@"ON_QUEST_COMPLETED_REQUEST", Value=66)]
      ON_QUEST_COMPLETED_REQUEST = 66,
            
      [ProtoEnum(Name=@"ON_QUEST_COMPLETED_RESPONSE", Value=67)]
      ON_QUEST_COMPLETED_RESPONSE = 67,
            
      [ProtoEnum(Name=@"ON_BUILD_SPEED_UP_REQUEST", Value=68)]
      ON_BUILD_SPEED_UP_REQUEST = 68,
            
      [ProtoEnum(Name=@"ON_BUILD_SPEED_UP_RESPONSE", Value=69)]
      ON_BUILD_SPEED_UP_RESPONSE = 69,
            
      [ProtoEnum(Name=@"ON_USER_RATE_APP_REQUEST", Value=70)]
      ON_USER_RATE_APP_REQUEST = 70,
            
      [ProtoEnum(Name=@"ON_USER_RATE_APP_RESPONSE", Value=71)]
      ON_USER_RATE_APP_RESPONSE = 71,
            
      [ProtoEnum(Name=@"ON_USER_INVITE_FRIENDS_REQUEST", Value=72)]
      ON_USER_INVITE_FRIENDS_REQUEST = 72,
            
      [ProtoEnum(Name=@"ON_USER_INVITE_FRIENDS_RESPONSE", Value=73)]
      ON_USER_INVITE_FRIENDS_RESPONSE = 73,
            
      [ProtoEnum(Name=@"ON_USER_LIVES_ACTION_REQUEST", Value=74)]
      ON_USER_LIVES_ACTION_REQUEST = 74,
            
      [ProtoEnum(Name=@"ON_USER_LIVES_ACTION_RESPONSE", Value=75)]
      ON_USER_LIVES_ACTION_RESPONSE = 75,
            
      [ProtoEnum(Name=@"ON_USER_LIVES_REACTION_REQUEST", Value=76)]
      ON_USER_LIVES_REACTION_REQUEST = 76,
            
      [ProtoEnum(Name=@"ON_USER_LIVES_REACTION_RESPONSE", Value=77)]
      ON_USER_LIVES_REACTION_RESPONSE = 77,
            
      [ProtoEnum(Name=@"ON_BUILDING_CUSTOMIZED_REQUEST", Value=78)]
      ON_BUILDING_CUSTOMIZED_REQUEST = 78,
            
      [ProtoEnum(Name=@"ON_BUILDING_CUSTOMIZED_RESPONSE", Value=79)]
      ON_BUILDING_CUSTOMIZED_RESPONSE = 79,
            
      [ProtoEnum(Name=@"ON_PN_REACTION_REQUEST", Value=80)]
      ON_PN_REACTION_REQUEST = 80,
            
      [ProtoEnum(Name=@"ON_PN_REACTION_RESPONSE", Value=81)]
      ON_PN_REACTION_RESPONSE = 81
    }
  
    /// <summary>
    /// Typed as int rather than as the enum, so a value with no entry still round-trips unchanged;
    /// (int)ProtocolMessagesIdsEnum.LEVEL_END_REQUEST gives 17.
    /// </summary>
    private int _messageId;
    [ProtoMember(1, IsRequired = true, Name=@"messageId", DataFormat = DataFormat.TwosComplement)]
    public int messageId
    {
      get { return _messageId; }
      set { _messageId = value; }
    }
    private IExtension extensionObject;
    /// <summary>
    /// Keeps any fields this class does not define, so they survive being read and written again.
    /// </summary>
    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
      { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
  }
  
}
