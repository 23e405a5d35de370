/*
 * Integer ids for events sent through the event manager, kept in separate numeric bands (1–7,
 * 100–108, 1000–1007, 2001, 10000–10008, 20000, 30000–30002). A new id must not reuse an existing
 * value.
 */
using Nice.Proto;
using UnityEngine.Events;

public class GameEventType
{
    public const int UIEvent = 1;
    public const int ObjectDestroy = 2;
    public const int JoystickDrag = 3;
    public const int JoystickDragEnd = 4;
    public const int MapGenerateFinish = 5;
    public const int PlayerEnterBoard = 6;
    public const int SceneLoadFinish = 7;
    public const int LoginFinish = 100;
    public const int AntiAddictionFinish = 101;
    public const int ImgDownloadFinish = 102;
    public const int UIMoveFinish = 103;
    public const int UIPosChanged = 104;
    public const int OperateFinsh = 105;
    public const int LoadingEventFinish = 106;
    public const int AbReleaseFinish = 107;
    public const int PopupCreated = 108;
    public const int TestEvent1 = 1000;
    public const int TestEvent2 = 1001;
    public const int TestEvent3 = 1002;
    public const int PlayerNameChanged = 1003;
    public const int AvatarChanged = 1004;
    public const int WaitDialogStart = 1005;
    public const int WaitDialogEnd = 1006;
    public const int PlayerStartOperate = 1007;
    /// <summary>
    /// Dispatched by AudioManager once a clip preload task completes.
    /// </summary>
    public const int AudioLoadFinish = 2001;
    public const int ConfigLoadFinish = 10000;
    public const int ConfigManagerInited = 10001;
    /// <summary>
    /// Dispatched by ConfigManager: ManagerPerLoadFinish when its pre-phase chain empties, and
    /// ManagerLoadFinish when the main chain empties.
    /// </summary>
    public const int ManagerPerLoadFinish = 10002;
    public const int ManagerLoadFinish = 10003;
    public const int UIManagerInitFinish = 10004;
    public const int GameInitFinish = 10005;
    public const int ReceiveMsg = 10006;
    public const int ReconnectSucc = 10007;
    public const int Offline = 10008;
    public const int GAME_EVENT_START = 20000;
    /// <summary>
    /// Raised by Dialog when it ends; GUIDE_FINISH follows when the dialog carried a guideId.
    /// </summary>
    public const int DIALOG_FINISH = 30000;
    public const int STAGE_LOAD_FINISH = 30001;
    public const int GUIDE_FINISH = 30002;
}
