/*
 * Base state of the game's state machine; subclasses override Enter, Exit, Tick or PlayerOperator,
 * and any hook left alone does nothing.
 */
using System.Collections.Generic;

namespace Splendor{
        public class GameStatus
        {

            public virtual void Enter(LocalSplendorGameLogic logic){
            }
            public virtual void Exit(LocalSplendorGameLogic logic){
            }
            public virtual void Tick(LocalSplendorGameLogic logic){
            }

            public virtual void PlayerOperator(LocalSplendorGameLogic logic,Dictionary<string, object> param)
            {
                
            }
        }
}
