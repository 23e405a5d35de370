/*
 * Runs the main game screen. It builds the board, the element stacks, the local player's
 * resources, and the opponent and noble areas. Other code then calls its methods to queue
 * animations through PlayAni and to switch UiOperateStatus objects. Setup has two stages: Init0
 * reads the game type and wires the back button and listeners, then GameInit starts a coroutine
 * that builds the board a frame later and dispatches CliGameLoadFinish. UIPayload carries the
 * current selection between methods under the SplendorConst keys. Replay mode skips status changes
 * and the operating tip, and only online games run timers.
 */
using System.Collections;
using System.Collections.Generic;
using Configs;
using DG.Tweening;
using Managers;
using Nice.Proto;
using Util;
using BaseUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Text = TMPro.TMP_Text;

namespace Splendor
{
    public class SplendorGameUI : AbstractUI
    {
        /// <summary>
        /// Board cards per level. List positions follow the order the cards arrived in GameInit,
        /// and ChangeFoodAreaDictionary replaces entries by that position.
        /// </summary>
        public Dictionary<int, List<FoodCard>> FoodAreaDictionary { get; set; } =
            new Dictionary<int, List<FoodCard>>();

        /// <summary>
        /// For each level, four generated slot objects that board cards are parented under, indexed
        /// by the card's Idx.
        /// </summary>
        public Dictionary<int, List<GameObject>> FoodSlotDictionary { get; set; } =
            new Dictionary<int, List<GameObject>>();

        /// <summary>
        /// Element stacks and ResItems share keys, because both are created for every id in the
        /// foodElements passed to GameInit.
        /// </summary>
        public Dictionary<int, FoodElementStack> FoodElementStacks { get; set; } = new Dictionary<int, FoodElementStack>();
        public Dictionary<int, ResItem> ResItems { get; set; } = new Dictionary<int, ResItem>();
        public GamePlayerInfo PlayerInfo { get; set; }

        /// <summary>
        /// Selection shared between methods: a List&lt;FoodElement&gt; under FoodElements and the
        /// chosen card under FoodCard.
        /// </summary>
        public Dictionary<string, object> UIPayload { get; set; } =
            new Dictionary<string, object>();

        [SerializeField] private List<GameObject> foodArea;
        [SerializeField] private GameObject elementArea;
        [SerializeField] private GameObject myResContent;
        [SerializeField] private Text honeyNumTxt;
        [SerializeField] private OperateArea operateArea;
        [SerializeField] private StoreArea storeArea;
        [SerializeField] private PlayerArea playerArea;
        [SerializeField] private NobleArea nobleArea;
        [SerializeField] private UnityEngine.UI.Image avatar;
        [SerializeField] private Text scoreTxt;
        [SerializeField] private Text currentCardNumTxt;
        [SerializeField] private Text maxCardNumTxt;
        [SerializeField] private GameObject blindStoreArea;

        [SerializeField] private List<BlindStoreCard> blindStoreCards;
        [SerializeField] public GameObject middle;
        [SerializeField] public BaseBtn backBtn;
        [SerializeField] public Image operatingBg;
        [SerializeField] public TMP_Text operatingTxt;
        [SerializeField] public Image selfTimer;
        [SerializeField] public TMP_Text endRoundTxt;

        public BlindStoreCard GetBlindStoreCard(int lv)
        {
            // lv is 1-based, so level 1 maps to index 0.
            return blindStoreCards[lv - 1];
        }
        public Text GetCurrentCardNumTxt()
        {
            return currentCardNumTxt;
        }


        public Text GetMaxCardNumTxt()
        {
            return maxCardNumTxt;
        }

        public Text GetScoreTxt()
        {
            return scoreTxt;
        }

        public NobleArea GetNobleArea()
        {
            return nobleArea;
        }

        public GameObject GetBlindStoreArea()
        {
            return blindStoreArea;
        }

        public PlayerArea GetPlayerArea()
        {
            return playerArea;
        }

        public OperateArea GetOperateArea()
        {
            return operateArea;
        }

        public GameObject GetMyResContent()
        {
            return myResContent;
        }

        /// <summary>
        /// Current UiOperateStatus; ChangeOperateStatus calls Exit on the old one and Enter on the
        /// new one.
        /// </summary>
        public UiOperateStatus CurrentStatus { get; set; }
        
        public int GameType { get; set; }

        public override void ResetStatus()
        {
            
        }

        public override void Init0(Dictionary<string, object> param)
        {
            AudioManager.GetInst().PlaySound(SoundType.battleBgm);
            // Paired with ChangeIsPauseAni(false) at the end of DoGameInit.
            ChangeIsPauseAni(true);
            var gameType = (int)param["gameType"];
            GameType = gameType;
            // nameof(gameType) yields the key "gameType", which OperateArea.Init0 reads.
            operateArea.Init(new Dictionary<string, object>() { { nameof(gameType), gameType } });
            backBtn.AddClickListener(() =>
            {
                UIManager.GetInst().PushPopup<ExitGamePopup>(new ExitGamePopupFactory());
            });
            // Starts empty; HoneyToRes appends to this list.
            UIPayload[SplendorConst.FoodElements] = new List<FoodElement>();
            var playerInfo = (PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
            avatar.sprite = GameObjectManager.LoadSprite("avatar.ab", playerInfo.Avatar);
            //监听消息
            GlobalEventManager.GetInst().ListenNetEvent(ProtoMessageID.RoomInfoNotify, RoomInfoNotify.Parser);
            EventManager.GetInst()
                .ListenEvent(gameObject, GameEventType.WaitDialogStart, StartWaitDialog, -1, null, ExecutePriority.Normal);
            EventManager.GetInst()
                .ListenEvent(gameObject, GameEventType.WaitDialogEnd, EndWaitDialog, -1, null, ExecutePriority.Normal);
            EventManager.GetInst().AddChangeSceneClearListener(gameObject);
        }

        private void StartWaitDialog(Dictionary<string, object> param)
        {
            PlayAni(new WaitDialogAni(this));
        }

        private void EndWaitDialog(Dictionary<string, object> param)
        {
            // Calls AniFinish on whatever animation is current at that moment.
            currentAni.AniFinish();
        }

        public StoreArea GetStoreArea()
        {
            return storeArea;
        }

        public void ChangeElementNumTxt()
        {
            // Sums the element counts over all ResItems, so counts 2, 3 and 0 show "5".
            var num = 0;
            foreach (var item in ResItems.Values)
            {
                num += item.ElementNum;
            }

            currentCardNumTxt.text = num.ToString();
        }

        public void SetCanConfirm(bool canConfirm)
        {
            operateArea.SetCanConfirm(canConfirm);
        }

        public void SetCanCancel(bool canCancel)
        {
            operateArea.SetCanCancel(canCancel);
        }

        public void ChangeOperateStatus(UiOperateStatus status)
        {
            // In replay the status never changes, so neither Exit nor Enter runs.
            if (GameType == Splendor.GameType.Replay)
            {
                return;
            }
            // On the first call there is no status yet, so only Enter runs.
            CurrentStatus?.Exit(this);
            CurrentStatus = status;
            CurrentStatus.Enter(this);
        }

        /// <summary>
        /// 更新缓存的版面食材牌
        /// </summary>
        public void ChangeFoodAreaDictionary(int lv, int idx, FoodCard card)
        {
            // idx is the position in the level's list, which after GameInit follows arrival order.
            FoodAreaDictionary[lv][idx] = card;
        }

        IEnumerator DoGameInit(Dictionary<int, int> foodElements, Dictionary<int, List<FoodCardInfo>> boardFoodCards,
            Dictionary<int, GamePlayerInfo> playerList, Dictionary<int, NobleInfo> nobles)
        {
            // Waits one frame before building, so GameInit returns before any board objects exist.
            yield return 0;
            
            // Three levels with four slots each, named Slot_level_index, for example Slot_2_0.
            for (int i = 1; i <= 3; i++)
            {
                FoodSlotDictionary[i] = new List<GameObject>();
                for (int j = 0; j < 4; j++)
                {
                    var slot = new GameObject();
                    var rectTransform = slot.AddComponent<RectTransform>();
                    var layoutGroup = slot.AddComponent<HorizontalLayoutGroup>();
                    // Lets the layout group size the card to fill its slot.
                    layoutGroup.childControlHeight = true;
                    layoutGroup.childControlWidth = true;
                    rectTransform.SetParent(foodArea[i - 1].transform);
                    // Reset after SetParent, which keeps the world scale and so can change the
                    // local scale.
                    slot.transform.localScale = Vector3.one;
                    slot.name = "Slot_" + i + "_" + j;
                    FoodSlotDictionary[i].Add(slot);
                }
            }

            // Levels come from foodArea indices, so boardFoodCards needs a key for every level
            // from 1 to foodArea.Count.
            for (int i = 0; i < foodArea.Count; i++)
            {
                var lv = i + 1;
                FoodAreaDictionary[lv] = new List<FoodCard>();
                foreach (var foodCardInfo in boardFoodCards[lv])
                {
                    var slot = FoodSlotDictionary[lv][foodCardInfo.Idx];
                    var foodCard = UIManager.GetInst().CreateUIItem<FoodCard>("splendor.ab"
                        , nameof(FoodCard)
                        , slot
                        , new Dictionary<string, object> { { "foodCardInfo", foodCardInfo } }
                        , true);
                    foodCard.name = "FoodCard_" + foodCardInfo.Id;
                    FoodAreaDictionary[lv].Add(foodCard);
                }
            }

            // Each element id gets one stack on the board and one ResItem in the local resource
            // row.
            foreach (var id in foodElements.Keys)
            {
                var stack = UIManager.GetInst().CreateUIItem<FoodElementStack>("splendor.ab"
                    , nameof(FoodElementStack)
                    , elementArea
                    , new Dictionary<string, object>
                        { { "foodElementId", id }, { "num", foodElements[id] } }
                    , true);
                stack.name = "FoodElementStack_" + id;
                FoodElementStacks[id] = stack;
                var res = UIManager.GetInst().CreateUIItem<ResItem>("splendor.ab"
                    , nameof(ResItem)
                    , myResContent
                    , new Dictionary<string, object>
                        { { "foodElementId", id } }
                    , true);
                res.name = "ResItem_" + id;
                ResItems[id] = res;
            }

            foreach (var blindStoreCard in blindStoreCards)
            {
                blindStoreCard.Init(new Dictionary<string, object> { { "lv", blindStoreCard.GetLv() } });
            }

            honeyNumTxt.text = "0";
            PlayAni(new PlayFoodIntroAni(this));
            // No card is selected at the start.
            UIPayload[SplendorConst.FoodCard] = null;
            storeArea.Init(null);

            var param = new Dictionary<string, object>();
            param["players"] = playerList;
            var playerInfo = (PlayerInfo)DataManager.GetInst().FindCacheData("playerInfo");
            
            // Only the entry matching the cached local player id fills the local resource row;
            // opponents are handed to playerArea.
            foreach (var info in playerList.Values)
            {
                if (playerInfo.PlayerId == info.PlayerInfo.PlayerId)
                {
                    LoadSelfInitInfo(info);
                }
            }
            
            // Both areas get the same dictionary, which holds players and nobleInfos.
            param["nobleInfos"] = nobles;
            playerArea.Init(param);
            nobleArea.Init(param);
            // Dispatched only after every area has been built.
            EventManager.GetInst().DispatchEvent(SplendorGameEvent.CliGameLoadFinish);
            ChangeIsPauseAni(false);
        }

        public void GameInit(Dictionary<int, int> foodElements, Dictionary<int, List<FoodCardInfo>> boardFoodCards,
            Dictionary<int, GamePlayerInfo> playerList, Dictionary<int, NobleInfo> nobles)
        {
            StartCoroutine(DoGameInit(foodElements, boardFoodCards, playerList, nobles));
        }

        /// <summary>
        /// ResItems must already exist for every element and food id in the player's data, so this
        /// runs after the stacks are created.
        /// </summary>
        private void LoadSelfInitInfo(GamePlayerInfo gamePlayerInfo)
        {
            foreach (var eleNum in gamePlayerInfo.FoodElements)
            {
                ResItems[eleNum.Key].SetElementNum(eleNum.Value);
            }

            foreach (var foodNum in gamePlayerInfo.BuyFoodCards)
            {
                ResItems[foodNum.Key].SetFoodNum(foodNum.Value, true);
            }

            foreach (var card in gamePlayerInfo.StoreCards)
            {
                var foodCardInfo = card.Value;
                var newCard = UIManager.GetInst().CreateUIItem<FoodCard>("splendor.ab",
                    nameof(FoodCard), null
                    , new Dictionary<string, object> { { "foodCardInfo", foodCardInfo } }, true);
                // The target position is read from the store slot before the card moves under the
                // store area; the cast to Vector2 drops z.
                var toPos = (Vector2)GetStoreArea().TransByIdx(card.Key, newCard.GetFoodCard()).transform.position;
                newCard.transform.SetParent(GetStoreArea().transform);
                newCard.transform.position = toPos;
                // Stored cards appear at half size.
                newCard.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                newCard.ToStore(card.Key);
            }

            scoreTxt.text = gamePlayerInfo.Score.ToString();
            ChangeElementNumTxt();
        }

        public void PlayerStartOperate()
        {
            PlayAni(new PlayerStartOperateAni(this));
        }

        public void PlaySelfConfirmAni()
        {
            // The current status handles the confirm first, and then the UI switches to waiting
            // for the other players.
            CurrentStatus?.ConfirmOperate(this);
            ChangeOperateStatus(new WaitOtherPlayerOperateStatus());
        }

        public void ChangeSelfRes(Dictionary<int, int> changeEle, Dictionary<int, int> changeFood)
        {
            var param = new Dictionary<string, object>
            {
                { "changeEle", changeEle }, { "changeFood", changeFood }
            };
            PlayAni(new ChangeSelfResAni(this, param));
        }

        public void ElementMoveToOperateArea(FoodElement foodElement)
        {
            // Clicking is turned off before the animation starts.
            foodElement.ChangeCanClick(false);
            // Pops the top of the stack for that element id; foodElement itself is not passed to
            // Pop.
            FoodElementStacks[foodElement.FoodElementId].Pop();
            var param = new Dictionary<string, object>
            {
                { "foodElement", foodElement }
            };
            PlayAni(new ElementMoveToOperateAreaAni(this, param));
        }

        public void CurrentFoodBackToBoard()
        {
            // The literal "FoodCard" is the same key as SplendorConst.FoodCard, and the entry must
            // hold a BoardCard here.
            var card = (BoardCard)UIPayload["FoodCard"];
            card.CancelOperate();
            operateArea.ElementReturn(card);
            PlayAni(new CurrentFoodBackToBoardAni(this));
        }

        public void CurrentFoodBackToStore()
        {
            // Reads the same entry as a FoodCard; its Food.Idx picks the store slot the card
            // returns to.
            var card = (FoodCard)UIPayload["FoodCard"];
            card.CancelOperate();
            operateArea.ElementReturn(card);
            var toPos = (Vector2)storeArea.TransByIdx(card.Food.Idx, card).position;
            var param = new Dictionary<string, object>
            {
                { "toPos", toPos }
            };
            PlayAni(new CurrentFoodBackToStoreAni(this, param));
        }

        public void CurrentFoodMoveToOper()
        {
            PlayAni(new CurrentFoodMoveToOperAni(this));
        }

        public void ElementReturnToStack(FoodElement foodElement)
        {
            var stack = FoodElementStacks[foodElement.FoodElementId];
            // Read before Push, so the target is the top of the stack as it stood before this
            // element returns.
            var topPos = stack.TopPos();
            LogUtil.Log($"topPos {topPos}", "FoodElement");
            operateArea.ElementReturn(foodElement);
            stack.Push(foodElement);
            // Stops any tween still moving the element before the return animation starts.
            foodElement.transform.DOKill();
            var param = new Dictionary<string, object>
            {
                { "foodElement", foodElement }, { "toPos", topPos }
            };
            PlayAni(new ElementReturnToStackAni(this, param));
        }

        public void ShowFoodOperBtn(bool canStore, bool canBuy)
        {
            operateArea.ShowFoodOperArea(canStore, canBuy);
        }

        public void HideFoodOperBtn()
        {
            operateArea.HideFoodOperArea();
        }

        public void HoneyToRes()
        {
            // Uses the stack with id 6 and does nothing when that stack is empty.
            var stack = FoodElementStacks[6];
            if (stack.Peek() != null)
            {
                var foodElement = stack.Pop();
                ((List<FoodElement>)UIPayload[SplendorConst.FoodElements]).Add(foodElement);
                var param = new Dictionary<string, object>
                {
                    { "foodElement", foodElement }
                };
                PlayAni(new ElementMoveToOperateAreaAni(this, param));
            }
        }

        public void ChangeShowStartOperateTip(bool isShow)
        {
            if (GameType != Splendor.GameType.Replay)
            {
                operatingTxt.gameObject.SetActive(isShow);
                operatingBg.gameObject.SetActive(isShow);
            }
        }

        public void StartSelfTimer(int time)
        {
            // Timers run only in online games.
            if (GameType != Splendor.GameType.Online)
            {
                return;
            }

            // Clears every opponent's countdown so that only the local one runs.
            playerArea.StopAllTimer();
            selfTimer.fillAmount = 1f;
            selfTimer.DOFillAmount(0f, time);
        }

        public void StopSelfTimer()
        {
            selfTimer.DOKill();
            selfTimer.fillAmount = 0f;
        }

        public void StartOtherTimer(int playerId, int time)
        {
            if (GameType != Splendor.GameType.Online)
            {
                return;
            }
            
            // Throws for the local player's id, which PlayerArea does not hold.
            playerArea.GetPlayerInfoItem(playerId).StartTimer(time);
        }

        public void StopOtherTimer()
        {
            playerArea.StopAllTimer();
        }

        public bool CanBuy(FoodCard card)
        {
            // Needs PlayerInfo to be set; the check is handed to GamePlayerInfo.CanBuy with the
            // card's Food.
            return PlayerInfo.CanBuy(card.Food);
        }

        public void OtherPlayerResChange(int playerId, Dictionary<int, int> eles, Dictionary<int, int> foods)
        {
            playerArea.ChangePlayerRes(playerId, eles, foods);
        }

        public void ChangeScore()
        {
        }
    }
}
