using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    /// <summary>
    /// Base for every game broadcast payload; each subclass copies one branch of
    /// GameLogicBroadcastInfo into plain fields.
    /// </summary>
    public abstract class AbstractDTO
    {
        
        /// <summary>
        /// Fills this instance from the matching branch of info and returns the same instance.
        /// </summary>
        public abstract AbstractDTO ParseProto(GameLogicBroadcastInfo info);

        /// <summary>
        /// Maps a broadcast message id to its DTO type, then parses the payload into it.
        /// </summary>
        public static AbstractDTO ParseFrom(int msgId, GameLogicBroadcastInfo info) {
            AbstractDTO dto = null;
            switch (msgId) {
                case 20002:
                    dto = new PlayerStartOperateDTO();
                    break;
                case 20006:
                    dto = new PlayerPickEleDTO();
                    break;
                case 20013:
                    dto = new BuyFoodFromBoardDTO();
                    break;
                case 20014:
                    dto = new StoreFoodFromBoardDTO();
                    break;
                case 20016:
                    dto = new ReturnElementNotifyDTO();
                    break;
                case 20018:
                    dto = new ReturnElementDTO();
                    break;
                case 20022:
                    dto = new StartPickNobleDTO();
                    break;
                case 20023:
                    dto = new PickNobleDTO();
                    break;
                case 20024:
                    dto = new GameEndRoundDTO();
                    break;
                case 20025:
                    dto = new GameEndDTO();
                    break;
                case 20001:
                    dto = new GameInfoDTO();
                    break;
            }

            // Parsing runs only after the switch, so every id the server sends must have a case
            // above.
            dto.ParseProto(info);
            return dto;
        }
    }
}
