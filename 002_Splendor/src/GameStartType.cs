/*
 * Plain data holder for the settings a game starts with, including stage, replay id, online flag
 * and robot ids.
 */
using System.Collections.Generic;

namespace Splendor
{
    public class GameStartType
    {
        public int GameType;
        public int StageId;
        public  int ReplayId;
        public bool isOnline;
        public List<int> GameRobotIds;
        public SplendorGameInfo GameInfo;
    }
}
