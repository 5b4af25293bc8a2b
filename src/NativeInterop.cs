/*
 * Declares the managed side of Win32 windowing, desktop window composition timing and Shell COM
 * interop. Enums supply the raw integers passed to native calls, and structs reproduce native
 * memory layouts through their sequential field order and packing. Delegates type window
 * procedures and message hooks, and COM interfaces are bound by GUID. Nothing here executes, so
 * correctness rests on every numeric value, field order and method order matching the native
 * definition. COM calls dispatch by vtable slot, not by name, so method names may differ from
 * native ones but their order may not. Several enums give two names to one value, and
 * Enum.ToString on such a value may return either name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace App.Runtime;

/// <summary>
/// Every index is negative, which selects a system-kept window field. A non-negative index would
/// instead address the per-window extra bytes sized by WindowClassEx.WindowExtraBytes. Id (-12) is
/// declared after UserData, but declaration order has no effect on values.
/// </summary>
internal enum WindowLongIndex : int
{
    WindowProcedure = -4,
    InstanceHandle = -6,
    ParentHandle = -8,
    Style = -16,
    ExtendedStyle = -20,
    UserData = -21,
    Id = -12,
}

/// <summary>
/// The values are not dense: 24 to 27, 64 to 66 and 85 are unnamed, and 4096 and 8193 sit far above
/// the rest. FrameWidth and SizeFrameWidth share 32, and FrameHeight and SizeFrameHeight share 33,
/// so a range check or name lookup on these values cannot assume one name per number.
/// </summary>
internal enum SystemMetric : int
{
    ScreenWidth = 0,
    ScreenHeight = 1,
    VerticalScrollWidth = 2,
    HorizontalScrollHeight = 3,
    CaptionHeight = 4,
    BorderWidth = 5,
    BorderHeight = 6,
    FixedFrameWidth = 7,
    FixedFrameHeight = 8,
    VerticalThumbHeight = 9,
    HorizontalThumbWidth = 10,
    IconWidth = 11,
    IconHeight = 12,
    CursorWidth = 13,
    CursorHeight = 14,
    MenuHeight = 15,
    FullScreenWidth = 16,
    FullScreenHeight = 17,
    KanjiWindowHeight = 18,
    MousePresent = 19,
    VerticalScrollHeight = 20,
    HorizontalScrollWidth = 21,
    Debug = 22,
    SwapButton = 23,
    MinimumWidth = 28,
    MinimumHeight = 29,
    SizeButtonWidth = 30,
    SizeButtonHeight = 31,
    FrameWidth = 32,
    SizeFrameWidth = 32,
    FrameHeight = 33,
    SizeFrameHeight = 33,
    MinimumTrackWidth = 34,
    MinimumTrackHeight = 35,
    DoubleClickWidth = 36,
    DoubleClickHeight = 37,
    IconSpacingWidth = 38,
    IconSpacingHeight = 39,
    MenuDropAlignment = 40,
    PenWindows = 41,
    DbcsEnabled = 42,
    MouseButtonCount = 43,
    Secure = 44,
    EdgeWidth = 45,
    EdgeHeight = 46,
    MinimizedSpacingWidth = 47,
    MinimizedSpacingHeight = 48,
    SmallIconWidth = 49,
    SmallIconHeight = 50,
    SmallCaptionHeight = 51,
    SmallSizeWidth = 52,
    SmallSizeHeight = 53,
    MenuSizeWidth = 54,
    MenuSizeHeight = 55,
    Arrange = 56,
    MinimizedWidth = 57,
    MinimizedHeight = 58,
    MaximumTrackWidth = 59,
    MaximumTrackHeight = 60,
    MaximizedWidth = 61,
    MaximizedHeight = 62,
    Network = 63,
    CleanBoot = 67,
    DragWidth = 68,
    DragHeight = 69,
    ShowSounds = 70,
    MenuCheckWidth = 71,
    MenuCheckHeight = 72,
    SlowMachine = 73,
    MideastEnabled = 74,
    MouseWheelPresent = 75,
    VirtualScreenX = 76,
    VirtualScreenY = 77,
    VirtualScreenWidth = 78,
    VirtualScreenHeight = 79,
    MonitorCount = 80,
    SameDisplayFormat = 81,
    ImmEnabled = 82,
    FocusBorderWidth = 83,
    FocusBorderHeight = 84,
    TabletPC = 86,
    MediaCenter = 87,
    RemoteSession = 4096,
    RemoteControl = 8193,
}

/// <summary>
/// Declared out of numeric order, since the 50 to 65 block follows 97. Three pairs share values:
/// SetScreenSaverRunning and ScreenSaverRunning at 97, GetKeyboardCues and GetMenuUnderlines at
/// 4106, and SetKeyboardCues and SetMenuUnderlines at 4107.
/// </summary>
internal enum SystemParametersInfoAction : int
{
    GetBeep = 1,
    SetBeep = 2,
    GetMouse = 3,
    SetMouse = 4,
    GetBorder = 5,
    SetBorder = 6,
    GetKeyboardSpeed = 10,
    SetKeyboardSpeed = 11,
    LanguageDriver = 12,
    IconHorizontalSpacing = 13,
    GetScreenSaveTimeout = 14,
    SetScreenSaveTimeout = 15,
    GetScreenSaveActive = 16,
    SetScreenSaveActive = 17,
    GetGridGranularity = 18,
    SetGridGranularity = 19,
    SetDesktopWallpaper = 20,
    SetDesktopPattern = 21,
    GetKeyboardDelay = 22,
    SetKeyboardDelay = 23,
    IconVerticalSpacing = 24,
    GetIconTitleWrap = 25,
    SetIconTitleWrap = 26,
    GetMenuDropAlignment = 27,
    SetMenuDropAlignment = 28,
    SetDoubleClickWidth = 29,
    SetDoubleClickHeight = 30,
    GetIconTitleLogFont = 31,
    SetDoubleClickTime = 32,
    SetMouseButtonSwap = 33,
    SetIconTitleLogFont = 34,
    GetFastTaskSwitch = 35,
    SetFastTaskSwitch = 36,
    SetDragFullWindows = 37,
    GetDragFullWindows = 38,
    GetNonClientMetrics = 41,
    SetNonClientMetrics = 42,
    GetMinimizedMetrics = 43,
    SetMinimizedMetrics = 44,
    GetIconMetrics = 45,
    SetIconMetrics = 46,
    SetWorkArea = 47,
    GetWorkArea = 48,
    SetPenWindows = 49,
    GetHighContrast = 66,
    SetHighContrast = 67,
    GetKeyboardPreference = 68,
    SetKeyboardPreference = 69,
    GetScreenReader = 70,
    SetScreenReader = 71,
    GetAnimation = 72,
    SetAnimation = 73,
    GetFontSmoothing = 74,
    SetFontSmoothing = 75,
    SetDragWidth = 76,
    SetDragHeight = 77,
    SetHandheld = 78,
    GetLowPowerTimeout = 79,
    GetPowerOffTimeout = 80,
    SetLowPowerTimeout = 81,
    SetPowerOffTimeout = 82,
    GetLowPowerActive = 83,
    GetPowerOffActive = 84,
    SetLowPowerActive = 85,
    SetPowerOffActive = 86,
    SetCursors = 87,
    SetIcons = 88,
    GetDefaultInputLanguage = 89,
    SetDefaultInputLanguage = 90,
    SetLanguageToggle = 91,
    GetWindowsExtension = 92,
    SetMouseTrails = 93,
    GetMouseTrails = 94,
    SetScreenSaverRunning = 97,
    ScreenSaverRunning = 97,
    GetFilterKeys = 50,
    SetFilterKeys = 51,
    GetToggleKeys = 52,
    SetToggleKeys = 53,
    GetMouseKeys = 54,
    SetMouseKeys = 55,
    GetShowSounds = 56,
    SetShowSounds = 57,
    GetStickyKeys = 58,
    SetStickyKeys = 59,
    GetAccessTimeout = 60,
    SetAccessTimeout = 61,
    GetSerialKeys = 62,
    SetSerialKeys = 63,
    GetSoundSentry = 64,
    SetSoundSentry = 65,
    GetSnapToDefaultButton = 95,
    SetSnapToDefaultButton = 96,
    GetMouseHoverWidth = 98,
    SetMouseHoverWidth = 99,
    GetMouseHoverHeight = 100,
    SetMouseHoverHeight = 101,
    GetMouseHoverTime = 102,
    SetMouseHoverTime = 103,
    GetWheelScrollLines = 104,
    SetWheelScrollLines = 105,
    GetMenuShowDelay = 106,
    SetMenuShowDelay = 107,
    GetWheelScrollChars = 108,
    SetWheelScrollChars = 109,
    GetShowImeUI = 110,
    SetShowImeUI = 111,
    GetMouseSpeed = 112,
    SetMouseSpeed = 113,
    GetScreenSaverRunning = 114,
    GetDesktopWallpaper = 115,
    GetAudioDescription = 116,
    SetAudioDescription = 117,
    GetScreenSaveSecure = 118,
    SetScreenSaveSecure = 119,
    GetHungAppTimeout = 120,
    SetHungAppTimeout = 121,
    GetWaitToKillTimeout = 122,
    SetWaitToKillTimeout = 123,
    GetWaitToKillServiceTimeout = 124,
    SetWaitToKillServiceTimeout = 125,
    GetMouseDockThreshold = 126,
    SetMouseDockThreshold = 127,
    GetPenDockThreshold = 128,
    SetPenDockThreshold = 129,
    GetWindowArranging = 130,
    SetWindowArranging = 131,
    GetMouseDragOutThreshold = 132,
    SetMouseDragOutThreshold = 133,
    GetPenDragOutThreshold = 134,
    SetPenDragOutThreshold = 135,
    GetMouseSideMoveThreshold = 136,
    SetMouseSideMoveThreshold = 137,
    GetPenSideMoveThreshold = 138,
    SetPenSideMoveThreshold = 139,
    GetDragFromMaximize = 140,
    SetDragFromMaximize = 141,
    GetSnapSizing = 142,
    SetSnapSizing = 143,
    GetDockMoving = 144,
    SetDockMoving = 145,
    GetActiveWindowTracking = 4096,
    SetActiveWindowTracking = 4097,
    GetMenuAnimation = 4098,
    SetMenuAnimation = 4099,
    GetComboBoxAnimation = 4100,
    SetComboBoxAnimation = 4101,
    GetListBoxSmoothScrolling = 4102,
    SetListBoxSmoothScrolling = 4103,
    GetGradientCaptions = 4104,
    SetGradientCaptions = 4105,
    GetKeyboardCues = 4106,
    SetKeyboardCues = 4107,
    GetMenuUnderlines = 4106,
    SetMenuUnderlines = 4107,
    GetActiveWindowTrackingZOrder = 4108,
    SetActiveWindowTrackingZOrder = 4109,
    GetHotTracking = 4110,
    SetHotTracking = 4111,
    GetMenuFade = 4114,
    SetMenuFade = 4115,
    GetSelectionFade = 4116,
    SetSelectionFade = 4117,
    GetToolTipAnimation = 4118,
    SetToolTipAnimation = 4119,
    GetToolTipFade = 4120,
    SetToolTipFade = 4121,
    GetCursorShadow = 4122,
    SetCursorShadow = 4123,
    GetMouseSonar = 4124,
    SetMouseSonar = 4125,
    GetMouseClickLock = 4126,
    SetMouseClickLock = 4127,
    GetMouseVanish = 4128,
    SetMouseVanish = 4129,
    GetFlatMenu = 4130,
    SetFlatMenu = 4131,
    GetDropShadow = 4132,
    SetDropShadow = 4133,
    GetBlockSendInputResets = 4134,
    SetBlockSendInputResets = 4135,
    GetUIEffects = 4158,
    SetUIEffects = 4159,
    GetDisableOverlappedContent = 4160,
    SetDisableOverlappedContent = 4161,
    GetClientAreaAnimation = 4162,
    SetClientAreaAnimation = 4163,
    GetClearType = 4168,
    SetClearType = 4169,
    GetSpeechRecognition = 4170,
    SetSpeechRecognition = 4171,
    GetForegroundLockTimeout = 8192,
    SetForegroundLockTimeout = 8193,
    GetActiveWindowTrackingTimeout = 8194,
    SetActiveWindowTrackingTimeout = 8195,
    GetForegroundFlashCount = 8196,
    SetForegroundFlashCount = 8197,
    GetCaretWidth = 8198,
    SetCaretWidth = 8199,
    GetMouseClickLockTime = 8200,
    SetMouseClickLockTime = 8201,
    GetFontSmoothingType = 8202,
    SetFontSmoothingType = 8203,
    GetFontSmoothingContrast = 8204,
    SetFontSmoothingContrast = 8205,
    GetFocusBorderWidth = 8206,
    SetFocusBorderWidth = 8207,
    GetFocusBorderHeight = 8208,
    SetFocusBorderHeight = 8209,
    GetFontSmoothingOrientation = 8210,
    SetFontSmoothingOrientation = 8211,
    GetMinimumHitRadius = 8212,
    SetMinimumHitRadius = 8213,
    GetMessageDuration = 8214,
    SetMessageDuration = 8215,
}

/// <summary>
/// Default equals Write (2), so a Default value tests true for Write and may print under either
/// name.
/// </summary>
[Flags]
internal enum AccessModeFlags : int
{
    None = 0,
    Read = 1,
    Write = 2,
    Default = 2,
}

/// <summary>
/// All is 1073741823, which is 2^30 − 1, so it sets exactly Bit0 through Bit29. Bit5Alias repeats
/// 32 and adds no new bit.
/// </summary>
[Flags]
internal enum DisplayStyleFlags : int
{
    Bit0 = 1,
    Bit1 = 2,
    Bit2 = 4,
    Bit3 = 8,
    Bit4 = 16,
    Bit5 = 32,
    Bit5Alias = 32,
    Bit6 = 64,
    Bit7 = 128,
    Bit8 = 256,
    Bit9 = 512,
    Bit10 = 1024,
    Bit11 = 2048,
    Bit12 = 4096,
    Bit13 = 8192,
    Bit14 = 16384,
    Bit15 = 32768,
    Bit16 = 65536,
    Bit17 = 131072,
    Bit18 = 262144,
    Bit19 = 524288,
    Bit20 = 1048576,
    Bit21 = 2097152,
    Bit22 = 4194304,
    Bit23 = 8388608,
    Bit24 = 16777216,
    Bit25 = 33554432,
    Bit26 = 67108864,
    Bit27 = 134217728,
    Bit28 = 268435456,
    Bit29 = 536870912,
    All = 1073741823,
}

/// <summary>
/// Not a flags enum, and Value5 and Value5Alias share 5. The values 9 to 12 and 14 are unnamed, so
/// a value cast from native code may match no member.
/// </summary>
internal enum ImageKind : int
{
    Value0 = 0,
    Value1 = 1,
    Value2 = 2,
    Value3 = 3,
    Value4 = 4,
    Value5 = 5,
    Value5Alias = 5,
    Value6 = 6,
    Value7 = 7,
    Value8 = 8,
    Value13 = 13,
    Value15 = 15,
}

[Flags]
internal enum ClassStyles : uint
{
    VerticalRedraw = 1u,
    HorizontalRedraw = 2u,
    DoubleClicks = 8u,
    OwnDeviceContext = 32u,
    ClassDeviceContext = 64u,
    ParentDeviceContext = 128u,
    NoClose = 512u,
    SaveBits = 2048u,
    ByteAlignClient = 4096u,
    ByteAlignWindow = 8192u,
    GlobalClass = 16384u,
    Ime = 65536u,
    DropShadow = 131072u,
}

/// <summary>
/// Declared as uint because Popup occupies the top bit (2147483648). Composite members are ORs of
/// single bits, for example Caption 12582912 = Border 8388608 | DialogFrame 4194304.
/// </summary>
[Flags]
internal enum WindowStyles : uint
{
    /// <summary>
    /// Overlapped and Tiled are 0, and HasFlag with a zero member returns true for every value.
    /// </summary>
    Overlapped = 0u,
    Popup = 2147483648u,
    Child = 1073741824u,
    Minimize = 536870912u,
    Visible = 268435456u,
    Disabled = 134217728u,
    ClipSiblings = 67108864u,
    ClipChildren = 33554432u,
    Maximize = 16777216u,
    Border = 8388608u,
    DialogFrame = 4194304u,
    VerticalScroll = 2097152u,
    HorizontalScroll = 1048576u,
    SystemMenu = 524288u,
    ThickFrame = 262144u,
    Group = 131072u,
    TabStop = 65536u,
    /// <summary>
    /// MinimizeBox shares 131072 with Group, and MaximizeBox shares 65536 with TabStop, so the
    /// value alone cannot tell which meaning a set bit carries.
    /// </summary>
    MinimizeBox = 131072u,
    MaximizeBox = 65536u,
    Caption = 12582912u,
    Tiled = 0u,
    Iconic = 536870912u,
    SizeBox = 262144u,
    /// <summary>
    /// 13565952 = Caption 12582912 | SystemMenu 524288 | ThickFrame 262144 | MinimizeBox 131072 |
    /// MaximizeBox 65536, and OverlappedWindow below repeats it.
    /// </summary>
    TiledWindow = 13565952u,
    OverlappedWindow = 13565952u,
    /// <summary>
    /// 2156396544 = Popup 2147483648 | Border 8388608 | SystemMenu 524288.
    /// </summary>
    PopupWindow = 2156396544u,
    ChildWindow = 1073741824u,
}

/// <summary>
/// The enum is the message parameter type of both delegates below, and an unnamed message still
/// arrives as its integer. WinIniChange and SettingChange share 26. GetTitleBarInfoEx (831) sits
/// between 801 and 803, but declaration order has no effect on values.
/// </summary>
internal enum WindowMessage : int
{
    Null = 0,
    Create = 1,
    Destroy = 2,
    Move = 3,
    Size = 5,
    Activate = 6,
    SetFocus = 7,
    KillFocus = 8,
    Enable = 10,
    SetRedraw = 11,
    SetText = 12,
    GetText = 13,
    GetTextLength = 14,
    Paint = 15,
    Close = 16,
    QueryEndSession = 17,
    Quit = 18,
    QueryOpen = 19,
    EraseBackground = 20,
    SystemColorChange = 21,
    ShowWindow = 24,
    ControlColor = 25,
    WinIniChange = 26,
    SettingChange = 26,
    ActivateApp = 28,
    SetCursor = 32,
    MouseActivate = 33,
    ChildActivate = 34,
    QueueSync = 35,
    GetMinMaxInfo = 36,
    WindowPositionChanging = 70,
    WindowPositionChanged = 71,
    ContextMenu = 123,
    StyleChanging = 124,
    StyleChanged = 125,
    DisplayChange = 126,
    GetIcon = 127,
    SetIcon = 128,
    NonClientCreate = 129,
    NonClientDestroy = 130,
    NonClientCalcSize = 131,
    NonClientHitTest = 132,
    NonClientPaint = 133,
    NonClientActivate = 134,
    GetDialogCode = 135,
    SyncPaint = 136,
    NonClientMouseMove = 160,
    NonClientLeftButtonDown = 161,
    NonClientLeftButtonUp = 162,
    NonClientLeftButtonDoubleClick = 163,
    NonClientRightButtonDown = 164,
    NonClientRightButtonUp = 165,
    NonClientRightButtonDoubleClick = 166,
    NonClientMiddleButtonDown = 167,
    NonClientMiddleButtonUp = 168,
    NonClientMiddleButtonDoubleClick = 169,
    SystemKeyDown = 260,
    SystemKeyUp = 261,
    SystemChar = 262,
    SystemDeadChar = 263,
    Command = 273,
    SystemCommand = 274,
    MouseMove = 512,
    LeftButtonDown = 513,
    LeftButtonUp = 514,
    LeftButtonDoubleClick = 515,
    RightButtonDown = 516,
    RightButtonUp = 517,
    RightButtonDoubleClick = 518,
    MiddleButtonDown = 519,
    MiddleButtonUp = 520,
    MiddleButtonDoubleClick = 521,
    MouseWheel = 522,
    ExtraButtonDown = 523,
    ExtraButtonUp = 524,
    ExtraButtonDoubleClick = 525,
    MouseHorizontalWheel = 526,
    ParentNotify = 528,
    CaptureChanged = 533,
    PowerBroadcast = 536,
    DeviceChange = 537,
    EnterSizeMove = 561,
    ExitSizeMove = 562,
    ImeSetContext = 641,
    ImeNotify = 642,
    ImeControl = 643,
    ImeCompositionFull = 644,
    ImeSelect = 645,
    ImeChar = 646,
    ImeRequest = 648,
    ImeKeyDown = 656,
    ImeKeyUp = 657,
    NonClientMouseLeave = 674,
    TabletDefinitionBase = 704,
    TabletAdded = 712,
    TabletDeleted = 713,
    TabletFlick = 715,
    TabletQuerySystemGestureStatus = 716,
    Cut = 768,
    Copy = 769,
    Paste = 770,
    Clear = 771,
    Undo = 772,
    RenderFormat = 773,
    RenderAllFormats = 774,
    DestroyClipboard = 775,
    DrawClipboard = 776,
    PaintClipboard = 777,
    VerticalScrollClipboard = 778,
    SizeClipboard = 779,
    AskClipboardFormatName = 780,
    ChangeClipboardChain = 781,
    HorizontalScrollClipboard = 782,
    QueryNewPalette = 783,
    PaletteIsChanging = 784,
    PaletteChanged = 785,
    HotKey = 786,
    Print = 791,
    PrintClient = 792,
    AppCommand = 793,
    ThemeChanged = 794,
    DwmCompositionChanged = 798,
    DwmNonClientRenderingChanged = 799,
    DwmColorizationColorChanged = 800,
    DwmWindowMaximizedChange = 801,
    GetTitleBarInfoEx = 831,
    DwmSendIconicThumbnail = 803,
    DwmSendIconicLivePreviewBitmap = 806,
    User = 1024,
    ExtendedUser = 2048,
    Application = 32768,
}

/// <summary>
/// Left, LeftToRightReading and RightScrollBar are 0, so they name the cleared state of a bit, and
/// HasFlag on them is always true.
/// </summary>
[Flags]
internal enum ExtendedWindowStyles : uint
{
    None = 0u,
    DialogModalFrame = 1u,
    NoParentNotify = 4u,
    TopMost = 8u,
    AcceptFiles = 16u,
    Transparent = 32u,
    MdiChild = 64u,
    ToolWindow = 128u,
    WindowEdge = 256u,
    ClientEdge = 512u,
    ContextHelp = 1024u,
    Right = 4096u,
    Left = 0u,
    RightToLeftReading = 8192u,
    LeftToRightReading = 0u,
    LeftScrollBar = 16384u,
    RightScrollBar = 0u,
    ControlParent = 65536u,
    StaticEdge = 131072u,
    AppWindow = 262144u,
    Layered = 524288u,
    NoInheritLayout = 1048576u,
    LayoutRightToLeft = 4194304u,
    Composited = 33554432u,
    NoActivate = 134217728u,
    /// <summary>
    /// 768 = WindowEdge 256 | ClientEdge 512. PaletteWindow below is 392 = WindowEdge 256 |
    /// ToolWindow 128 | TopMost 8.
    /// </summary>
    OverlappedWindow = 768u,
    PaletteWindow = 392u,
}

internal enum DeviceCapability : int
{
    BitsPerPixel = 12,
    Planes = 14,
    LogicalPixelsX = 88,
    LogicalPixelsY = 90,
}

/// <summary>
/// All is uint.MaxValue, setting all 32 bits, while None and Default are both 0.
/// </summary>
[Flags]
internal enum PermissionMask : uint
{
    All = 4294967295u,
    None = 0u,
    Default = 0u,
    Allow = 1u,
    Disallow = 2u,
}

/// <summary>
/// DrawFrame and FrameChanged share 32, and NoOwnerZOrder and NoReposition share 512, so either
/// name sets the same bit.
/// </summary>
[Flags]
internal enum WindowPositionFlags : int
{
    AsyncWindowPosition = 16384,
    DeferErase = 8192,
    DrawFrame = 32,
    FrameChanged = 32,
    HideWindow = 128,
    NoActivate = 16,
    NoCopyBits = 256,
    NoMove = 2,
    NoOwnerZOrder = 512,
    NoRedraw = 8,
    NoReposition = 512,
    NoSendChanging = 1024,
    NoSize = 1,
    NoZOrder = 4,
    ShowWindow = 64,
}

/// <summary>
/// Normal repeats ShowNormal (1) and Maximize repeats ShowMaximized (3).
/// </summary>
internal enum ShowWindowCommand : int
{
    Hide = 0,
    ShowNormal = 1,
    Normal = 1,
    ShowMinimized = 2,
    ShowMaximized = 3,
    Maximize = 3,
    ShowNoActivate = 4,
    Show = 5,
    Minimize = 6,
    ShowMinimizedNoActive = 7,
    ShowNotActive = 8,
    Restore = 9,
    ShowDefault = 10,
    ForceMinimize = 11,
}

/// <summary>
/// Every member except Separator (61455) and IsSecure (1) steps by 16 from 61440, so their low four
/// bits are clear. Icon repeats Minimize (61472) and Zoom repeats Maximize (61488).
/// </summary>
internal enum SystemCommand : int
{
    Size = 61440,
    Move = 61456,
    Minimize = 61472,
    Maximize = 61488,
    NextWindow = 61504,
    PreviousWindow = 61520,
    Close = 61536,
    VerticalScroll = 61552,
    HorizontalScroll = 61568,
    MouseMenu = 61584,
    KeyMenu = 61696,
    Arrange = 61712,
    Restore = 61728,
    TaskList = 61744,
    ScreenSave = 61760,
    HotKey = 61776,
    Default = 61792,
    MonitorPower = 61808,
    ContextHelp = 61824,
    Separator = 61455,
    IsSecure = 1,
    Icon = 61472,
    Zoom = 61488,
}

internal enum ColorIndex : int
{
    ScrollBar = 0,
    Background = 1,
    ActiveCaption = 2,
    InactiveCaption = 3,
    Menu = 4,
    Window = 5,
    WindowFrame = 6,
    MenuText = 7,
    WindowText = 8,
    CaptionText = 9,
    ActiveBorder = 10,
    InactiveBorder = 11,
    AppWorkspace = 12,
    Highlight = 13,
    HighlightText = 14,
    ButtonFace = 15,
    ButtonShadow = 16,
    GrayText = 17,
    ButtonText = 18,
    InactiveCaptionText = 19,
    ButtonHighlight = 20,
    DarkShadow3D = 21,
}

internal enum ScrollDirection : int
{
    Horizontal = 0,
    Vertical = 1,
    Control = 2,
}

internal enum AttributeKind : int
{
    Default = 0,
    Primary = 1,
    Secondary = 2,
    Extended = 3,
}

[Flags]
internal enum MonitorFlags : int
{
    Primary = 1,
    Secondary = 2,
    Virtual = 4,
}

internal struct HandleEntry
{
    public int Id;
    public WindowOwner Owner;
    public IntPtr Handle;
}

internal struct ClassTypeInfo
{
    public uint Reference;
    public AttributeKind Kind;
}

/// <summary>
/// Sequential layout follows declaration order, so Height precedes Width and Y precedes X, as in
/// the native record. Swapping them would read each dimension from the other's slot.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct CreateStruct
{
    public IntPtr CreateParameters;
    public IntPtr InstanceHandle;
    public IntPtr MenuHandle;
    public IntPtr ParentHandle;
    public int Height;
    public int Width;
    public int Y;
    public int X;
    public WindowStyles Style;
    /// <summary>
    /// LPWStr maps each string to a pointer to native UTF-16 text, so reading the struct from
    /// native memory copies that text into a managed string.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string WindowName;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string ClassName;
    public ExtendedWindowStyles ExtendedStyle;
}

internal struct OverlappedLayout
{
    public int Size;
    public LayoutMetric Origin;
    public DisplayStyleFlags Flags1;
    public DisplayStyleFlags Flags2;
    public DisplayStyleFlags Flags3;
    public DisplayStyleFlags Flags4;
    public DisplayStyleFlags Flags5;
    public DisplayStyleFlags Flags6;
    public LayoutMetric Extent1;
    public LayoutMetric Extent2;
    public LayoutMetric Extent3;
    public LayoutMetric Extent4;
    public LayoutMetric Extent5;
    public LayoutMetric Extent6;
}

internal struct RectangleInt
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
}

internal struct PointInt
{
    public int X;
    public int Y;
}

/// <summary>
/// IntPtr fields are pointer-sized: the struct is 8 bytes in a 32-bit process and 16 in a 64-bit
/// one.
/// </summary>
internal struct SizeNative
{
    public IntPtr Width;
    public IntPtr Height;
}

/// <summary>
/// Flags is a plain int, so WindowPositionFlags values need a cast to be stored here or read back.
/// </summary>
internal struct WindowPosition
{
    public IntPtr WindowHandle;
    public IntPtr InsertAfter;
    public int X;
    public int Y;
    public int Width;
    public int Height;
    public int Flags;
}

/// <summary>
/// Size is the byte count of this struct as marshalled, which differs between 32-bit and 64-bit
/// processes because of the handle and string-pointer fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
internal struct WindowClassEx
{
    public int Size;
    public ClassStyles Style;
    /// <summary>
    /// The marshaler turns this delegate into a native function pointer that stays valid only while
    /// the delegate object is reachable from managed code. Whoever fills the field keeps a
    /// reference for as long as the class can dispatch messages, or a callback can land on
    /// collected memory.
    /// </summary>
    public WindowProcedure Procedure;
    public int ClassExtraBytes;
    public int WindowExtraBytes;
    public IntPtr InstanceHandle;
    public IntPtr IconHandle;
    public IntPtr CursorHandle;
    public IntPtr BackgroundBrush;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string MenuName;
    [MarshalAs(UnmanagedType.LPWStr)]
    public string ClassName;
    public IntPtr SmallIconHandle;
}

/// <summary>
/// Holds a fraction as two uints. Dividing them as integers truncates (60000 / 1001 gives 59), so a
/// fractional result needs floating-point division, and a zero Denominator gives no defined value.
/// </summary>
internal struct UnsignedRatio
{
    public uint Numerator;
    public uint Denominator;
}

/// <summary>
/// Pack 1 removes all padding, so a ulong after a uint count starts on an unaligned offset. Summing
/// the fields gives 292 bytes: one int, two 8-byte ratios, six uints and 31 ulongs. Natural
/// alignment would insert padding and shift every later field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct DwmTimingInfo
{
    public int Size;
    public UnsignedRatio RefreshRate;
    public ulong Value1;
    public UnsignedRatio ComposeRate;
    public ulong Value2;
    public ulong Value3;
    public uint Count1;
    public ulong Value4;
    public ulong Value5;
    public uint Count2;
    public ulong Value6;
    public ulong Value7;
    public uint Count3;
    public ulong Value8;
    public uint Count4;
    public ulong Value9;
    public uint Count5;
    public ulong Value10;
    public uint Count6;
    public ulong Value11;
    public ulong Value12;
    public ulong Value13;
    public ulong Value14;
    public ulong Value15;
    public ulong Value16;
    public ulong Value17;
    public ulong Value18;
    public ulong Value19;
    public ulong Value20;
    public ulong Value21;
    public ulong Value22;
    public ulong Value23;
    public ulong Value24;
    public ulong Value25;
    public ulong Value26;
    public ulong Value27;
    public ulong Value28;
    public ulong Value29;
    public ulong Value30;
    public ulong Value31;
}

/// <summary>
/// The message parameter marshals as its underlying int, so every message, named or not, reaches
/// the handler.
/// </summary>
internal delegate IntPtr WindowProcedure(IntPtr hwnd, WindowMessage uMsg, IntPtr wParam, IntPtr lParam);

/// <summary>
/// handled is an out parameter, so each implementation must assign it on every return path.
/// </summary>
internal delegate IntPtr MessageHookHandler(WindowMessage uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

internal enum AttributeCombination : int
{
    And = 1,
    Or = 2,
    AppCompat = 3,
}

internal enum ToggleState : int
{
    Off = 0,
    On = 1,
}

[Flags]
internal enum ShellFlags : int
{
    None = 0,
    Option1 = 1,
    Option2 = 2,
    Option4 = 4,
    Option8 = 8,
}

/// <summary>
/// The values are powers of two, but the enum lacks [Flags], so an ORed combination such as 3
/// prints as a number rather than as a list of names.
/// </summary>
internal enum LogSeverity : int
{
    None = 0,
    Error = 1,
    Warning = 2,
    Information = 4,
    Verbose = 8,
}

[Flags]
internal enum ThumbButtonMask : uint
{
    Bitmap = 1u,
    Icon = 2u,
    Tooltip = 4u,
    Flags = 8u,
}

/// <summary>
/// Enabled is 0, so HasFlag(Enabled) is true for every value. Being enabled can only be detected as
/// the absence of Disabled.
/// </summary>
[Flags]
internal enum ThumbButtonFlags : uint
{
    Enabled = 0u,
    Disabled = 1u,
    DismissOnClick = 2u,
    NoBackground = 4u,
    Hidden = 8u,
    NonInteractive = 16u,
}

/// <summary>
/// All is 255, the OR of Option1 through Option128, which fills exactly one byte.
/// </summary>
internal enum ByteOptionKind : int
{
    None = 0,
    Option1 = 1,
    Option2 = 2,
    Option4 = 4,
    Option8 = 8,
    Option16 = 16,
    Option32 = 32,
    Option64 = 64,
    Option128 = 128,
    All = 255,
}

internal enum ConnectionState : int
{
    Connected = 1,
    Disconnected = 2,
}

/// <summary>
/// Declared as uint because HasSubfolder uses the top bit. Several names share a value:
/// ContentsMask and HasSubfolder share 2147483648, and CanMoniker, HasStorage and Stream share
/// 4194304.
/// </summary>
[Flags]
internal enum ShellItemAttributes : uint
{
    CanCopy = 1u,
    CanMove = 2u,
    CanLink = 4u,
    Storage = 8u,
    CanRename = 16u,
    CanDelete = 32u,
    HasPropertySheet = 64u,
    DropTarget = 256u,
    /// <summary>
    /// 375 = CanCopy 1 | CanMove 2 | CanLink 4 | CanRename 16 | CanDelete 32 | HasPropertySheet 64
    /// | DropTarget 256, and it leaves out Storage (8).
    /// </summary>
    CapabilityMask = 375u,
    Encrypted = 8192u,
    IsSlow = 16384u,
    Ghosted = 32768u,
    Link = 65536u,
    Share = 131072u,
    ReadOnly = 262144u,
    Hidden = 524288u,
    /// <summary>
    /// 1032192 = IsSlow 16384 | Ghosted 32768 | Link 65536 | Share 131072 | ReadOnly 262144 |
    /// Hidden 524288, and it does not include Encrypted (8192).
    /// </summary>
    DisplayAttributeMask = 1032192u,
    FileSystemAncestor = 268435456u,
    Folder = 536870912u,
    FileSystem = 1073741824u,
    HasSubfolder = 2147483648u,
    ContentsMask = 2147483648u,
    Validate = 16777216u,
    Removable = 33554432u,
    Compressed = 67108864u,
    Browsable = 134217728u,
    NonEnumerated = 1048576u,
    NewContent = 2097152u,
    CanMoniker = 4194304u,
    HasStorage = 4194304u,
    Stream = 4194304u,
    StorageAncestor = 8388608u,
    /// <summary>
    /// 1891958792 = Storage 8 | Link 65536 | ReadOnly 262144 | Stream 4194304 | StorageAncestor
    /// 8388608 | FileSystemAncestor 268435456 | Folder 536870912 | FileSystem 1073741824.
    /// </summary>
    StorageCapabilityMask = 1891958792u,
    /// <summary>
    /// 2164539392 = HasSubfolder 2147483648 | Validate 16777216 | ReadOnly 262144 | IsSlow 16384.
    /// </summary>
    PropertyKeyMask = 2164539392u,
}

/// <summary>
/// Each value is a single bit and combinations are made with |, but without [Flags] a combined
/// value prints as a number.
/// </summary>
internal enum FolderEnumerationFlags : int
{
    CheckingForChildren = 16,
    Folders = 32,
    NonFolders = 64,
    IncludeHidden = 128,
    InitOnFirstNext = 256,
    NetPrinterSearch = 512,
    Shareable = 1024,
    Storage = 2048,
    NavigationEnum = 4096,
    FastItems = 8192,
    FlatList = 16384,
    EnableAsync = 32768,
}

[Flags]
internal enum DisplayNameFlags : int
{
    Normal = 0,
    InFolder = 1,
    ForEditing = 4096,
    ForAddressBar = 16384,
    ForParsing = 32768,
}

/// <summary>
/// Declared as uint because AllFields uses the top bit (2147483648).
/// </summary>
internal enum ItemCompareHint : uint
{
    Display = 0u,
    AllFields = 2147483648u,
    Canonical = 268435456u,
    TestFileSystemPathIfNotEqual = 536870912u,
}

/// <summary>
/// Every member except NormalDisplay has the top bit set, which is why the underlying type is uint.
/// </summary>
internal enum DisplayNameKind : uint
{
    NormalDisplay = 0u,
    ParentRelativeParsing = 2147581953u,
    DesktopAbsoluteParsing = 2147647488u,
    ParentRelativeEditing = 2147684353u,
    DesktopAbsoluteEditing = 2147794944u,
    FileSystemPath = 2147844096u,
    Url = 2147909632u,
    ParentRelativeForAddressBar = 2147991553u,
    ParentRelative = 2148007937u,
}

/// <summary>
/// Pack 8 and the fixed 260-character inline tip buffer set the native layout; changing either the
/// pack or the SizeConst shifts every later field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
internal struct ThumbButton
{
    public ThumbButtonMask Mask;
    public uint Id;
    public uint Bitmap;
    /// <summary>
    /// Under Pack 8 in a 64-bit process, four bytes of padding follow Bitmap, so this field starts
    /// at offset 16. In a 32-bit process it is 4 bytes wide and starts at 12.
    /// </summary>
    public IntPtr IconHandle;
    /// <summary>
    /// ByValTStr copies into an inline fixed buffer, so tips longer than 259 characters are
    /// truncated to leave room for the terminator.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string Tip;
    /// <summary>
    /// This field follows the 520-byte inline tip buffer, at offset 544 in a 64-bit process and 536
    /// in a 32-bit one.
    /// </summary>
    public ThumbButtonFlags Flags;
}

/// <summary>
/// The GUID decides which native interface a cast queries for, so it must match the interface whose
/// vtable order these methods follow.
/// </summary>
[ComImport]
[Guid("000214F2-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEnumIDList
{
    /// <summary>
    /// PreserveSig hands back the native status as the return value instead of throwing, so the
    /// caller checks it and reads fetched to learn how many items arrived.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HResult NextItems(uint count, out IntPtr item, out int fetched);
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HResult SkipItems(uint count);
    /// <summary>
    /// Without PreserveSig, a failing status from ResetEnumeration or Clone is thrown as an
    /// exception.
    /// </summary>
    void ResetEnumeration();
    void Clone([MarshalAs(UnmanagedType.Interface)] out IEnumIDList ppenum);
}

[ComImport]
[Guid("2c1c7e2e-2d0e-4059-831e-1e6f82335c2e")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IEnumObjects
{
    /// <summary>
    /// SizeParamIndex 0 sizes the marshalled array by count, so items must hold at least count
    /// slots, and fetched reports how many were filled.
    /// </summary>
    void NextObjects(uint count, [In] ref Guid interfaceId, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.IUnknown, SizeParamIndex = 0)] object[] items, out uint fetched);
    void SkipObjects(uint count);
    void ResetObjects();
    IEnumObjects Clone();
}

[ComImport]
[Guid("92CA9DCD-5622-4bba-A805-5E9F541BD8C9")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IObjectArray
{
    uint GetCount();
    /// <summary>
    /// The element comes back as a plain object. Casting it to the managed interface that matches
    /// interfaceId performs the query for that interface.
    /// </summary>
    [return: MarshalAs(UnmanagedType.IUnknown)]
    object GetAt([In] uint index, [In] ref Guid interfaceId);
}

/// <summary>
/// Has its own GUID, so a query returns the collection's vtable, and redeclares the two inherited
/// methods with new, in the same order, so the COM vtable slots line up; reordering or dropping
/// either shifts every later slot and calls the wrong native method.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("5632b1a4-e38a-400a-928a-d4cd63230295")]
internal interface IObjectCollection : IObjectArray
{
    new uint GetCount();
    [return: MarshalAs(UnmanagedType.IUnknown)]
    new object GetAt([In] uint index, [In] ref Guid interfaceId);
    void AddObject([MarshalAs(UnmanagedType.IUnknown)] object item);
    void AddFromArray(IObjectArray source);
    void RemoveObjectAt(uint index);
    void Clear();
}

/// <summary>
/// No method uses PreserveSig, so each failing status throws. The native trailing out value becomes
/// the managed return value in GetEntryCount and GetEntry.
/// </summary>
[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("886d8eeb-8cf2-4446-8d02-cdba1dbdcf99")]
internal interface IPropertyStore
{
    uint GetEntryCount();
    PropertyKey GetEntry(uint index);
    void ReadEntry([In] ref PropertyKey key, [In] [Out] PropertyValue value);
    void WriteEntry([In] ref PropertyKey key, PropertyValue value);
    void Commit();
}

[ComImport]
[Guid("000214E6-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IShellFolder
{
    /// <summary>
    /// eaten and attributes are ref, so the caller's values go in and the native results come back.
    /// itemList returns as a raw pointer that the marshaler neither copies nor frees.
    /// </summary>
    void ParseDisplayName([In] IntPtr owner, [In] IBindCtx bindContext, [In] [MarshalAs(UnmanagedType.LPWStr)] string displayName, [In] [Out] ref int eaten, out IntPtr itemList, [In] [Out] ref uint attributes);
    /// <summary>
    /// The returned enumerator is wrapped as a managed interface, and a null result surfaces as
    /// null rather than as an exception.
    /// </summary>
    IEnumIDList EnumObjects([In] IntPtr owner, [In] FolderEnumerationFlags flags);
    [return: MarshalAs(UnmanagedType.Interface)]
    object BindToObject([In] IntPtr itemList, [In] IBindCtx bindContext, [In] ref Guid interfaceId);
    [return: MarshalAs(UnmanagedType.Interface)]
    object BindToStorage([In] IntPtr itemList, [In] IBindCtx bindContext, [In] ref Guid interfaceId);
    /// <summary>
    /// PreserveSig returns the native status, which carries the comparison outcome, as a value
    /// instead of throwing on it.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HResult CompareIDs([In] IntPtr parameter, [In] IntPtr firstItem, [In] IntPtr secondItem);
    [return: MarshalAs(UnmanagedType.Interface)]
    object CreateViewObject([In] IntPtr owner, [In] ref Guid interfaceId);
    /// <summary>
    /// attributes is passed both ways: the caller's bits go in and the native result overwrites
    /// them.
    /// </summary>
    void GetAttributesOf([In] uint count, [In] IntPtr itemList, [In] [Out] ref ShellItemAttributes attributes);
    /// <summary>
    /// SizeParamIndex 1 ties the marshalled length of the item list to count.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    object GetUIObjectOf([In] IntPtr owner, [In] uint count, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.SysInt, SizeParamIndex = 1)] IntPtr[] itemList, [In] ref Guid interfaceId, [In] [Out] ref uint reserved);
    /// <summary>
    /// name points at a caller-allocated native name record (264 bytes in a 32-bit process, 272 in a
    /// 64-bit one) that the call fills; a string it points to is native memory owned by the caller.
    /// </summary>
    void GetDisplayNameOf([In] IntPtr itemList, [In] DisplayNameFlags flags, [In] IntPtr name);
    /// <summary>
    /// newItemList returns as a raw native pointer that the marshaler neither copies nor frees.
    /// </summary>
    void SetNameOf([In] IntPtr owner, [In] IntPtr itemList, [In] [MarshalAs(UnmanagedType.LPWStr)] string name, [In] DisplayNameFlags flags, out IntPtr newItemList);
}

[ComImport]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
[Guid("43826d1e-e718-42ee-bc55-a1e261c37bfe")]
internal interface IShellItem
{
    [return: MarshalAs(UnmanagedType.Interface)]
    object BindItem(IBindCtx bindContext, [In] ref Guid handlerId, [In] ref Guid interfaceId);
    IShellItem GetParent();
    /// <summary>
    /// A returned LPWStr is copied into a managed string, and the marshaler then frees the native
    /// buffer with CoTaskMemFree.
    /// </summary>
    [return: MarshalAs(UnmanagedType.LPWStr)]
    string GetDisplayName(DisplayNameKind nameKind);
    ShellItemAttributes GetAttributes(ShellItemAttributes mask);
    /// <summary>
    /// Without PreserveSig, the native status is checked and thrown on failure, and the int
    /// returned is the comparison result written by the call.
    /// </summary>
    int CompareItems(IShellItem other, ItemCompareHint hint);
}

[ComImport]
[Guid("B63EA76D-1F85-456F-A19C-48159EFA858B")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
internal interface IShellItemArray
{
    [return: MarshalAs(UnmanagedType.Interface)]
    object BindItem(IBindCtx bindContext, [In] ref Guid handlerId, [In] ref Guid interfaceId);
    [return: MarshalAs(UnmanagedType.Interface)]
    object GetPropertyStore(int flags, [In] ref Guid interfaceId);
    [return: MarshalAs(UnmanagedType.Interface)]
    object GetPropertyDescriptionList([In] ref PropertyKey key, [In] ref Guid interfaceId);
    /// <summary>
    /// AttributeCombination chooses how the attribute bits of all items merge into one uint: And,
    /// Or or AppCompat. mask selects which bits are asked for.
    /// </summary>
    uint GetItemAttributes(AttributeCombination attributeFlags, uint mask);
    uint GetItemCount();
    /// <summary>
    /// index runs from 0 to GetItemCount() − 1, and any other index yields a failing status that
    /// throws.
    /// </summary>
    IShellItem GetChild(uint index);
    [return: MarshalAs(UnmanagedType.Interface)]
    object GetEnumerator();
}
