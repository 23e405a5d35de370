/*
 * Turns a server game broadcast into a typed object: ParseFrom picks a subclass by message id,
 * creates it empty, and lets its ParseProto copy the matching part of GameLogicBroadcastInfo into
 * public fields. Each subclass's ParseProto returns the same instance, so the object ParseFrom
 * returns is the one just filled.
 */
using Nice.Proto;
using UnityEngine;

namespace Splendor
{
    public abstract class AbstractDTO
    {
        
        /// <summary>
        /// Implementations read only the sub-message for their own event and return this.
        /// </summary>
        public abstract AbstractDTO ParseProto(GameLogicBroadcastInfo info);

        public static AbstractDTO ParseFrom(int msgId, GameLogicBroadcastInfo info) {
            // A msgId that matches no case leaves dto null, so the ParseProto call below throws a
            // NullReferenceException rather than returning null.
            AbstractDTO dto = null;
            switch (msgId) {
                case SplendorGameEvent.SvrPlayerStartOperate:
                    dto = new PlayerStartOperateDTO();
                    break;
                case SplendorGameEvent.SvrPickEle:
                    dto = new PlayerPickEleDTO();
                    break;
                case SplendorGameEvent.SvrBuyFoodFromBoard:
                    dto = new BuyFoodFromBoardDTO();
                    break;
                case SplendorGameEvent.SvrStoreFoodFromBoard:
                    dto = new StoreFoodFromBoardDTO();
                    break;
                case SplendorGameEvent.SvrPlayerReturnElement:
                    dto = new ReturnElementNotifyDTO();
                    break;
                case SplendorGameEvent.SvrReturnElement:
                    dto = new ReturnElementDTO();
                    break;
                case SplendorGameEvent.SvrStartPickNoble:
                    dto = new StartPickNobleDTO();
                    break;
                case SplendorGameEvent.SvrPickNoble:
                    dto = new PickNobleDTO();
                    break;
                case SplendorGameEvent.SvrGameEndRound:
                    dto = new GameEndRoundDTO();
                    break;
                case SplendorGameEvent.SvrGameEnd:
                    dto = new GameEndDTO();
                    break;
                case SplendorGameEvent.SvrGameStart:
                    dto = new GameInfoDTO();
                    break;
            }

            dto.ParseProto(info);
            return dto;
        }
    }
}
