/*
 * Drives one match on the client by routing events between the UI and a game-logic object chosen
 * from the start type. Local clicks arrive as events and build up a pending operation in the UI
 * payload under the keys "OperateType", "FoodCard" and "FoodElements". On confirm, that operation
 * is re-dispatched as a pick event, which OnPlayerOperator stamps with the current step id and
 * passes to the logic. Server notifications come back as DTO payloads that overwrite the cached
 * selfInfo counts and queue UI animations. Online and restored games also track the latest
 * broadcast id, so a reconnect can replay the broadcasts it missed, in order.
 */
using System.Collections.Generic;
using Google.Protobuf;
using Managers;
using Nice.Proto;
using UnityEngine;
using UnityEngine.UI;
using BaseUI;
using TMPro;
using Configs;
using System.Text;
using DG.Tweening;

namespace Splendor
{
	public class SplendorGame
	{
		private SplendorGameLogic logic;
		private SplendorGameUI ui;
		/// <summary>
		/// Every subscription below is registered against this object, and the object is also
		/// registered for clearing on scene change.
		/// </summary>
		private GameObject eventListener;
		/// <summary>
		/// Local player's id; handlers compare incoming player ids against it to choose between the
		/// self path and the other-player path.
		/// </summary>
		private int gamePlayerId;
		/// <summary>
		/// Cached element and card totals for the local player, overwritten from server DTOs and
		/// read by OnClickFoodCard to decide canBuy.
		/// </summary>
		private GamePlayerInfo selfInfo;
		/// <summary>
		/// Attached to each operation that goes through OnPlayerOperator; restored from saved info
		/// on Restore and updated at each own turn start that carries a non-zero step id.
		/// </summary>
		private int operateStepId;
		/// <summary>
		/// Turn length from the game-start info; it is divided by 1000 with integer division before
		/// being passed to the timers.
		/// </summary>
		private int operateTime;
		private int gameType;
		/// <summary>
		/// Last broadcast id seen; it starts at 1, is moved by SvrBroadcastIdChange and by
		/// reconnect replay, and is sent in ReconnectGameReq.
		/// </summary>
		private int broadcastId = 1;
		public SplendorGame(GameStartType startType, GamePlayerInfo selfInfo, SplendorGameUI ui)
		{
			this.eventListener = new GameObject("GameInfoListener");
			LoadSceneManager.GetInst().AddRoot(this.eventListener);
			this.gamePlayerId = selfInfo.PlayerInfo.PlayerId;
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickBlindCard, new EventManager.EventListenerCallBack(this.OnCliClickBlindCard), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickFoodElement, new EventManager.EventListenerCallBack(this.OnClickFoodElement), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickFoodCard, new EventManager.EventListenerCallBack(this.OnClickFoodCard), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickCancelOper, new EventManager.EventListenerCallBack(this.OnCliClickCancelOper), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickStoreOper, new EventManager.EventListenerCallBack(this.OnCliClickStoreOper), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickBuyOper, new EventManager.EventListenerCallBack(this.OnCliClickBuyOper), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickConfirmOper, new EventManager.EventListenerCallBack(this.OnCliClickConfirmOper), -1, null, ExecutePriority.Normal);
			// Pick, return, noble and replay-next events share OnPlayerOperator, so each one gets
			// the step id stamped on it and the UI set to waiting.
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliPickEle, new EventManager.EventListenerCallBack(this.OnPlayerOperator), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliPickFood, new EventManager.EventListenerCallBack(this.OnPlayerOperator), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickReturnElement, new EventManager.EventListenerCallBack(this.OnPlayerOperator), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickNoble, new EventManager.EventListenerCallBack(this.OnPlayerOperator), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliClickReplayNext, new EventManager.EventListenerCallBack(this.OnPlayerOperator), -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.RobOperate, new EventManager.EventListenerCallBack(this.OnRobOperate), -1, null, ExecutePriority.Normal);
			// Payload handlers cast obj with 'as', so a payload of another type yields null and
			// the first field access throws.
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrGameStart, new EventManager.PayloadEventListenerCallBack(this.OnGameInit), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrPlayerStartOperate, new EventManager.PayloadEventListenerCallBack(this.OnSvrPlayerStartOperate), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrPickEle, new EventManager.PayloadEventListenerCallBack(this.OnSvrPlayerPickEle), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrBuyFoodFromBoard, new EventManager.PayloadEventListenerCallBack(this.OnSvrBuyFoodFromBoard), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrStoreFoodFromBoard, new EventManager.PayloadEventListenerCallBack(this.OnSvrStoreFoodFromBoard), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrPlayerReturnElement, new EventManager.PayloadEventListenerCallBack(this.OnSvrReturnElementNotify), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrReturnElement, new EventManager.PayloadEventListenerCallBack(this.OnSvrReturnElement), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrStartPickNoble, new EventManager.PayloadEventListenerCallBack(this.OnSvrStartPickNoble), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrPickNoble, new EventManager.PayloadEventListenerCallBack(this.OnSvrPickNoble), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrGameEndRound, new EventManager.PayloadEventListenerCallBack(this.OnSvrGameEndRound), -1, null);
			EventManager.GetInst().ListenPayloadEvent(this.eventListener, SplendorGameEvent.SvrGameEnd, new EventManager.PayloadEventListenerCallBack(this.OnSvrGameEnd), -1, null);
			EventManager.GetInst().ListenNetEvent(this.eventListener, ProtoMessageID.SkipNotify, SkipNotify.Parser, new EventManager.NetEventListenerCallback(this.OnSvrSkip), null);
			// Leaving the game UI destroys eventListener, the object every subscription here was
			// registered against.
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.CliExitGameUi, delegate(Dictionary<string, object> param)
			{
				GameObjectManager.DestroyGameObject(this.eventListener, false);
			}, -1, null, ExecutePriority.Normal);
			EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.DebugSaveGame, delegate(Dictionary<string, object> param)
			{
				this.SaveRep();
			}, -1, null, ExecutePriority.Normal);
			SplendorGameInfo gameInfo = new SplendorGameInfo
			{
				StageId = startType.StageId,
				GameType = startType.GameType
			};
			this.gameType = startType.GameType;
			if (startType.GameType == GameType.LocalRobot)
			{
				this.logic = new LocalSplendorGameLogic();
			}
			else if (startType.GameType == GameType.Online || startType.GameType == GameType.Restore)
			{
				// Only online and restored games listen for disconnects, reconnects and
				// broadcast-id changes.
				EventManager.GetInst().ListenEvent(this.eventListener, GameEventType.Offline, new EventManager.EventListenerCallBack(this.OnOffline), -1, null, ExecutePriority.Normal);
				EventManager.GetInst().ListenEvent(this.eventListener, GameEventType.ReconnectSucc, new EventManager.EventListenerCallBack(this.OnReconnectSucc), -1, null, ExecutePriority.Normal);
				EventManager.GetInst().ListenEvent(this.eventListener, SplendorGameEvent.SvrBroadcastIdChange, new EventManager.EventListenerCallBack(this.OnBroadcastIdChange), -1, null, ExecutePriority.Normal);
				this.logic = new OnlineGameLogic();
				// Restore uses the online logic but seeds the game info, step id and selfInfo from
				// the saved state instead of starting fresh.
				if (startType.GameType == GameType.Restore)
				{
					gameInfo = startType.GameInfo;
					this.operateStepId = startType.GameInfo.StepId;
					// The saved player entry replaces the selfInfo argument, so the assignments
					// below use the restored counts.
					selfInfo = gameInfo.Players[this.gamePlayerId];
				}
			}
			else if (startType.GameType == GameType.Replay)
			{
				this.logic = new ReplayGameLogic();
			}
			this.selfInfo = selfInfo;
			this.ui = ui;
			ui.PlayerInfo = selfInfo;
			// InitGame runs after every listener is registered, so any event it dispatches
			// synchronously reaches the handlers in this class.
			this.logic.InitGame(startType, gameInfo, selfInfo);
			EventManager.GetInst().AddChangeSceneClearListener(this.eventListener);
		}

		/// <summary>
		/// When the server skips the local player's turn, the own timer stops and any current
		/// status is cancelled into waiting for others; skips of other players are ignored here.
		/// </summary>
		private void OnSvrSkip(IMessage message)
		{
			SkipNotify skipNotify = message as SkipNotify;
			if (skipNotify.PlayerId == this.gamePlayerId)
			{
				this.ui.StopSelfTimer();
				this.ui.CurrentStatus?.CancelOperate(this.ui, new WaitOtherPlayerOperateStatus());
			}
		}

		/// <summary>
		/// Debug save path: passes isDebug true and no ranks to the logic.
		/// </summary>
		private void SaveRep()
		{
			this.logic.SaveRep(true, null);
		}

		/// <summary>
		/// Starts storing a face-down card of level lv: it resets to the round-start status, sets
		/// pending type 3 (the same type the store button sets), enables confirm and cancel, and
		/// plays the pick animation.
		/// </summary>
		private void OnCliClickBlindCard(Dictionary<string, object> param)
		{
			int lv = (int)param["lv"];
			this.ui.CurrentStatus.CancelOperate(this.ui, null);
			this.ui.ChangeOperateStatus(new RoundStartOperateStatus(false));
			this.ui.UIPayload["OperateType"] = 3;
			this.ui.SetCanConfirm(true);
			this.ui.SetCanCancel(true);
			this.ui.PlayAni(new PickBlindStoreCardAni(this.ui, lv));
			this.ui.HoneyToRes();
		}

		/// <summary>
		/// Stores the turn length and hands the initial elements, board cards, players and nobles
		/// to the UI.
		/// </summary>
		private void OnGameInit(object obj)
		{
			SplendorGameInfo gameInfo = (obj as GameInfoDTO).gameInfo;
			this.operateTime = gameInfo.operateTime;
			this.ui.GameInit(gameInfo.FoodElements, gameInfo.BoardFoodCards, gameInfo.Players, gameInfo.NobleInfos);
		}

		/// <summary>
		/// Opens the end popup with the final player infos and the game type.
		/// </summary>
		private void OnSvrGameEnd(object obj)
		{
			GameEndDTO gameEndDTO = obj as GameEndDTO;
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{
					"gamePlayerInfos",
					gameEndDTO.gamePlayerInfos
				},
				{
					"gameType",
					this.gameType
				}
			};
			UIManager.GetInst().PushPopup<EndPopup>(new EndPopupUIFactory(), param, PopupAniType.None);
		}

		/// <summary>
		/// Shows the localized end-round text and hides the player area.
		/// </summary>
		private void OnSvrGameEndRound(object obj)
		{
			this.ui.endRoundTxt.gameObject.SetActive(true);
			this.ui.endRoundTxt.text = LocalizationManager.GetString("txt_end_round");
			this.ui.GetPlayerArea().gameObject.SetActive(false);
		}

		/// <summary>
		/// Plays the noble moving to the player, with the score change chained as its next
		/// animation, so the score updates after the move.
		/// </summary>
		private void OnSvrPickNoble(object obj)
		{
			PickNobleDTO pickNobleDTO = obj as PickNobleDTO;
			int playerId = pickNobleDTO.playerId;
			int nobleIdx = pickNobleDTO.nobleIdx;
			int score = pickNobleDTO.score;
			bool isSelf = playerId == this.gamePlayerId;
			NobleMoveAni nobleMoveAni = new NobleMoveAni(this.ui, nobleIdx, isSelf, playerId);
			ChangeScoreAni changeScoreAni = new ChangeScoreAni(this.ui, playerId, isSelf, score);
			nobleMoveAni.SetNextAni(changeScoreAni);
			this.ui.PlayAni(nobleMoveAni);
		}

		/// <summary>
		/// Only the local player enters the noble-choice status, limited to the noble ids the
		/// server offered; other players' notices are ignored.
		/// </summary>
		private void OnSvrStartPickNoble(object obj)
		{
			StartPickNobleDTO startPickNobleDTO = obj as StartPickNobleDTO;
			int playerId = startPickNobleDTO.playerId;
			List<int> nobles = startPickNobleDTO.nobles;
			if (playerId == this.gamePlayerId)
			{
				this.ui.ChangeOperateStatus(new PickNobleOperateStatus(nobles));
			}
		}

		/// <summary>
		/// Robot operations go straight to the logic, without the step-id stamp or the status
		/// change that OnPlayerOperator adds.
		/// </summary>
		private void OnRobOperate(Dictionary<string, object> param)
		{
			this.logic.PlayerOperator(param);
		}

		/// <summary>
		/// Applies a finished element return. For the local player it switches to waiting,
		/// refreshes the resource display and overwrites the cached counts; for others it stops
		/// their timer and updates their display. Both paths play the return-to-stack animation.
		/// </summary>
		public void OnSvrReturnElement(object obj)
		{
			ReturnElementDTO returnElementDTO = obj as ReturnElementDTO;
			int playerId = returnElementDTO.playerId;
			int foodElementId = returnElementDTO.foodElementId;
			Dictionary<int, int> eleNums = returnElementDTO.eleNums;
			bool isSelf = playerId == this.gamePlayerId;
			if (isSelf)
			{
				this.ui.ChangeOperateStatus(new WaitOtherPlayerOperateStatus());
				this.ui.ChangeSelfRes(eleNums, null);
				foreach (KeyValuePair<int, int> eleNum in eleNums)
				{
					// Values are totals, not deltas, so assigning replaces the cached count; an id
					// not yet in the dictionary is added.
					this.selfInfo.FoodElements[eleNum.Key] = eleNum.Value;
				}
			}
			else
			{
				this.ui.StopOtherTimer();
				this.ui.OtherPlayerResChange(playerId, eleNums, null);
			}
			this.ui.PlayAni(new SvrElementReturnToStackAni(isSelf, playerId, foodElementId, this.ui));
		}

		/// <summary>
		/// Only the local player changes status, and the change is passed to PlayAni as an
		/// animation rather than applied through ChangeOperateStatus.
		/// </summary>
		public void OnSvrReturnElementNotify(object obj)
		{
			ReturnElementNotifyDTO returnElementNotifyDTO = obj as ReturnElementNotifyDTO;
			int playerId = returnElementNotifyDTO.playerId;
			if (playerId == this.gamePlayerId)
			{
				this.ui.PlayAni(new ChangeOperateStatusAni(this.ui, new ReturnElementOperateStatus()));
			}
		}

		/// <summary>
		/// Applies a store from the board or from a blind draw: one combined animation gets the
		/// board slot, store slot, blind card id and new counts, and the local player's cached
		/// element totals are overwritten.
		/// </summary>
		public void OnSvrStoreFoodFromBoard(object obj)
		{
			this.ui.StopOtherTimer();
			StoreFoodFromBoardDTO storeFoodFromBoardDTO = obj as StoreFoodFromBoardDTO;
			Dictionary<int, int> returnEle = storeFoodFromBoardDTO.eleNums;
			int boardIdx = storeFoodFromBoardDTO.idx;
			int lv = storeFoodFromBoardDTO.lv;
			int playerId = storeFoodFromBoardDTO.playerId;
			bool isSelf = this.IsSelf(playerId);
			int storeCardIdx = storeFoodFromBoardDTO.storeIdx;
			int blindCardId = storeFoodFromBoardDTO.blindCardId;
			List<int> foodElementIds = storeFoodFromBoardDTO.foodElementIds;
			Dictionary<int, int> foodNums = storeFoodFromBoardDTO.foodNums;
			FoodCardInfo foodCardInfo = storeFoodFromBoardDTO.foodCardInfo;
			this.ui.PlayAni(new StoreFoodCombineAni(this.ui, boardIdx, lv, playerId, isSelf, storeCardIdx, foodElementIds, returnEle, foodNums, foodCardInfo, blindCardId));
			if (playerId == this.gamePlayerId)
			{
				foreach (KeyValuePair<int, int> eleNum in returnEle)
				{
					this.selfInfo.FoodElements[eleNum.Key] = eleNum.Value;
				}
			}
		}

		/// <summary>
		/// For the local player, the cached element totals and bought-card totals are overwritten
		/// before the animation is queued.
		/// </summary>
		public void OnSvrBuyFoodFromBoard(object obj)
		{
			this.ui.StopOtherTimer();
			BuyFoodFromBoardDTO buyFoodFromBoardDTO = obj as BuyFoodFromBoardDTO;
			int playerId = buyFoodFromBoardDTO.playerId;
			if (playerId == this.gamePlayerId)
			{
				foreach (KeyValuePair<int, int> eleNum in buyFoodFromBoardDTO.eleNums)
				{
					this.selfInfo.FoodElements[eleNum.Key] = eleNum.Value;
				}
				foreach (KeyValuePair<int, int> foodNum in buyFoodFromBoardDTO.foodNums)
				{
					this.selfInfo.BuyFoodCards[foodNum.Key] = foodNum.Value;
				}
			}
			// The animation gets its own copies of the three dictionaries, so later changes to the
			// DTO's dictionaries do not alter what it shows.
			Dictionary<int, int> returnEle = new Dictionary<int, int>(buyFoodFromBoardDTO.returnEle);
			Dictionary<int, int> eleNums = new Dictionary<int, int>(buyFoodFromBoardDTO.eleNums);
			Dictionary<int, int> foodNums = new Dictionary<int, int>(buyFoodFromBoardDTO.foodNums);
			bool isSelf = this.IsSelf(playerId);
			this.ui.PlayAni(new PlayerBuyFoodCombineAni(this.ui, returnEle, playerId, isSelf, buyFoodFromBoardDTO.lv, buyFoodFromBoardDTO.idx, buyFoodFromBoardDTO.foodStatus, eleNums, foodNums, buyFoodFromBoardDTO.score, buyFoodFromBoardDTO.fillCard));
		}

		/// <summary>
		/// Commits the selected card to a buy: it sets type 2, marks the card Operated when it is a
		/// FoodCard, and moves it to the operate area to await confirm.
		/// </summary>
		public void OnCliClickBuyOper(Dictionary<string, object> param)
		{
			AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "Confirm", this.eventListener);
			this.ui.UIPayload["OperateType"] = 2;
			BoardCard boardCard = (BoardCard)this.ui.UIPayload["FoodCard"];
			// The payload is only known to be a BoardCard; for one that is not a FoodCard, the
			// status change is skipped.
			FoodCard foodCard = boardCard as FoodCard;
			if (foodCard != null)
			{
				foodCard.FoodCardStatus = FoodCardStatus.Operated;
			}
			this.ui.SetCanConfirm(true);
			this.ui.CurrentFoodMoveToOper();
		}

		/// <summary>
		/// Same steps as buy but with type 3, plus HoneyToRes, matching the blind-card path.
		/// </summary>
		public void OnCliClickStoreOper(Dictionary<string, object> param)
		{
			AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "Confirm", this.eventListener);
			BoardCard boardCard = (BoardCard)this.ui.UIPayload["FoodCard"];
			FoodCard foodCard = boardCard as FoodCard;
			if (foodCard != null)
			{
				foodCard.FoodCardStatus = FoodCardStatus.Operated;
			}
			this.ui.UIPayload["OperateType"] = 3;
			this.ui.SetCanConfirm(true);
			this.ui.CurrentFoodMoveToOper();
			this.ui.HoneyToRes();
		}

		/// <summary>
		/// Turns the pending selection into a pick event according to OperateType: 1 sends the
		/// chosen element ids, 2 sends the face-up card's level, index and status, and 3 sends
		/// level and index from any BoardCard. Those events reach OnPlayerOperator. The own timer
		/// stops whatever the type.
		/// </summary>
		public void OnCliClickConfirmOper(Dictionary<string, object> param)
		{
			AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "Confirm", this.eventListener);
			int operateType = (int)this.ui.UIPayload["OperateType"];
			if (operateType == 1)
			{
				List<int> foodElementIds = new List<int>();
				List<FoodElement> selectedElements = (List<FoodElement>)this.ui.UIPayload["FoodElements"];
				foreach (FoodElement element in selectedElements)
				{
					foodElementIds.Add(element.FoodElementId);
				}
				EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliPickEle, new Dictionary<string, object>
				{
					{
						"foodElementIds",
						foodElementIds
					},
					{
						"operateType",
						operateType
					}
				});
			}
			else if (operateType == 2)
			{
				FoodCard foodCard = (FoodCard)this.ui.UIPayload["FoodCard"];
				EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliPickFood, new Dictionary<string, object>
				{
					{
						"lv",
						foodCard.Food.Lv
					},
					{
						"idx",
						foodCard.Food.Idx
					},
					{
						"operateType",
						operateType
					},
					{
						"foodStatus",
						foodCard.Food.Status
					}
				});
			}
			else if (operateType == 3)
			{
				// Type 3 reads level and index through BoardCard's GetLv and GetIdx, so board
				// cards that are not FoodCards work here, and no foodStatus is sent.
				BoardCard boardCard = (BoardCard)this.ui.UIPayload["FoodCard"];
				EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliPickFood, new Dictionary<string, object>
				{
					{
						"lv",
						boardCard.GetLv()
					},
					{
						"idx",
						boardCard.GetIdx()
					},
					{
						"operateType",
						operateType
					}
				});
			}
			this.ui.StopSelfTimer();
		}

		/// <summary>
		/// Drops the pending selection and returns to the round-start status.
		/// </summary>
		public void OnCliClickCancelOper(Dictionary<string, object> param)
		{
			AudioManager.GetInst().PlaySoundByPath("gameaudios.ab", "Cancel", this.eventListener);
			this.ui.CurrentStatus.CancelOperate(this.ui, new RoundStartOperateStatus(false));
		}

		/// <summary>
		/// Selects a card and decides which actions to offer, then passes the canBuy and canStore
		/// flags with type 2 to the current status through AddOperate.
		/// </summary>
		public void OnClickFoodCard(Dictionary<string, object> param)
		{
			FoodCard foodCard = (FoodCard)param["foodCard"];
			foodCard.PlaySelected(true);
			this.ui.CurrentStatus.CancelOperate(this.ui, null);
			this.ui.ChangeOperateStatus(new RoundStartOperateStatus(false));
			this.ui.UIPayload["FoodCard"] = foodCard;
			bool canBuy = true;
			FoodConfig foodConfig = FoodConfig.findById(foodCard.Food.CardId);
			// The cost string holds entries of the form 'elementId,count' separated by ';';
			// int.Parse throws on a malformed entry.
			string[] costEntries = foodConfig.requireFoodElements.Split(";", System.StringSplitOptions.None);
			// The count held under element id 6 forms a shared pool that covers shortfalls; it is
			// drawn down across entries, so one entry's use leaves less for later entries.
			int wildcardCount = (!this.selfInfo.FoodElements.ContainsKey(6)) ? 0 : this.selfInfo.FoodElements[6];
			for (int i = 0; i < costEntries.Length; i++)
			{
				string costEntry = costEntries[i];
				string[] parts = costEntry.Split(",", System.StringSplitOptions.None);
				int elementId = int.Parse(parts[0]);
				int need = int.Parse(parts[1]);
				int owned = (!this.selfInfo.FoodElements.ContainsKey(elementId)) ? 0 : this.selfInfo.FoodElements[elementId];
				int cardDiscount = this.selfInfo.FoodNum(elementId);
				// Owned cards give a permanent discount; if they exceed the cost, need goes
				// negative and that element needs nothing.
				need = need - cardDiscount;
				// Example: cost 1,3;2,2 with one card of element 1, one element 1, no element 2
				// and a pool of 2. Element 1 needs 3-1=2, is short 1, and the pool drops to 1;
				// element 2 is short 2, which is more than 1, so canBuy becomes false.
				if (owned < need)
				{
					if (wildcardCount < need - owned)
					{
						canBuy = false;
						break;
					}
					wildcardCount -= need - owned;
				}
			}
			bool canStore = true;
			// Storing is refused for a card already in hand, or when the store area already holds
			// 3 cards.
			if (foodCard.Food.Status == FoodStatus.InHand || this.ui.GetStoreArea().StoreCount() == 3)
			{
				canStore = false;
			}
			param["canBuy"] = canBuy;
			param["canStore"] = canStore;
			param["operateType"] = 2;
			this.ui.CurrentStatus.AddOperate(this.ui, param);
		}

		/// <summary>
		/// Adds a clicked element to the pending pick list; a card selection in progress is
		/// cancelled first, so the pick does not mix with it.
		/// </summary>
		public void OnClickFoodElement(Dictionary<string, object> param)
		{
			List<FoodElement> list = (List<FoodElement>)this.ui.UIPayload["FoodElements"];
			FoodElement foodElement = (FoodElement)param["foodElement"];
			if (this.ui.CurrentStatus is SelectFoodStatus)
			{
				this.ui.CurrentStatus.CancelOperate(this.ui, null);
				this.ui.ChangeOperateStatus(new RoundStartOperateStatus(false));
			}
			this.ui.ElementMoveToOperateArea(foodElement);
			list.Add(foodElement);
			param["operateType"] = 1;
			this.ui.CurrentStatus.AddOperate(this.ui, param);
		}

		/// <summary>
		/// For the local player it records the step id, enables operating, shows the your-turn text
		/// with a looping alpha pulse and starts the own timer. For another player it shows the
		/// tip, stops the pulse, sets a half-transparent background and starts that player's timer.
		/// Exceptions are logged rather than rethrown.
		/// </summary>
		public void OnSvrPlayerStartOperate(object param)
		{
			try
			{
				PlayerStartOperateDTO playerStartOperateDTO = param as PlayerStartOperateDTO;
				int playerId = playerStartOperateDTO.playerId;
				if (this.gamePlayerId == playerId)
				{
					// A step id of 0 keeps the previous value.
					if (playerStartOperateDTO.stepId != 0)
					{
						this.operateStepId = playerStartOperateDTO.stepId;
					}
					this.ui.PlayerStartOperate();
					this.ui.operatingTxt.text = LocalizationManager.GetString("txt_your_turn");
					this.ui.operatingBg.DOColor(new Color(1f, 1f, 1f, 0f), 1f).SetLoops(-1, LoopType.Yoyo);
					// Integer division: an operateTime of 15500 gives a 15 passed to the timer.
					this.ui.StartSelfTimer(this.operateTime / 1000);
				}
				else
				{
					this.ui.operatingTxt.text = LocalizationManager.GetString("txt_other_turn");
					this.ui.ChangeShowStartOperateTip(true);
					// Stops the looping yoyo tween started on the local turn before the colour is
					// set directly.
					this.ui.operatingBg.DOKill(false);
					this.ui.operatingBg.color = new Color(1f, 1f, 1f, 0.5f);
					this.ui.StartOtherTimer(playerId, this.operateTime / 1000);
				}
			}
			catch (System.Exception ex)
			{
				Util.LogUtil.Log(ex.ToString(), "SplendorGame");
			}
		}

		public bool IsSelf(int playerId)
		{
			return playerId == this.gamePlayerId;
		}

		/// <summary>
		/// Queues the pick animation and then the resource-change animation; for the local player
		/// it also overwrites the cached element totals and plays the confirm animation.
		/// </summary>
		public void OnSvrPlayerPickEle(object obj)
		{
			this.ui.StopOtherTimer();
			PlayerPickEleDTO playerPickEleDTO = obj as PlayerPickEleDTO;
			int playerId = playerPickEleDTO.playerId;
			bool isSelf = this.IsSelf(playerId);
			this.ui.PlayAni(new PickElementAni(this.ui, isSelf, playerPickEleDTO.foodElementIds, playerId));
			this.ui.PlayAni(new ResChangeAni(this.ui, playerId, isSelf, playerPickEleDTO.eleNums, playerPickEleDTO.foodNums));
			if (this.gamePlayerId == playerId)
			{
				Dictionary<int, int> eleNums = playerPickEleDTO.eleNums;
				foreach (KeyValuePair<int, int> eleNum in eleNums)
				{
					this.selfInfo.FoodElements[eleNum.Key] = eleNum.Value;
				}
				this.ui.PlaySelfConfirmAni();
			}
		}

		/// <summary>
		/// Shared exit for local operations: stamps the current step id, switches to waiting, and
		/// hands the map to the logic.
		/// </summary>
		public void OnPlayerOperator(Dictionary<string, object> param)
		{
			param["stepId"] = this.operateStepId;
			this.ui.ChangeOperateStatus(new WaitOtherPlayerOperateStatus());
			this.logic.PlayerOperator(param);
		}

		/// <summary>
		/// Shows the reconnect popup when the connection drops.
		/// </summary>
		private void OnOffline(Dictionary<string, object> param)
		{
			UIManager.GetInst().PushPopup<ReconnectGamePopup>(new ReconnectGamePopupFactory(), null, PopupAniType.None);
		}

		/// <summary>
		/// After reconnecting, closes the popup and asks the server for broadcasts from broadcastId
		/// on; OnReconnectGame handles the reply.
		/// </summary>
		private void OnReconnectSucc(Dictionary<string, object> param)
		{
			Util.LogUtil.Log("OnReconnectSucc()...", "SplendorGame");
			UIManager.GetInst().ClosePopup(null, PopupAniType.None);
			ReconnectGameReq reconnectGameReq = new ReconnectGameReq();
			reconnectGameReq.BroadcastId = this.broadcastId;
			NetManager.WriteProto(ProtoMessageID.ReconnectGameReq, reconnectGameReq, new NetManager.MsgListener(this.OnReconnectGame), null);
		}

		/// <summary>
		/// Feeds each returned broadcast, in list order, through the logic as it would a live one,
		/// then keeps the last id; an empty list leaves broadcastId unchanged.
		/// </summary>
		private void OnReconnectGame(ServerMessage msg)
		{
			ReconnectGameResp reconnectGameResp = ReconnectGameResp.Parser.ParseFrom(msg.MsgBody);
			int lastBroadcastId = this.broadcastId;
			foreach (GameLogicBroadcastInfo broadcast in reconnectGameResp.BroadcastList)
			{
				lastBroadcastId = broadcast.BroadcastId;
				int msgId = broadcast.MsgId;
				object info = AbstractDTO.ParseFrom(msgId, broadcast);
				this.logic.BroadcastGameNotify(msgId, info, broadcast.BroadcastId);
			}
			this.broadcastId = lastBroadcastId;
		}

		/// <summary>
		/// Records the newest broadcast id so a reconnect request carries it.
		/// </summary>
		private void OnBroadcastIdChange(Dictionary<string, object> param)
		{
			this.broadcastId = (int)param["broadcastId"];
		}
	}
}
