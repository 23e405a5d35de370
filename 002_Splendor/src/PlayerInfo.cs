/*
 * Holds the cached player profile and converts it field by field to and from the
 * Nice.Proto.PlayerInfo network message.
 */
using Google.Protobuf;

namespace Splendor
{
    /// <summary>
    /// 玩家缓存类型
    /// </summary>
    public class PlayerInfo
    {
        public string PlayerName { get; set; }
        public int PlayerId { get; set; }

        public int Lv { get; set; }

        public int Exp { get; set; }

        // 头像资源地址
        public string Avatar { get; set; }
        
        // 玩家引导位置
        public int GuideId { get; set; }

        /// <summary>
        /// Builds a new message from all six properties; PlayerInfoPopup stores this message when
        /// saving.
        /// </summary>
        public Nice.Proto.PlayerInfo BuildProto()
        {
            return new Nice.Proto.PlayerInfo()
            {
                PlayerId = PlayerId,
                PlayerName = PlayerName,
                Lv = Lv,
                Exp = Exp,
                Avatar = Avatar,
                GuideId = GuideId
            };
        }

        /// <summary>
        /// Builds a new cache object from the message, copying the same six fields.
        /// </summary>
        public static PlayerInfo ParseProto(Nice.Proto.PlayerInfo proto)
        {
            return new PlayerInfo()
            {
                PlayerId = proto.PlayerId,
                PlayerName = proto.PlayerName,
                Lv = proto.Lv,
                Exp = proto.Exp,
                Avatar = proto.Avatar,
                GuideId = proto.GuideId,
            };
        }
    }
}
