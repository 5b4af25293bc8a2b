/*
 * Runs a countdown timer window in WPF. It keeps a set duration, counts it down against the wall
 * clock and shows the remaining or overrun time. When time runs out it plays a sound, raises the
 * window or shows a tray balloon, and starts configured programs. The state field (Stopped, Entry,
 * Running, Paused, Alarm) decides how each input is handled: clicks, keys, wheel steps, preset
 * buttons, pasted or dropped text and the tray icon lead into StartTimer, PauseTimer, ResumeTimer,
 * ResetTimer, SetTimer, AddSetting or AddRunning. StartTimer, ResumeTimer, AddRunning and SetTimer
 * keep dtEnd equal to dtStart + spanSetting, and the 25 ms displayTimer derives spanRest from
 * dtEnd and calls EndTimer at zero. Menu and scroll viewer styles are built in code by the
 * constructor, the context menu is rebuilt on each opening, and low-level keyboard and mouse hooks
 * are installed only while the window is inactive.
 */
namespace App.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;
    using System.Windows.Threading;

    using Microsoft.Win32;

    /// <summary>
    /// カウントダウンタイマーのウィンドウクラス。
    /// </summary>
    public partial class CountdownWindow : Window
    {
        /// <summary>
        /// 低レベルキーボードフックの種別。
        /// </summary>
        private const int WhKeyboardLowLevel = 13;

        /// <summary>
        /// 低レベルマウスフックの種別。
        /// </summary>
        private const int WhMouseLowLevel = 14;

        /// <summary>
        /// キー解放のウィンドウメッセージ。
        /// </summary>
        private const int WmKeyUp = 257;

        /// <summary>
        /// マウスホイールのウィンドウメッセージ。
        /// </summary>
        private const int WmMouseWheel = 522;

        /// <summary>
        /// 左Ctrlキーの仮想キーコード。
        /// </summary>
        private const uint VkLeftControl = 162u;

        /// <summary>
        /// 右Ctrlキーの仮想キーコード。
        /// </summary>
        private const uint VkRightControl = 163u;

        /// <summary>
        /// プリセットボタンの一覧。
        /// </summary>
        private PresetList presetList;

        /// <summary>
        /// ホイール操作で増減する単位。
        /// </summary>
        private WheelUnit wheelUnit;

        /// <summary>
        /// コンテキストメニューを開いている数。
        /// </summary>
        private static int menuOpenCount = 0;

        /// <summary>
        /// 初期化済みを示す論理値。
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// マウスが時刻表示の上にあることを示す論理値。
        /// </summary>
        private bool isMouseOverTime = false;

        /// <summary>
        /// ドラッグ操作の開始を示す論理値。
        /// </summary>
        private bool isDragging = false;

        /// <summary>
        /// ドラッグでウィンドウが移動したことを示す論理値。
        /// </summary>
        private bool isMoved = false;

        /// <summary>
        /// マウスボタンを押した時刻。
        /// </summary>
        private DateTime mouseDownTime;

        /// <summary>
        /// 点滅の回数。
        /// </summary>
        private int blinkCount;

        /// <summary>
        /// Ctrlキーの連続押下回数。
        /// </summary>
        private int countControlKey;

        /// <summary>
        /// キー入力の文字列バッファ。
        /// </summary>
        private StringBuilder inputBuffer;

        /// <summary>
        /// 仮想キーチェック用のフックハンドル。
        /// </summary>
        private static IntPtr hookVkeyCapture = IntPtr.Zero;

        /// <summary>
        /// マウスホイールチェック用のフックハンドル。
        /// </summary>
        private static IntPtr hookMouseWheel = IntPtr.Zero;

        /// <summary>
        /// 仮想キーフックのアプリケーションコールバック。
        /// </summary>
        private NativeMethods.HookProcedure keyboardCallbackProc;

        /// <summary>
        /// マウスホイールフックのアプリケーションコールバック。
        /// </summary>
        private NativeMethods.HookProcedure mouseCallbackProc;

        /// <summary>
        /// ウィンドウの表示先スクリーン情報。
        /// </summary>
        private System.Windows.Forms.Screen thisScreen;

        /// <summary>
        /// いずれかの時刻書式に一致する正規表現。
        /// </summary>
        private string patternAnyTime;

        /// <summary>
        /// 時:分:秒の書式に一致する正規表現。
        /// </summary>
        private string patternHms;

        /// <summary>
        /// 分:秒の書式に一致する正規表現。
        /// </summary>
        private string patternMs;

        /// <summary>
        /// 秒の書式に一致する正規表現。
        /// </summary>
        private string patternSeconds;

        /// <summary>
        /// タスクトレイの通知アイコン。
        /// </summary>
        private System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        /// <summary>
        /// タイマーの設定時間。
        /// </summary>
        private TimeSpan spanSetting = TimeSpan.Zero;

        /// <summary>
        /// 残り時間（アラーム中は超過時間）。
        /// </summary>
        private TimeSpan spanRest = TimeSpan.Zero;

        /// <summary>
        /// 時刻計算に使用する開始時刻。
        /// </summary>
        private DateTime dtStart = DateTime.MinValue;

        /// <summary>
        /// 時刻計算に使用する終了時刻。
        /// </summary>
        private DateTime dtEnd = DateTime.MinValue;

        /// <summary>
        /// サウンドファイルコレクション。
        /// </summary>
        private List<string> listSoundFiles = new List<string>();

        /// <summary>
        /// タイマー動作状態。
        /// </summary>
        private TimerState state = TimerState.Stopped;

        /// <summary>
        /// 前回Ctrlキーを押した時刻。
        /// </summary>
        private DateTime lastClick = DateTime.MinValue;

        /// <summary>
        /// ドラッグ開始位置。
        /// </summary>
        private Point dragStartPoint = default(Point);

        /// <summary>
        /// 表示更新タイマー。
        /// </summary>
        private DispatcherTimer displayTimer = new DispatcherTimer();

        /// <summary>
        /// タイトルバーのダブルクリック判定タイマー。
        /// </summary>
        private DispatcherTimer doubleClickTimer = new DispatcherTimer();

        /// <summary>
        /// キー入力の確定タイマー。
        /// </summary>
        private DispatcherTimer inputTimer = new DispatcherTimer();

        /// <summary>
        /// 点滅タイマー。
        /// </summary>
        private DispatcherTimer blinkTimer = new DispatcherTimer();

        /// <summary>
        /// コンテキストメニュー。
        /// </summary>
        private ContextMenu contextMenu = new ContextMenu();

        /// <summary>
        /// サウンド再生用のプレイヤー。
        /// </summary>
        private MediaPlayer mediaPlayer = new MediaPlayer();

        /// <summary>
        /// These display texts are fetched from ResourceLoader once per instance, when the field
        /// initialisers run before the constructor body. appName starts the window title, the tray
        /// tooltip and the balloon title.
        /// </summary>
        private string appName = ResourceLoader.LookupString(37197);
        /// <summary>
        /// Initialize joins versionText and one of the two bit texts into the window title,
        /// choosing by IntPtr.Size of the running process.
        /// </summary>
        private string versionText = ResourceLoader.LookupString(37172);
        private string bit32Text = ResourceLoader.LookupString(37183);
        private string bit64Text = ResourceLoader.LookupString(37157);
        /// <summary>
        /// OnRenderSizeChanged puts the first text on the maximize button while the window is
        /// normal and the second while it is maximized.
        /// </summary>
        private string normalButtonText = ResourceLoader.LookupString(37155);
        private string maximizedButtonText = ResourceLoader.LookupString(37165);
        /// <summary>
        /// UpdateClockColor appends one of these four texts to appName for the tray tooltip,
        /// matching Stopped, Running, Paused and Alarm. Entry has no text and leaves the tooltip as
        /// it was.
        /// </summary>
        private string stoppedText = ResourceLoader.LookupString(37167);
        private string runningText = ResourceLoader.LookupString(37138);
        private string pausedText = ResourceLoader.LookupString(37121);
        private string alarmText = ResourceLoader.LookupString(37362);

        /// <summary>
        /// 時:分:秒表示の最大時間。
        /// </summary>
        private TimeSpan maxHms = new TimeSpan(99, 59, 59);

        /// <summary>
        /// 分:秒表示の最大時間。
        /// </summary>
        private TimeSpan maxMs = new TimeSpan(0, 5999, 59);

        /// <summary>
        /// 秒表示の最大時間。
        /// </summary>
        private TimeSpan maxS = new TimeSpan(0, 0, 359999);

        /// <summary>
        /// 動作中の表示に加える補正時間。
        /// </summary>
        private TimeSpan displayOffset = new TimeSpan(0, 0, 0, 0, 999);

        /// <summary>
        /// ダブルクリックの判定時間。
        /// </summary>
        private TimeSpan doubleClickSpan = new TimeSpan(0, 0, 0, 0, System.Windows.Forms.SystemInformation.DoubleClickTime);

        /// <summary>
        /// Interval of displayTimer. Each tick recomputes spanRest from the clock rather than
        /// counting ticks, so the display does not drift however long the timer runs.
        /// </summary>
        private TimeSpan displayInterval = new TimeSpan(0, 0, 0, 0, 25);
        /// <summary>
        /// BeginInput picks the commit wait for typed input. A buffer that IsValidTimeText accepts
        /// is committed 2 s after the last key, and an invalid one, shown in red, after 5 s, which
        /// leaves more time to correct it.
        /// </summary>
        private TimeSpan validInputWait = new TimeSpan(0, 0, 2);
        private TimeSpan invalidInputWait = new TimeSpan(0, 0, 5);
        /// <summary>
        /// Each blink tick lasts 200 ms. OnBlinkTimerTick stops after count 6, so it makes three
        /// white flashes.
        /// </summary>
        private TimeSpan blinkInterval = new TimeSpan(0, 0, 0, 0, 200);

        /// <summary>
        /// Bodies for the S, MS and HMS forms. Initialize wraps each one with ResourceLoader text
        /// into patternSeconds, patternMs and patternHms, and joins all three into patternAnyTime.
        /// </summary>
        private string secondsPatternBody = ResourceLoader.LookupString(37348);
        private string msPatternBody = ResourceLoader.LookupString(37341);
        private string hmsPatternBody = ResourceLoader.LookupString(37299);

        /// <summary>
        /// フックでメッセージを処理済みとする戻り値。
        /// </summary>
        private IntPtr resultHandled = new IntPtr(1);

        /// <summary>
        /// アクティブ時にタイトルバーのボタンへ設定するタグ。
        /// </summary>
        private object activeTag = new object();

        /// <summary>
        /// タイマーの動作状態。
        /// </summary>
        private enum TimerState
        {
            /// <summary>
            /// アラーム中。
            /// </summary>
            Alarm = 0,

            /// <summary>
            /// 停止中。
            /// </summary>
            Stopped = 1,

            /// <summary>
            /// キー入力中。
            /// </summary>
            Entry = 2,

            /// <summary>
            /// 一時停止中。
            /// </summary>
            Paused = 3,

            /// <summary>
            /// 動作中。
            /// </summary>
            Running = 4,
        }

        /// <summary>
        /// ホイール操作の増減単位。
        /// </summary>
        private enum WheelUnit
        {
            /// <summary>
            /// 無し。
            /// </summary>
            None = 0,

            /// <summary>
            /// 時。
            /// </summary>
            Hours = 1,

            /// <summary>
            /// 分。
            /// </summary>
            Minutes = 2,

            /// <summary>
            /// 秒。
            /// </summary>
            Seconds = 3,
        }

        /// <summary>
        /// 型を初期化する。
        /// </summary>
        static CountdownWindow()
        {
            // A static constructor runs once, before the first instance is created or any static
            // member is used, so this registration comes before any instance code of the class.
            EmbeddedAssemblyLoader.RegisterResolver();
        }

        /// <summary>
        /// インスタンスを初期化する。
        /// </summary>
        public CountdownWindow()
        {
            // InitializeComponent loads the markup and connects the named fields (timeText,
            // rootGrid, outerBorder, the title buttons, presetGrid) that the style builders and
            // Initialize use.
            this.InitializeComponent();
            // Ideal formatting, ClearType rendering and layout rounding are set on the window, so
            // its text and borders inherit them.
            this.SetValue(TextOptions.TextFormattingModeProperty, TextFormattingMode.Ideal);
            this.SetValue(TextOptions.TextRenderingModeProperty, TextRenderingMode.ClearType);
            this.UseLayoutRounding = true;
            // The order matters. The ScrollViewer style must be in the application resources
            // first, because AlterContextMenu and CreateMenuItemStyle fetch it with FindResource,
            // which throws when the key is absent. Each builder calls Resources.Add, which rejects
            // a key that is already present, so these builders can run only once per application.
            this.CreateScrollViewerStyle();
            this.AlterContextMenu();
            this.CreateMenuItemStyle();
            this.CreateMenuItemSeparatorStyle();
            // Closing releases the hooks and the media player. Loaded runs Initialize once the
            // window exists, so the screen lookup has a real window handle.
            this.Closing += this.OnWindowClosing;
            this.Loaded += this.OnWindowLoaded;
            // A change of resolution or monitor refreshes thisScreen, whose size selects the saved
            // window bounds.
            SystemEvents.DisplaySettingsChanged += this.OnDisplaySettingsChanged;
        }

        /// <summary>
        /// コンテキストメニューにスタイルを設定する。
        /// </summary>
        private void AlterContextMenu()
        {
            // Builds an implicit ContextMenu style whose template is Border, then ScrollViewer,
            // then StackPanel. The StackPanel hosts the items, so they stack vertically and can
            // scroll inside the popup.
            Style st = new Style(typeof(ContextMenu));

            // Brush and style keys come from ResourceLoader. FindResource throws when a key cannot
            // be found, and the as-cast yields null for a resource of another type.
            st.Setters.Add(new Setter(Control.ForegroundProperty, this.FindResource(ResourceLoader.LookupString(38216)) as Brush));
            st.Setters.Add(new Setter(UIElement.SnapsToDevicePixelsProperty, true));
            // OverridesDefaultStyle drops the theme style, so only these setters and the template
            // below define how the menu looks.
            st.Setters.Add(new Setter(FrameworkElement.OverridesDefaultStyleProperty, true));
            FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border), ResourceLoader.LookupString(38178));
            borderFactory.SetValue(Border.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(38160)) as Brush);
            borderFactory.SetValue(Border.BorderBrushProperty, this.FindResource(ResourceLoader.LookupString(38156)) as Brush);
            // A 1-pixel outline, 2-pixel inner padding and 4-pixel corners. The submenu border in
            // CreateMenuItemStyle uses the same values, so nested popups look the same.
            borderFactory.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            borderFactory.SetValue(Border.PaddingProperty, new Thickness(2));
            borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));

            FrameworkElementFactory scrollViewerFactory = new FrameworkElementFactory(typeof(ScrollViewer), ResourceLoader.LookupString(38372));
            // CanContentScroll makes the ScrollViewer scroll item by item, because the StackPanel
            // host does the scrolling itself. The style fetched here is the one that
            // CreateScrollViewerStyle registered.
            scrollViewerFactory.SetValue(ScrollViewer.CanContentScrollProperty, true);
            scrollViewerFactory.SetValue(FrameworkElement.StyleProperty, this.FindResource(ResourceLoader.LookupString(38369)) as Style);
            FrameworkElementFactory itemsHostFactory = new FrameworkElementFactory(typeof(StackPanel));
            // IsItemsHost marks this StackPanel as the panel that receives the menu's items.
            // Without it, the template would show no items.
            itemsHostFactory.SetValue(Panel.IsItemsHostProperty, true);

            scrollViewerFactory.AppendChild(itemsHostFactory);
            borderFactory.AppendChild(scrollViewerFactory);

            ControlTemplate controlTemplate = new ControlTemplate(typeof(ContextMenu));
            controlTemplate.VisualTree = borderFactory;

            // スタイルのテンプレートプロパティに作成したControlTemplateを格納する。
            st.Setters.Add(new Setter(Control.TemplateProperty, controlTemplate));
            // Adding the style under typeof(ContextMenu) makes it the implicit style for every
            // ContextMenu in the application, including the contextMenu field.
            Application.Current.Resources.Add(typeof(ContextMenu), st);
        }

        /// <summary>
        /// メニューアイテムのスタイルを作成する。
        /// </summary>
        private void CreateMenuItemStyle()
        {
            // Builds the implicit MenuItem style. The root Border holds a five-column Grid (icon,
            // check box, header, gesture text, submenu arrow) plus the submenu Popup. The triggers
            // below hide or recolour named parts by Role, IsCheckable, IsChecked, IsEnabled and
            // IsHighlighted.
            Style style = new Style(typeof(MenuItem));

            // ForegroundNormal
            style.Setters.Add(new Setter(Control.ForegroundProperty, this.FindResource(ResourceLoader.LookupString(38216)) as Brush));
            style.Setters.Add(new Setter(FrameworkElement.OverridesDefaultStyleProperty, true));

            // MenuItem.Template.ControlTemplate
            ControlTemplate menuItemTemplate = new ControlTemplate(typeof(MenuItem));

            // Templateルートノード
            FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border), ResourceLoader.LookupString(38178));
            borderFactory.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            borderFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            borderFactory.SetValue(Border.PaddingProperty, new Thickness(0, 0, 0, 2));
            borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(2));

            // Columns 0, 1, 3 and 4 carry SharedSizeGroup names, so inside a shared-size scope
            // each of them takes one common width across all items. Column 2, the header, takes
            // whatever width is left over (Star).
            FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid), ResourceLoader.LookupString(38296));

            // 列定義
            FrameworkElementFactory columnDefinition0 = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDefinition0.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            columnDefinition0.SetValue(DefinitionBase.SharedSizeGroupProperty, ResourceLoader.LookupString(38284));
            gridFactory.AppendChild(columnDefinition0);

            FrameworkElementFactory columnDefinition1 = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDefinition1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            columnDefinition1.SetValue(DefinitionBase.SharedSizeGroupProperty, ResourceLoader.LookupString(38006));
            gridFactory.AppendChild(columnDefinition1);

            FrameworkElementFactory columnDefinition2 = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDefinition2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));
            gridFactory.AppendChild(columnDefinition2);

            FrameworkElementFactory columnDefinition3 = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDefinition3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            columnDefinition3.SetValue(DefinitionBase.SharedSizeGroupProperty, ResourceLoader.LookupString(37988));
            gridFactory.AppendChild(columnDefinition3);

            FrameworkElementFactory columnDefinition4 = new FrameworkElementFactory(typeof(ColumnDefinition));
            // The arrow column is fixed at 8 pixels.
            columnDefinition4.SetValue(ColumnDefinition.WidthProperty, new GridLength(8, GridUnitType.Pixel));
            columnDefinition4.SetValue(DefinitionBase.SharedSizeGroupProperty, ResourceLoader.LookupString(37995));
            gridFactory.AppendChild(columnDefinition4);

            borderFactory.AppendChild(gridFactory);

            // Icon(ContentPresenter)
            FrameworkElementFactory iconFactory = new FrameworkElementFactory(typeof(ContentPresenter), ResourceLoader.LookupString(37980));
            iconFactory.SetValue(Grid.ColumnProperty, 0);
            iconFactory.SetValue(ContentPresenter.ContentSourceProperty, ResourceLoader.LookupString(37952));
            gridFactory.AppendChild(iconFactory);

            // Check(Border)
            FrameworkElementFactory checkFactory = new FrameworkElementFactory(typeof(Border), ResourceLoader.LookupString(37967));
            // The 13×13 check box sits in column 1. Triggers below address it by the name given to
            // the factory, so that name and the TargetName in those setters must come from the
            // same ResourceLoader lookup.
            checkFactory.SetValue(Grid.ColumnProperty, 1);
            checkFactory.SetValue(FrameworkElement.WidthProperty, 13d);
            checkFactory.SetValue(FrameworkElement.HeightProperty, 13d);
            checkFactory.SetValue(Control.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(37963)) as Brush);
            checkFactory.SetValue(Control.BorderBrushProperty, this.FindResource(ResourceLoader.LookupString(38156)) as Brush);
            checkFactory.SetValue(Control.BorderThicknessProperty, new Thickness(1));
            checkFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 5, 0));
            checkFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory checkMarkFactory = new FrameworkElementFactory(typeof(Polyline), ResourceLoader.LookupString(37948));
            // Three points drawn as a 3-pixel polyline form the tick inside the 13×13 box:
            // down-right from (2,5) to (5,8), then up to (10,2).
            checkMarkFactory.SetValue(Polyline.PointsProperty, new PointCollection(new Point[3] { new Point(2, 5), new Point(5, 8), new Point(10, 2) }));
            checkMarkFactory.SetValue(Shape.StrokeProperty, Brushes.RoyalBlue);
            checkMarkFactory.SetValue(Shape.StrokeThicknessProperty, 3.0);
            checkFactory.AppendChild(checkMarkFactory);
            gridFactory.AppendChild(checkFactory);

            // ヘッダー(ContentPresenter)
            var headerFactory = new FrameworkElementFactory(typeof(ContentPresenter), ResourceLoader.LookupString(37946));
            headerFactory.SetValue(Grid.ColumnProperty, 2);
            headerFactory.SetValue(ContentPresenter.ContentSourceProperty, ResourceLoader.LookupString(38308));
            // RecognizesAccessKey lets an underscore in the header text mark an access key.
            headerFactory.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
            headerFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            gridFactory.AppendChild(headerFactory);

            // InputGestureText(TextBlock)
            var gestureTextFactory = new FrameworkElementFactory(typeof(TextBlock), ResourceLoader.LookupString(37928));
            gestureTextFactory.SetValue(Grid.ColumnProperty, 3);
            gestureTextFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(10, 0, 2, 0));
            gestureTextFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            // Right-aligned text in column 3, bound to a property of the templated MenuItem whose
            // path is ResourceLoader text.
            gestureTextFactory.SetBinding(TextBlock.TextProperty, new Binding(ResourceLoader.LookupString(37904)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });
            gridFactory.AppendChild(gestureTextFactory);

            // サブメニュー開閉アイコン(Path)
            FrameworkElementFactory subMenuArrowFactory = new FrameworkElementFactory(typeof(Path), ResourceLoader.LookupString(37891));
            subMenuArrowFactory.SetValue(Grid.ColumnProperty, 4);
            subMenuArrowFactory.SetValue(Shape.FillProperty, this.FindResource(ResourceLoader.LookupString(38352)) as Brush);
            subMenuArrowFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            subMenuArrowFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // Geometry.Parse reads path markup from ResourceLoader. The role triggers below
            // collapse this arrow for TopLevelHeader, TopLevelItem and SubmenuItem, so it shows
            // only on SubmenuHeader items, which open a submenu.
            subMenuArrowFactory.SetValue(Path.DataProperty, Geometry.Parse(ResourceLoader.LookupString(37897)));
            gridFactory.AppendChild(subMenuArrowFactory);

            // サブメニューのPopup(Popup)
            FrameworkElementFactory subMenuPopupFactory = new FrameworkElementFactory(typeof(Popup), ResourceLoader.LookupString(38119));
            // No open animation, and a transparent popup window so that the rounded corners of the
            // border show without a rectangle behind them.
            subMenuPopupFactory.SetValue(Popup.PopupAnimationProperty, PopupAnimation.None);
            subMenuPopupFactory.SetValue(Popup.AllowsTransparencyProperty, true);
            // IsOpen follows a property of the templated MenuItem, named by ResourceLoader text,
            // so the item itself decides when the popup is open.
            subMenuPopupFactory.SetBinding(Popup.IsOpenProperty, new Binding(ResourceLoader.LookupString(38120)) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) });

            // サブメニューのコンテナ(Border)
            FrameworkElementFactory subMenuBorderFactory = new FrameworkElementFactory(typeof(Border), ResourceLoader.LookupString(38110));
            subMenuBorderFactory.SetValue(Border.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(38160)) as Brush);
            subMenuBorderFactory.SetValue(Border.BorderBrushProperty, this.FindResource(ResourceLoader.LookupString(38156)) as Brush);
            subMenuBorderFactory.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            subMenuBorderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(4));
            subMenuBorderFactory.SetValue(Border.PaddingProperty, new Thickness(2));

            FrameworkElementFactory subMenuScrollViewerFactory = new FrameworkElementFactory(typeof(ScrollViewer), ResourceLoader.LookupString(38372));
            subMenuScrollViewerFactory.SetValue(ScrollViewer.CanContentScrollProperty, true);
            subMenuScrollViewerFactory.SetValue(FrameworkElement.StyleProperty, this.FindResource(ResourceLoader.LookupString(38369)) as Style);

            // Same Border, ScrollViewer and StackPanel structure as the context menu, so submenu
            // items are hosted and scrolled the same way.
            FrameworkElementFactory subMenuItemsPresenterFactory = new FrameworkElementFactory(typeof(StackPanel));
            subMenuItemsPresenterFactory.SetValue(Panel.IsItemsHostProperty, true);
            subMenuScrollViewerFactory.AppendChild(subMenuItemsPresenterFactory);

            // ポップアップのパーツツリーの組み立て
            subMenuBorderFactory.AppendChild(subMenuScrollViewerFactory);
            subMenuPopupFactory.AppendChild(subMenuBorderFactory);
            gridFactory.AppendChild(subMenuPopupFactory);

            // The Border is the template root and the Popup sits inside its Grid, so by default
            // the popup is placed relative to this item.
            menuItemTemplate.VisualTree = borderFactory;

            // Enableがfalseの項目は文字をグレー色にする。
            Trigger disableTrigger;
            disableTrigger = new Trigger();
            disableTrigger.Property = UIElement.IsEnabledProperty;
            disableTrigger.Value = false;
            // A setter without TargetName acts on the templated MenuItem itself. Disabled items
            // therefore get the grey resource brush as Foreground, and the header inherits it.
            disableTrigger.Setters.Add(new Setter(Control.ForegroundProperty, this.FindResource(ResourceLoader.LookupString(38082)) as Brush));
            menuItemTemplate.Triggers.Add(disableTrigger);

            // チェック不可の項目はチェック枠を消す。
            Trigger iconTrigger;
            iconTrigger = new Trigger();
            iconTrigger.Property = MenuItem.IsCheckableProperty;
            iconTrigger.Value = false;
            // A setter with TargetName acts on the named template part. Non-checkable items
            // collapse the whole check box, so plain commands show no empty box.
            iconTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed, ResourceLoader.LookupString(37967)));
            menuItemTemplate.Triggers.Add(iconTrigger);

            // ハイライト状態
            Trigger highlightedTrigger;
            highlightedTrigger = new Trigger();
            highlightedTrigger.Property = MenuItem.IsHighlightedProperty;
            highlightedTrigger.Value = true;
            // Highlight paints the root Border's background. The Border starts transparent, so
            // only the hovered or keyboard-selected item is tinted.
            highlightedTrigger.Setters.Add(new Setter(Control.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(38078)) as Brush, ResourceLoader.LookupString(38178)));
            menuItemTemplate.Triggers.Add(highlightedTrigger);

            // 未チェックの項目はチェックマークを表示しない。
            Trigger checkedTrigger;
            checkedTrigger = new Trigger();
            checkedTrigger.Property = MenuItem.IsCheckedProperty;
            checkedTrigger.Value = false;
            // A checkable item that is unchecked keeps its empty box but hides the tick.
            checkedTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed, ResourceLoader.LookupString(37948)));
            menuItemTemplate.Triggers.Add(checkedTrigger);

            // 種別がトップレベルのメニューヘッダー
            Trigger topLevelHeaderTrigger;
            topLevelHeaderTrigger = new Trigger();
            topLevelHeaderTrigger.Property = MenuItem.RoleProperty;
            topLevelHeaderTrigger.Value = MenuItemRole.TopLevelHeader;
            topLevelHeaderTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed, ResourceLoader.LookupString(37891)));
            // Top-level headers open their popup below themselves. Submenu headers, in the next
            // trigger, open theirs to the right.
            topLevelHeaderTrigger.Setters.Add(new Setter(Popup.PlacementProperty, PlacementMode.Bottom, ResourceLoader.LookupString(38119)));
            menuItemTemplate.Triggers.Add(topLevelHeaderTrigger);

            // 種別がトップレベルアイテム
            Trigger topLevelItemTrigger;
            topLevelItemTrigger = new Trigger();
            topLevelItemTrigger.Property = MenuItem.RoleProperty;
            topLevelItemTrigger.Value = MenuItemRole.TopLevelItem;
            topLevelItemTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed, ResourceLoader.LookupString(37891)));
            menuItemTemplate.Triggers.Add(topLevelItemTrigger);

            // 種別がサブメニューヘッダー
            Trigger subMenuHeaderTrigger;
            subMenuHeaderTrigger = new Trigger();
            subMenuHeaderTrigger.Property = MenuItem.RoleProperty;
            subMenuHeaderTrigger.Value = MenuItemRole.SubmenuHeader;
            subMenuHeaderTrigger.Setters.Add(new Setter(Popup.PlacementProperty, PlacementMode.Right, ResourceLoader.LookupString(38119)));
            menuItemTemplate.Triggers.Add(subMenuHeaderTrigger);

            // 種別がサブメニューアイテム
            Trigger subMenuItemTrigger;
            subMenuItemTrigger = new Trigger();
            subMenuItemTrigger.Property = MenuItem.RoleProperty;
            subMenuItemTrigger.Value = MenuItemRole.SubmenuItem;
            subMenuItemTrigger.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Collapsed, ResourceLoader.LookupString(37891)));
            menuItemTemplate.Triggers.Add(subMenuItemTrigger);

            // チェック済みで無効状態
            var checkedDisabledTrigger = new MultiTrigger();
            // A MultiTrigger fires only when both conditions hold, so an item that is checked but
            // disabled gets a dimmed box, border and tick.
            checkedDisabledTrigger.Conditions.Add(new Condition(MenuItem.IsCheckedProperty, true));
            checkedDisabledTrigger.Conditions.Add(new Condition(UIElement.IsEnabledProperty, false));
            checkedDisabledTrigger.Setters.Add(new Setter(Control.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(38051)) as Brush, ResourceLoader.LookupString(37967)));
            checkedDisabledTrigger.Setters.Add(new Setter(Control.BorderBrushProperty, this.FindResource(ResourceLoader.LookupString(38350)) as Brush, ResourceLoader.LookupString(37967)));
            checkedDisabledTrigger.Setters.Add(new Setter(Shape.StrokeProperty, this.FindResource(ResourceLoader.LookupString(38082)) as Brush, ResourceLoader.LookupString(37948)));
            menuItemTemplate.Triggers.Add(checkedDisabledTrigger);

            style.Setters.Add(new Setter(Control.TemplateProperty, menuItemTemplate));

            // 作成したスタイルをリソースに追加
            Application.Current.Resources.Add(typeof(MenuItem), style);
        }

        /// <summary>
        /// スクロールビューワのスタイルを作成する。
        /// </summary>
        private void CreateScrollViewerStyle()
        {
            // Builds a ScrollViewer style stored under a string key rather than as an implicit
            // style, so only the templates that fetch it by that key use it. Its template is a 2×2
            // Grid: content at (0,0), the vertical bar in column 1, the horizontal bar in row 1.
            Style style = new Style(typeof(ScrollViewer));
            // Horizontal scrolling is hidden, and the vertical bar appears only when the content
            // overflows. Each bar's Visibility is also bound to the ScrollViewer below.
            style.Setters.Add(new Setter(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden));
            style.Setters.Add(new Setter(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto));
            FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));

            FrameworkElementFactory columnDefinitionStar = new FrameworkElementFactory(typeof(ColumnDefinition));
            columnDefinitionStar.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star)); // 内容
            gridFactory.AppendChild(columnDefinitionStar);

            FrameworkElementFactory columnDefinitionAuto = new FrameworkElementFactory(typeof(ColumnDefinition)); // スクロールバー
            columnDefinitionAuto.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Auto));
            gridFactory.AppendChild(columnDefinitionAuto);

            FrameworkElementFactory rowDefinitionStar = new FrameworkElementFactory(typeof(RowDefinition)); // 内容
            rowDefinitionStar.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));
            gridFactory.AppendChild(rowDefinitionStar);

            FrameworkElementFactory rowDefinitionAuto = new FrameworkElementFactory(typeof(RowDefinition)); // スクロールバー
            rowDefinitionAuto.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Auto));
            gridFactory.AppendChild(rowDefinitionAuto);

            // A ScrollViewer template needs a ScrollContentPresenter to show the scrolled content.
            FrameworkElementFactory scrollContentPresenterFactory = new FrameworkElementFactory(typeof(ScrollContentPresenter));
            scrollContentPresenterFactory.SetValue(Grid.RowProperty, 0);
            scrollContentPresenterFactory.SetValue(Grid.ColumnProperty, 0);
            gridFactory.AppendChild(scrollContentPresenterFactory);

            FrameworkElementFactory verticalScrollBarFactory = new FrameworkElementFactory(typeof(ScrollBar), ResourceLoader.LookupString(38744));
            verticalScrollBarFactory.SetValue(Grid.ColumnProperty, 1);
            verticalScrollBarFactory.SetValue(ScrollBar.OrientationProperty, Orientation.Vertical);
            // Value, Maximum, ViewportSize and Visibility come from the templated ScrollViewer
            // through one-way bindings, with property names from ResourceLoader. The bindings only
            // carry values from the ScrollViewer to the bar.
            verticalScrollBarFactory.SetBinding(RangeBase.ValueProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38705)));
            verticalScrollBarFactory.SetBinding(RangeBase.MaximumProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38694)));
            verticalScrollBarFactory.SetBinding(ScrollBar.ViewportSizeProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38673)));
            verticalScrollBarFactory.SetBinding(UIElement.VisibilityProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38662)));
            gridFactory.AppendChild(verticalScrollBarFactory);

            FrameworkElementFactory horizontalScrollBarFactory = new FrameworkElementFactory(typeof(ScrollBar), ResourceLoader.LookupString(38882));
            horizontalScrollBarFactory.SetValue(Grid.RowProperty, 1);
            horizontalScrollBarFactory.SetValue(ScrollBar.OrientationProperty, Orientation.Horizontal);
            horizontalScrollBarFactory.SetBinding(RangeBase.ValueProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38853)));
            horizontalScrollBarFactory.SetBinding(RangeBase.MaximumProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38836)));
            horizontalScrollBarFactory.SetBinding(ScrollBar.ViewportSizeProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38820)));
            horizontalScrollBarFactory.SetBinding(UIElement.VisibilityProperty, this.ConstructFromTemplatedParent(ResourceLoader.LookupString(38826)));
            gridFactory.AppendChild(horizontalScrollBarFactory);

            ControlTemplate controlTemplate = new ControlTemplate(typeof(ScrollViewer));
            controlTemplate.VisualTree = gridFactory;
            style.Setters.Add(new Setter(Control.TemplateProperty, controlTemplate));

            // 作成したスタイルをリソースに追加
            Application.Current.Resources.Add(ResourceLoader.LookupString(38369), style);
        }

        /// <summary>
        /// テンプレートの親を参照する一方向のバインディングを作成する。
        /// </summary>
        private Binding ConstructFromTemplatedParent(string property)
        {
            // The path names a property of the templated parent. RelativeSource.TemplatedParent
            // resolves only inside a control template, as used in CreateScrollViewerStyle.
            Binding binding = new Binding(property);
            binding.Mode = BindingMode.OneWay;
            binding.RelativeSource = RelativeSource.TemplatedParent;
            return binding;
        }

        /// <summary>
        /// メニューの区分線スタイルを作成する。
        /// </summary>
        private void CreateMenuItemSeparatorStyle()
        {
            // Menu separators become a 1-pixel Canvas filled with a resource brush, with 2 pixels
            // above and below. Storing the style under MenuItem.SeparatorStyleKey makes WPF apply
            // it to Separators placed among menu items, such as those added in
            // OnContextMenuOpened.
            Style style = new Style(typeof(Separator));
            style.Setters.Add(new Setter(UIElement.SnapsToDevicePixelsProperty, true));
            style.Setters.Add(new Setter(FrameworkElement.HeightProperty, 1d));
            style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(0, 2, 0, 2)));
            FrameworkElementFactory canvasFactory = new FrameworkElementFactory(typeof(Canvas));
            canvasFactory.SetValue(Control.BackgroundProperty, this.FindResource(ResourceLoader.LookupString(38512)) as Brush);
            canvasFactory.SetValue(UIElement.SnapsToDevicePixelsProperty, true);
            ControlTemplate controlTemplate = new ControlTemplate(typeof(Separator));
            controlTemplate.VisualTree = canvasFactory;
            style.Setters.Add(new Setter(Control.TemplateProperty, controlTemplate));
            Application.Current.Resources.Add(MenuItem.SeparatorStyleKey, style);
        }

        /// <summary>
        /// 仮想キーとマウスホイールの取得の設定を行う。
        /// </summary>
        private void SetupHooks()
        {
            // The handles are static, so a hook is installed only when none exists yet.
            // OnDeactivated calls this method, and ReleaseHooks undoes it on activation or close.
            // A thread id of 0 makes the low-level hooks watch input for the whole desktop.
            if (IntPtr.Zero == hookVkeyCapture)
            {
                // The delegate is kept in a field so the garbage collector does not reclaim it
                // while native code still holds a pointer to it.
                this.keyboardCallbackProc = new NativeMethods.HookProcedure(this.KeyboardHookProc);
                // A low-level hook needs a module handle; here it is the handle looked up by the
                // name of the process's main module.
                hookVkeyCapture = NativeMethods.SetWindowsHookEx(WhKeyboardLowLevel, this.keyboardCallbackProc, global::ModuleHandle.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0u);
            }

            if (IntPtr.Zero == hookMouseWheel)
            {
                this.mouseCallbackProc = new NativeMethods.HookProcedure(this.MouseHookProc);
                hookMouseWheel = NativeMethods.SetWindowsHookEx(WhMouseLowLevel, this.mouseCallbackProc, global::ModuleHandle.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0u);
            }
        }

        /// <summary>
        /// 仮想キーとマウスホイールの取得の設定を解除する。
        /// </summary>
        private void ReleaseHooks()
        {
            // A handle is cleared only when UnhookWindowsHookEx succeeds. On failure it stays set,
            // so SetupHooks will not install a second hook over it.
            if (IntPtr.Zero != hookVkeyCapture && NativeMethods.UnhookWindowsHookEx(hookVkeyCapture))
            {
                hookVkeyCapture = IntPtr.Zero;
            }

            if (IntPtr.Zero != hookMouseWheel && NativeMethods.UnhookWindowsHookEx(hookMouseWheel))
            {
                hookMouseWheel = IntPtr.Zero;
            }
        }

        /// <summary>
        /// マウスホイールの動きを処理する。
        /// </summary>
        private IntPtr MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Called for each mouse event on the desktop while the hook is installed. lParam is
            // read as MouseHookData before nCode is checked.
            MouseHookData mouseInfo = Marshal.PtrToStructure<MouseHookData>(lParam);
            // An nCode of 0 means the event may be processed. Any other code is passed straight to
            // the next hook.
            if (0 == nCode)
            {
                NativeMethods.PhysicalToLogicalPoint(mouseInfo.Point);
                // The window rectangle in WPF units is compared with the hook's point. Only wheel
                // messages inside the rectangle go further.
                Rect windowRect = new Rect(this.Left, this.Top, this.ActualWidth, this.ActualHeight);
                Point hookPoint = new Point(mouseInfo.Point.X, mouseInfo.Point.Y);
                if (windowRect.Contains(hookPoint) && WmMouseWheel == wParam.ToInt32())
                {
                    Point mousePoint = Mouse.GetPosition(this);
                    // A second check by hit test at the current mouse position: the wheel is taken
                    // only when the element under the pointer is timeText itself.
                    HitTestResult hit = VisualTreeHelper.HitTest(this, mousePoint);
                    if ((null != hit) && (this.timeText == hit.VisualHit))
                    {
                        // The wheel delta is in the high 16 bits of MouseData. Casting to int and
                        // shifting right by 16 keeps the sign, so one notch up gives 120 and one
                        // down gives −120. OnTimeMouseWheel uses only the sign.
                        this.OnTimeMouseWheel(null, new MouseWheelEventArgs(Mouse.PrimaryDevice, (int)mouseInfo.Time, (int)mouseInfo.MouseData >> 16));
                        // With WheelHook on, scrolling over the inactive window also raises it.
                        // Once the window is active, OnActivated releases the hooks.
                        if (Settings.WheelHook && !this.IsActive)
                        {
                            this.BringToFront();
                        }

                        // Returning a non-zero value swallows the wheel message, so the window
                        // underneath does not scroll as well.
                        return this.resultHandled;
                    }
                }
            }

            // Every other event is handed on to the next hook unchanged.
            return NativeMethods.CallNextHookEx(hookMouseWheel, nCode, wParam, lParam);
        }

        /// <summary>
        /// キーコードを処理する。
        /// </summary>
        private IntPtr KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            KeyboardHookData keyInfo = Marshal.PtrToStructure<KeyboardHookData>(lParam);
            // Only key-up events with nCode 0 are examined. Key-downs and other codes pass
            // through.
            if (0 == nCode && WmKeyUp == wParam.ToInt32())
            {
                // Counts Ctrl releases (left or right) that follow one another within the system
                // double-click time; the third one brings the window to the front. Example with a
                // 500 ms double-click time: releases at 0, 300 and 650 ms give counts 1, 2 and 3,
                // since each gap from the previous release is under 500 ms.
                if (Settings.ControlKeyHook && ((VkLeftControl == keyInfo.VkCode) || (VkRightControl == keyInfo.VkCode)))
                {
                    if (DateTime.Now < this.lastClick + this.doubleClickSpan)
                    {
                        this.countControlKey++;
                        this.lastClick = DateTime.Now;

                        // After the third release the counter and timestamp are cleared. A fourth
                        // quick release then fails the time test and starts a new count at 1
                        // instead of firing again.
                        if (3 <= this.countControlKey)
                        {
                            this.lastClick = DateTime.MinValue;
                            this.countControlKey = 0;
                            if (!this.IsActive)
                            {
                                this.BringToFront();
                            }
                        }
                    }
                    else
                    {
                        // The first Ctrl release, or one that comes after too long a gap, starts a
                        // new count.
                        this.countControlKey = 1;
                        this.lastClick = DateTime.Now;
                    }
                }
                else
                {
                    // Any other key release, or a Ctrl release while ControlKeyHook is off, breaks
                    // the sequence.
                    this.countControlKey = 0;
                    this.lastClick = DateTime.MinValue;
                }
            }

            // The key is never swallowed. Each event reaches the next hook and the focused
            // application.
            return NativeMethods.CallNextHookEx(hookVkeyCapture, nCode, wParam, lParam);
        }

        /// <summary>
        /// ウィンドウを閉じる前の処理を行う。
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // The hooks are released first so no global hook outlives the window. The media player
            // is closed, which stops any alarm sound, and the window hides while shutdown
            // proceeds.
            this.ReleaseHooks();
            this.mediaPlayer.Close();
            this.Hide();
        }

        /// <summary>
        /// ウィンドウの読み込み完了時に初期化する。
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Initialize runs here rather than in the constructor because JudgeThisScreenInfo
            // needs a window handle and the named elements must be loaded.
            this.Initialize();
        }

        /// <summary>
        /// 最小化ボタンを処理する。
        /// </summary>
        private void OnMinimizeClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 最大化ボタンを処理する。
        /// </summary>
        private void OnMaximizeClick(object sender, RoutedEventArgs e)
        {
            if (WindowState.Maximized == this.WindowState)
            {
                this.WindowState = WindowState.Normal;
                return;
            }

            this.WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// 閉じるボタンを処理する。
        /// </summary>
        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            // The close button exits through CloseApplication, which saves the settings, instead
            // of only closing the window.
            this.CloseApplication(null, null);
        }

        /// <summary>
        /// ディスプレイ設定の変更を処理する。
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            this.JudgeThisScreenInfo();
        }

        /// <summary>
        /// マウスホイールで時間を増減する。
        /// </summary>
        private void OnTimeMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only the sign of the wheel delta matters: each event moves by one unit of wheelUnit,
            // whatever its size. With no unit (pointer not over the time), the delta is zero.
            TimeSpan delta;
            switch (this.wheelUnit)
            {
                case WheelUnit.Hours:
                    delta = (e.Delta < 0) ? new TimeSpan(-1, 0, 0) : new TimeSpan(1, 0, 0);
                    break;
                case WheelUnit.Minutes:
                    delta = (e.Delta < 0) ? new TimeSpan(0, -1, 0) : new TimeSpan(0, 1, 0);
                    break;
                case WheelUnit.Seconds:
                    delta = (e.Delta < 0) ? new TimeSpan(0, 0, -1) : new TimeSpan(0, 0, 1);
                    break;
                default:
                    delta = TimeSpan.Zero;
                    break;
            }

            // In Alarm the setting is zeroed and then set to one unit, so a wheel-up over the
            // minutes during an alarm leaves a stopped 0:01:00. Running and Paused shift the end
            // time, and Stopped changes the setting. Entry ignores the wheel.
            switch (this.state)
            {
                case TimerState.Alarm:
                    this.ResetTimerWith(TimeSpan.Zero);
                    this.AddSetting(delta);
                    break;
                case TimerState.Paused:
                case TimerState.Running:
                    this.AddRunning(delta);
                    break;
                case TimerState.Stopped:
                    this.AddSetting(delta);
                    break;
            }
        }

        /// <summary>
        /// マウスが時刻表示から離れたときの処理を行う。
        /// </summary>
        private void OnTimeMouseLeave(object sender, MouseEventArgs e)
        {
            // Clearing the flag makes the next display tick set wheelUnit to None and, unless the
            // timer is running or alarming, stop displayTimer.
            this.isMouseOverTime = false;
        }

        /// <summary>
        /// マウスが時刻表示に入ったときの処理を行う。
        /// </summary>
        private void OnTimeMouseEnter(object sender, MouseEventArgs e)
        {
            // Starting displayTimer while the pointer hovers keeps JudgeWheelUnit and the field
            // highlight in ShowTime current even when stopped or paused. OnDisplayTimerTick keeps
            // the timer running until the pointer leaves.
            this.isMouseOverTime = true;
            this.displayTimer.Start();
        }

        /// <summary>
        /// プリセットボタンを処理する。
        /// </summary>
        private void OnPresetClick(object sender, RoutedEventArgs e)
        {
            // The Preset comes from the button's Tag, set in CreatePresetButtons. Subtract and Add
            // act only when stopped, paused or running; during Alarm or Entry they do nothing.
            Button button = sender as Button;
            Preset preset = button.Tag as Preset;
            switch (preset.Kind)
            {
                case PresetKind.Subtract:
                    switch (this.state)
                    {
                        case TimerState.Stopped:
                            this.AddSetting(-preset.Time);
                            break;
                        case TimerState.Paused:
                        case TimerState.Running:
                            this.AddRunning(-preset.Time);
                            break;
                    }

                    break;
                case PresetKind.Add:
                    switch (this.state)
                    {
                        case TimerState.Stopped:
                            this.AddSetting(preset.Time);
                            break;
                        case TimerState.Paused:
                        case TimerState.Running:
                            this.AddRunning(preset.Time);
                            break;
                    }

                    break;
                case PresetKind.Set:
                    // Set replaces the duration and starts the timer when stopped or alarming.
                    // When running or paused it keeps the elapsed time (see SetTimer).
                    this.SetTimer(preset.Time, true);
                    break;
                case PresetKind.Exit:
                    this.CloseApplication(null, null);
                    break;
                case PresetKind.Reset:
                    // Reset does nothing when already Stopped or in Entry.
                    switch (this.state)
                    {
                        case TimerState.Alarm:
                        case TimerState.Paused:
                        case TimerState.Running:
                            this.ResetTimer(true);
                            break;
                    }

                    break;
                case PresetKind.StartPause:
                    this.ToggleTimer();
                    break;
                case PresetKind.Menu:
                    this.ShowContextMenu();
                    break;
            }
        }

        /// <summary>
        /// 状態に応じてタイマーの開始・一時停止・再開・リセットを切り替える。
        /// </summary>
        private void ToggleTimer()
        {
            // Used by Space, F5 and the StartPause preset. Alarm resets, Stopped starts only with
            // a non-zero setting, Paused resumes and Running pauses. Entry does nothing.
            switch (this.state)
            {
                case TimerState.Alarm:
                    this.ResetTimer(true);
                    break;
                case TimerState.Stopped:
                    if (TimeSpan.Zero < this.spanSetting)
                    {
                        this.StartTimer();
                    }

                    break;
                case TimerState.Paused:
                    this.ResumeTimer();
                    break;
                case TimerState.Running:
                    this.PauseTimer();
                    break;
            }
        }

        /// <summary>
        /// 通知アイコンのクリックを処理する。
        /// </summary>
        private void NotifyIconMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // A left click shows the window, which also hides the tray icon. A right click
            // activates the window before opening the context menu at the pointer.
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    this.ShowWindow();
                    break;
                case System.Windows.Forms.MouseButtons.Right:
                    this.Activate();
                    this.ShowContextMenu();
                    break;
            }
        }

        /// <summary>
        /// サウンドの再生終了を処理する。
        /// </summary>
        private void OnMediaEnded(object sender, EventArgs e)
        {
            // The timer ends here only when a sound was played. When none was played, EndTimer
            // closes at once instead.
            if (0 < AppConfig.StartSeconds && AppConfig.AutoStart && AppConfig.ExitAfterAlarm)
            {
                this.CloseApplication(null, null);
            }
        }

        /// <summary>
        /// 初期化する。
        /// </summary>
        private void Initialize()
        {
            // The window icon is decoded from a resource stream embedded in this assembly.
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            this.Icon = BitmapFrame.Create(assembly.GetManifestResourceStream(ResourceLoader.LookupString(37278)));

            // The title joins name, version and bitness with a separator from ResourceLoader.
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one. The window draws its own
            // title row, so the text is copied into titleText.
            this.Title = string.Concat(this.appName, ResourceLoader.LookupString(36979), this.versionText, ResourceLoader.LookupString(36979), (8 == IntPtr.Size) ? this.bit64Text : this.bit32Text);
            this.titleText.Text = this.Title;

            // The intervals are set once here. doubleClickTimer uses the system double-click time,
            // so a second title-bar click counts only while that timer runs.
            this.displayTimer.Interval = this.displayInterval;
            this.doubleClickTimer.Interval = this.doubleClickSpan;
            this.blinkTimer.Interval = this.blinkInterval;

            // The tray icon is set up here but stays hidden until HideWindow. UpdateClockColor
            // later swaps its text and icon for each state.
            this.notifyIcon.Text = this.appName;
            this.notifyIcon.Icon = MxApplication.Properties.Resources.AppIcon;
            this.notifyIcon.MouseClick += this.NotifyIconMouseClick;

            this.AttachEvents();
            // Settings must be loaded before the steps below read the bar visibility, bounds, font
            // and last duration from it.
            Settings.Load();
            // LoadPresets must come before ApplyPresetBarVisibility, which reads
            // presetList.ButtonHeight.
            this.LoadPresets();
            this.CreatePresetButtons();
            // The preset file is written only when it does not exist yet. The defaults built in
            // LoadPresets thus become an editable file, and an existing file is never
            // overwritten.
            this.SavePresets();
            // thisScreen must be known before its size selects the saved bounds.
            this.JudgeThisScreenInfo();

            // The bounds are looked up by the current screen's width and height, so a different
            // resolution can have its own saved window placement.
            WindowBounds bounds = Settings.ScreenLayout.GetBounds(this.thisScreen.Bounds.Width, this.thisScreen.Bounds.Height);

            this.ApplyTitleBarVisibility();
            this.ApplyPresetBarVisibility();

            // Left and Top are clamped to the range 0 to the screen size. On a 1920×1080 screen a
            // saved Left of 2500 becomes 1920 and a Top of −40 becomes 0. Width and height are
            // used unchanged.
            this.Left = Math.Max(0, Math.Min(this.thisScreen.Bounds.Width, bounds.Left));
            this.Top = Math.Max(0, Math.Min(this.thisScreen.Bounds.Height, bounds.Top));
            this.Width = bounds.Width;
            this.Height = bounds.Height;

            this.timeText.FontFamily = Settings.FontFamily;

            // A positive start time from AppConfig wins over the duration saved at the last exit;
            // StartSeconds 90, for example, gives 0:01:30. The state is Stopped here, so
            // UpdateRestTime shows spanSetting.
            this.spanSetting = (0 < AppConfig.StartSeconds) ? new TimeSpan(0, 0, AppConfig.StartSeconds) : Settings.LastTime;
            this.UpdateRestTime();
            // The sound list is resolved now so that the sound menu and the first alarm can use
            // it.
            this.UpdateSoundFiles();

            // IsValidTimeText, ApplyTimeText, OnPaste and OnDrop match against these strings, so
            // typed, pasted or dropped times depend on Initialize having run.
            this.patternAnyTime = string.Concat(new string[] { ResourceLoader.LookupString(36989), this.hmsPatternBody, ResourceLoader.LookupString(36990), this.msPatternBody, ResourceLoader.LookupString(36990), this.secondsPatternBody, ResourceLoader.LookupString(36984) });
            this.patternHms = string.Concat(ResourceLoader.LookupString(36965), this.hmsPatternBody, ResourceLoader.LookupString(36967));
            this.patternMs = string.Concat(ResourceLoader.LookupString(36965), this.msPatternBody, ResourceLoader.LookupString(36967));
            this.patternSeconds = string.Concat(ResourceLoader.LookupString(36965), this.secondsPatternBody, ResourceLoader.LookupString(36967));

            // From here on, OnLocationChanged and OnRenderSizeChanged save the window bounds.
            // Setting the flag only after placing the window keeps the interim positions above
            // from overwriting the saved bounds.
            this.initialized = true;

            // Minimizing and hiding the taskbar button come last, after the bounds are fixed.
            if (AppConfig.StartMinimized)
            {
                this.WindowState = WindowState.Minimized;
            }

            if (AppConfig.HideTaskbarButton)
            {
                this.ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// イベントハンドラを登録する。
        /// </summary>
        private void AttachEvents()
        {
            // Wires the title buttons, the four dispatcher timers, the time display, the context
            // menu and the media player to their handlers. The same contextMenu object is reused,
            // so its Opened and Closed handlers rebuild and clear its items each time.
            this.closeButton.Click += this.OnCloseClick;
            this.maximizeButton.Click += this.OnMaximizeClick;
            this.minimizeButton.Click += this.OnMinimizeClick;
            this.displayTimer.Tick += this.OnDisplayTimerTick;
            this.doubleClickTimer.Tick += this.OnDoubleClickTimerTick;
            this.inputTimer.Tick += this.OnInputTimerTick;
            this.blinkTimer.Tick += this.OnBlinkTimerTick;
            this.timeText.MouseWheel += this.OnTimeMouseWheel;
            this.timeText.MouseLeave += this.OnTimeMouseLeave;
            this.timeText.MouseEnter += this.OnTimeMouseEnter;
            this.contextMenu.Closed += this.OnContextMenuClosed;
            this.contextMenu.Opened += this.OnContextMenuOpened;
            this.mediaPlayer.MediaEnded += this.OnMediaEnded;
        }

        /// <summary>
        /// タイマーの計測を開始する。
        /// </summary>
        private void StartTimer()
        {
            // Sets Running and fixes the end from the current clock. With a 5:00 setting started
            // at time T, dtEnd is T + 5:00, and each display tick derives the remaining time from
            // it.
            this.state = TimerState.Running;
            this.dtStart = DateTime.Now;
            this.dtEnd = this.dtStart.Add(this.spanSetting);
            this.UpdateClockColor();
            this.BeginVisualUpdate();
            // HideOnStart hides the window and shows the tray icon. At the alarm, ShowOnAlarm can
            // bring the window back.
            if (Settings.HideOnStart)
            {
                this.HideWindow();
            }
        }

        /// <summary>
        /// タイマーを一時停止する。
        /// </summary>
        private void PauseTimer()
        {
            // Only the state changes. spanRest keeps the value from the last running tick and
            // dtEnd is left as it was; ResumeTimer rebuilds both times from spanRest.
            this.state = TimerState.Paused;
            this.UpdateClockColor();
        }

        /// <summary>
        /// 一時停止したタイマーを再開する。
        /// </summary>
        private void ResumeTimer()
        {
            this.state = TimerState.Running;
            // The new end is now plus the paused remainder, and dtStart is derived from it so that
            // dtEnd = dtStart + spanSetting holds again for AddRunning and SetTimer. Example: with
            // a 5:00 setting and 2:00 left when paused, dtEnd = now + 2:00 and dtStart = now −
            // 3:00.
            this.dtEnd = DateTime.Now.Add(this.spanRest);
            this.dtStart = this.dtEnd - this.spanSetting;
            this.UpdateClockColor();
            this.BeginVisualUpdate();
        }

        /// <summary>
        /// タイマーを停止状態に戻す。
        /// </summary>
        /// <param name="manual">利用者の操作によるリセットか否か。</param>
        private void ResetTimer(bool manual)
        {
            // Returns to Stopped and shows spanSetting. Only automatic resets (manual false, from
            // EndTimer, the wheel in Alarm or a long overrun) restart when Repeat is on; resets by
            // the user never restart.
            this.state = TimerState.Stopped;
            this.UpdateRestTime();
            this.UpdateClockColor();
            if (!manual && Settings.Repeat)
            {
                this.StartTimer();
            }
        }

        /// <summary>
        /// 設定時間を変更してタイマーを停止状態に戻す。
        /// </summary>
        private void ResetTimerWith(TimeSpan span)
        {
            // Replaces the setting and resets as an automatic reset, so Repeat may start the new
            // duration at once.
            this.spanSetting = span;
            this.ResetTimer(false);
        }

        /// <summary>
        /// 時間切れの処理を行う。
        /// </summary>
        private void EndTimer()
        {
            // Called from OnDisplayTimerTick once the remaining time reaches zero. The state turns
            // Alarm before the sound and window steps. Whether a sound played decides which path
            // may close the application.
            this.state = TimerState.Alarm;
            this.UpdateClockColor();
            bool played = this.PlaySound();
            // Setting Topmost on, activating and setting it off again lifts the window above
            // others without leaving it always on top.
            if (Settings.ShowOnAlarm)
            {
                this.ShowWindow();
                this.Topmost = true;
                this.Activate();
                this.Topmost = false;
            }

            // notifyIcon.Visible is true only while HideWindow has hidden the window. The balloon
            // therefore appears only when the window is not shown and ShowOnAlarm has not just
            // shown it.
            if (this.notifyIcon.Visible && Settings.BalloonOnAlarm)
            {
                this.ShowBalloonTip();
            }

            // With ResetOnAlarm or Repeat the Alarm state ends at once. ResetTimer(false) returns
            // to Stopped and, with Repeat, starts the same duration again, while the sound keeps
            // playing.
            if (Settings.ResetOnAlarm || Settings.Repeat)
            {
                this.ResetTimer(false);
            }

            // When no sound was played, the program exits here. Otherwise it waits for the end of
            // the sound in OnMediaEnded.
            if (0 < AppConfig.StartSeconds && AppConfig.AutoStart && AppConfig.ExitAfterAlarm && !played)
            {
                this.CloseApplication(null, null);
            }

            // Programs start last, after the sound, window and exit steps.
            this.RunPrograms();
        }

        /// <summary>
        /// 設定時間を変更する。
        /// </summary>
        /// <param name="span">新しい設定時間。</param>
        /// <param name="start">停止中であれば開始するか否か。</param>
        private void SetTimer(TimeSpan span, bool start)
        {
            // Alarm and Stopped take the new duration directly; Alarm stays Alarm unless start is
            // true. Paused shifts the remainder by the change: a 5:00 setting with 2:00 left, set
            // to 10:00, gives 7:00 left. Running keeps dtStart and so the elapsed time: started at
            // 5:00 with 1:00 gone, set to 3:00, gives 2:00 left. Entry ignores the call.
            switch (this.state)
            {
                case TimerState.Alarm:
                case TimerState.Stopped:
                    this.spanSetting = span;
                    if (start)
                    {
                        this.StartTimer();
                    }

                    break;
                case TimerState.Paused:
                    TimeSpan difference = span - this.spanSetting;
                    this.spanRest += difference;
                    this.spanSetting = span;
                    this.UpdateRestTime();
                    break;
                case TimerState.Running:
                    this.spanSetting = span;
                    this.dtEnd = this.dtStart + this.spanSetting;
                    break;
            }
        }

        /// <summary>
        /// 停止中の設定時間を増減する。
        /// </summary>
        private void AddSetting(TimeSpan delta)
        {
            // Adds to the setting and clamps it between 0 and 99:59:59, so 0:00:10 minus 15 s
            // gives 0:00:00 rather than a negative time. ResetTimer(true) then leaves the state
            // Stopped and shows the result.
            this.spanSetting += delta;
            if (this.spanSetting < TimeSpan.Zero)
            {
                this.spanSetting = TimeSpan.Zero;
            }

            this.LimitMaximum(ref this.spanSetting);
            this.ResetTimer(true);
        }

        /// <summary>
        /// 時間を最大値以下に制限する。
        /// </summary>
        private void LimitMaximum(ref TimeSpan span)
        {
            // Clamps only from above; callers clamp negative values themselves.
            if (this.maxHms < span)
            {
                span = this.maxHms;
            }
        }

        /// <summary>
        /// 開始時刻を表示できる範囲に制限する。
        /// </summary>
        private void LimitStartTime()
        {
            // Keeps the end time dtStart + spanSetting no later than now plus the display maximum,
            // so the remaining time never exceeds what can be shown. The three maxima are all
            // 359,999 seconds (99:59:59, 5999:59 and 359999), so each branch applies the same
            // bound. Example: with 99:50:00 left, adding 15:00 would put the end 100:05:00 ahead,
            // so dtStart is pulled back until exactly 99:59:59 remains.
            DateTime now = DateTime.Now;
            switch (Settings.DisplayType)
            {
                case MxApplication.eDisplayType.HMS:
                    if (now + this.maxHms < this.dtStart + this.spanSetting)
                    {
                        this.dtStart = now + this.maxHms - this.spanSetting;
                    }

                    break;
                case MxApplication.eDisplayType.MS:
                    if (now + this.maxMs < this.dtStart + this.spanSetting)
                    {
                        this.dtStart = now + this.maxMs - this.spanSetting;
                    }

                    break;
                case MxApplication.eDisplayType.S:
                    if (now + this.maxS < this.dtStart + this.spanSetting)
                    {
                        this.dtStart = now + this.maxS - this.spanSetting;
                    }

                    break;
            }
        }

        /// <summary>
        /// 動作中・一時停止中の残り時間を増減する。
        /// </summary>
        private void AddRunning(TimeSpan delta)
        {
            // Moving dtStart moves dtEnd by the same amount, so +15 s adds 15 s. While running,
            // the next tick recomputes spanRest from dtEnd. Subtracting more than remains puts
            // dtEnd in the past and the next tick raises the alarm: 10 s left minus 15 s gives an
            // alarm already 5 s overdue, shown if CountOverrun is on. While paused, spanRest is
            // changed directly and clamped to 0..99:59:59, since ResumeTimer rebuilds the times
            // from it.
            this.dtStart += delta;
            this.LimitStartTime();
            this.dtEnd = this.dtStart + this.spanSetting;
            if (TimerState.Paused == this.state)
            {
                this.spanRest += delta;
                if (this.spanRest < TimeSpan.Zero)
                {
                    this.spanRest = TimeSpan.Zero;
                }

                this.LimitMaximum(ref this.spanRest);
                this.UpdateRestTime();
            }
        }

        /// <summary>
        /// 秒単位で時間を増やす。
        /// </summary>
        private void IncreaseSeconds(int seconds)
        {
            // Arrow and page keys change the setting when stopped and the remaining time when
            // running or paused. In Alarm and Entry they do nothing.
            switch (this.state)
            {
                case TimerState.Stopped:
                    this.AddSetting(new TimeSpan(0, 0, seconds));
                    break;
                case TimerState.Paused:
                case TimerState.Running:
                    this.AddRunning(new TimeSpan(0, 0, seconds));
                    break;
            }
        }

        /// <summary>
        /// 秒単位で時間を減らす。
        /// </summary>
        private void DecreaseSeconds(int seconds)
        {
            // Mirror of IncreaseSeconds with a negative span. AddSetting and AddRunning clamp the
            // result at zero.
            switch (this.state)
            {
                case TimerState.Stopped:
                    this.AddSetting(new TimeSpan(0, 0, -seconds));
                    break;
                case TimerState.Paused:
                case TimerState.Running:
                    this.AddRunning(new TimeSpan(0, 0, -seconds));
                    break;
            }
        }

        /// <summary>
        /// 停止中の設定時間の秒を切り捨てる。
        /// </summary>
        private void TruncateSeconds()
        {
            // Only a stopped setting loses its seconds: 5:42 becomes 5:00, and Days are kept, so
            // 26:10:30 becomes 26:10:00. In other states only the display is refreshed.
            if (TimerState.Stopped == this.state)
            {
                this.spanSetting = new TimeSpan(this.spanSetting.Days, this.spanSetting.Hours, this.spanSetting.Minutes, 0);
            }

            this.UpdateRestTime();
        }

        /// <summary>
        /// 現在のスクリーンを特定する。
        /// </summary>
        private void JudgeThisScreenInfo()
        {
            // Screen.FromHandle returns the monitor that holds the largest part of the window. The
            // handle is taken from the application's main window.
            WindowInteropHelper interopHelper = new WindowInteropHelper(Application.Current.MainWindow);
            this.thisScreen = System.Windows.Forms.Screen.FromHandle(interopHelper.Handle);
        }

        /// <summary>
        /// マウス位置からホイール操作の単位を判定する。
        /// </summary>
        private void JudgeWheelUnit()
        {
            // The pointer's horizontal fraction across the time display picks the unit. HMS splits
            // at 0.33 and 0.66: x = 120 on a 300-pixel-wide text gives 0.4, so minutes. MS splits
            // at half, and S always uses seconds. An unknown display type leaves the unit as it
            // was, and a pointer outside the text gives None.
            if (this.isMouseOverTime)
            {
                double ratio = Mouse.GetPosition(this.timeText).X / this.timeText.ActualWidth;
                switch (Settings.DisplayType)
                {
                    case MxApplication.eDisplayType.HMS:
                        if (ratio < 0.33)
                        {
                            this.wheelUnit = WheelUnit.Hours;
                        }
                        else if (0.33 <= ratio && ratio < 0.66)
                        {
                            this.wheelUnit = WheelUnit.Minutes;
                        }
                        else
                        {
                            this.wheelUnit = WheelUnit.Seconds;
                        }

                        return;
                    case MxApplication.eDisplayType.MS:
                        this.wheelUnit = (ratio < 0.5) ? WheelUnit.Minutes : WheelUnit.Seconds;
                        return;
                    case MxApplication.eDisplayType.S:
                        this.wheelUnit = WheelUnit.Seconds;
                        return;
                    default:
                        return;
                }
            }

            this.wheelUnit = WheelUnit.None;
        }

        /// <summary>
        /// 表示の更新を開始する。
        /// </summary>
        private void BeginVisualUpdate()
        {
            // StartTimer and ResumeTimer call this. OnDisplayTimerTick stops the timer again when
            // stopped or paused with the pointer away from the time.
            if (!this.displayTimer.IsEnabled)
            {
                this.displayTimer.Start();
            }
        }

        /// <summary>
        /// 表示の更新を停止する。
        /// </summary>
        private void EndVisualUpdate()
        {
            this.displayTimer.Stop();
        }

        /// <summary>
        /// サウンドを再生する。
        /// </summary>
        /// <returns>再生を開始したか否か。</returns>
        private bool PlaySound()
        {
            // Returns whether a sound was opened. EndTimer uses the result to choose between
            // exiting at once and waiting for OnMediaEnded. Silent mode or the PlaySound setting
            // being off returns false. With several files one is picked at random for each alarm;
            // with three files the index is 0, 1 or 2.
            string soundFile = null;
            if (AppConfig.Silent)
            {
                return false;
            }

            if (!Settings.PlaySound)
            {
                return false;
            }

            if (0 < this.listSoundFiles.Count)
            {
                if (1 == this.listSoundFiles.Count)
                {
                    soundFile = this.listSoundFiles[0];
                }
                else
                {
                    Random random = new Random();
                    soundFile = this.listSoundFiles[random.Next(this.listSoundFiles.Count)];
                }
            }

            if (null != soundFile && 0 < soundFile.Length)
            {
                // Stopping first makes a new alarm restart the sound even if the previous one is
                // still playing.
                this.mediaPlayer.Stop();
                this.mediaPlayer.Open(new Uri(soundFile));
                this.mediaPlayer.Play();
            }

            return null != soundFile && 0 < soundFile.Length;
        }

        /// <summary>
        /// 登録されたプログラムを実行する。
        /// </summary>
        private void RunPrograms()
        {
            // Runs only when the RunPrograms setting is on or AppConfig lists programs. AppConfig
            // programs take precedence and run without arguments even when the setting is off;
            // otherwise each enabled entry in Settings.Programs runs with its arguments. Files
            // that do not exist are skipped, and a program that fails to start does not stop the
            // others.
            if (!Settings.RunPrograms && 0 == AppConfig.ProgramFiles.Count)
            {
                return;
            }

            if (0 < AppConfig.ProgramFiles.Count)
            {
                foreach (string programFile in AppConfig.ProgramFiles)
                {
                    if (System.IO.File.Exists(programFile))
                    {
                        try
                        {
                            Process.Start(programFile);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                foreach (SoundFile program in Settings.Programs)
                {
                    if (program.Enabled && System.IO.File.Exists(program.FilePath))
                    {
                        try
                        {
                            Process.Start(program.FilePath, program.Arguments);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 再生するサウンドファイルの一覧を更新する。
        /// </summary>
        private void UpdateSoundFiles()
        {
            // Sources in order of priority, the first non-empty one winning: sound files from
            // AppConfig, then enabled sounds in Settings, then files in the startup folder that
            // match three search patterns from ResourceLoader. The results of all three patterns
            // are combined.
            this.listSoundFiles.Clear();
            this.listSoundFiles.AddRange(AppConfig.SoundFiles);
            if (0 < this.listSoundFiles.Count)
            {
                return;
            }

            this.listSoundFiles.AddRange(Settings.Sounds.GetEnabledPaths());
            if (0 < this.listSoundFiles.Count)
            {
                return;
            }

            string[] files = System.IO.Directory.GetFiles(System.Windows.Forms.Application.StartupPath, ResourceLoader.LookupString(36961));
            this.listSoundFiles.AddRange(files);
            files = System.IO.Directory.GetFiles(System.Windows.Forms.Application.StartupPath, ResourceLoader.LookupString(36975));
            this.listSoundFiles.AddRange(files);
            files = System.IO.Directory.GetFiles(System.Windows.Forms.Application.StartupPath, ResourceLoader.LookupString(36949));
            this.listSoundFiles.AddRange(files);
        }

        /// <summary>
        /// サウンドファイルとプログラムを登録する。
        /// </summary>
        /// <param name="sounds">サウンドファイル。</param>
        /// <param name="programs">プログラム。</param>
        /// <param name="append">既存の登録に追加するか否か。</param>
        private void AddFiles(ICollection<string> sounds, ICollection<string> programs, bool append)
        {
            // Without append the existing list is replaced. Entries already present are skipped,
            // the list is sorted, playback is switched on and listSoundFiles is rebuilt. An empty
            // collection leaves its list untouched, even without append.
            if (0 < sounds.Count)
            {
                if (!append)
                {
                    Settings.Sounds.Clear();
                }

                foreach (string sound in sounds)
                {
                    if (!Settings.Sounds.ContainsKey(sound))
                    {
                        Settings.Sounds.Add(new SoundFile(sound));
                    }
                }

                Settings.Sounds.Sort();
                Settings.PlaySound = true;
                this.UpdateSoundFiles();
            }

            if (0 < programs.Count)
            {
                if (!append)
                {
                    Settings.Programs.Clear();
                }

                // SoundFile.Parse parses each text, and null results are skipped. Any accepted
                // entry switches RunPrograms on, even when its key is already listed.
                foreach (string text in programs)
                {
                    SoundFile program = SoundFile.Parse(text);
                    if (null != program)
                    {
                        Settings.RunPrograms = true;
                        if (!Settings.Programs.ContainsKey(program.Key))
                        {
                            Settings.Programs.Add(program);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 全角の数字とコロンを半角にする。
        /// </summary>
        private string ToHalfWidth(string text)
        {
            // Maps full-width digits and the full-width colon to ASCII so that such text matches
            // the time patterns; "１：３０" becomes "1:30".
            return text.Replace('０', '0').Replace('１', '1').Replace('２', '2').Replace('３', '3').Replace('４', '4').Replace('５', '5').Replace('６', '6').Replace('７', '7').Replace('８', '8').Replace('９', '9').Replace('：', ':');
        }

        /// <summary>
        /// キー入力の文字を処理する。
        /// </summary>
        /// <param name="input">入力文字。'B'は一文字削除。</param>
        private void InputChar(char input)
        {
            // Typing is accepted only while Stopped or already in Entry. Every accepted or refused
            // key restarts the commit wait through BeginInput.
            switch (this.state)
            {
                case TimerState.Alarm:
                case TimerState.Paused:
                case TimerState.Running:
                    return;
            }

            // Stopping the commit timer first keeps it from firing while this key is being
            // handled.
            this.inputTimer.Stop();
            if (null == this.inputBuffer)
            {
                this.inputBuffer = new StringBuilder();
            }

            // The buffer holds at most 8 characters, as in 99:59:59. A further character other
            // than a backspace is ignored but restarts the commit wait.
            if (8 == this.inputBuffer.Length && 'B' != input)
            {
                this.BeginInput();
                return;
            }

            // A colon is refused at the start and directly after another colon, so "::" and ":5"
            // cannot be typed.
            if (':' == input && (0 == this.inputBuffer.Length || ':' == this.inputBuffer[this.inputBuffer.Length - 1]))
            {
                this.BeginInput();
                return;
            }

            // Once a colon exists, each field may hold at most two digits. With "1:23" a further
            // digit is refused, while "123" without a colon may keep growing up to 8 characters.
            if (1 < this.inputBuffer.Length && this.IsDigit(input) && 0 <= this.inputBuffer.ToString().IndexOf(':') &&
                this.IsDigit(this.inputBuffer[this.inputBuffer.Length - 1]) && this.IsDigit(this.inputBuffer[this.inputBuffer.Length - 2]))
            {
                this.BeginInput();
                return;
            }

            // 'B' stands for Backspace, sent by OnKeyUp. On an empty buffer in Stopped, the
            // current setting is loaded into the buffer, formatted for the display type with
            // format strings from ResourceLoader, so it can be edited. In Entry an empty buffer
            // stays empty. Otherwise the last character is removed.
            if ('B' == input)
            {
                if (0 == this.inputBuffer.Length)
                {
                    if (TimerState.Entry != this.state)
                    {
                        switch (Settings.DisplayType)
                        {
                            case MxApplication.eDisplayType.HMS:
                                this.inputBuffer.Append(((int)this.spanSetting.TotalHours).ToString(ResourceLoader.LookupString(36947))).Append(this.spanSetting.Minutes.ToString(ResourceLoader.LookupString(36947))).Append(this.spanSetting.Seconds.ToString(ResourceLoader.LookupString(36959)));
                                break;
                            case MxApplication.eDisplayType.MS:
                                this.inputBuffer.Append(((int)this.spanSetting.TotalMinutes).ToString(ResourceLoader.LookupString(36947))).Append(this.spanSetting.Seconds.ToString(ResourceLoader.LookupString(36959)));
                                break;
                            case MxApplication.eDisplayType.S:
                                this.inputBuffer.Append(this.spanSetting.TotalSeconds.ToString(ResourceLoader.LookupString(36952)));
                                break;
                        }
                    }
                }
                else
                {
                    this.inputBuffer.Length -= 1;
                }
            }
            else
            {
                this.inputBuffer.Append(input);
            }

            // Enters or stays in Entry: the display shows the buffer and the commit wait restarts.
            this.BeginInput();
        }

        /// <summary>
        /// キー入力を確定する。
        /// </summary>
        private void CommitInput()
        {
            // The state goes to Stopped before ApplyTimeText so that SetTimer takes its Stopped
            // branch and sets spanSetting. The buffer is then dropped and the next key starts a
            // new one. An empty or invalid buffer leaves the setting unchanged.
            this.state = TimerState.Stopped;
            this.inputTimer.Stop();
            this.ApplyTimeText(this.inputBuffer.ToString());
            this.inputBuffer = null;
        }

        /// <summary>
        /// キー入力状態にして確定待ちを開始する。
        /// </summary>
        private void BeginInput()
        {
            // Because the timer restarts on every key, the commit happens 2 s or 5 s after the
            // last key, not the first.
            this.state = TimerState.Entry;
            this.inputTimer.Interval = this.IsValidTimeText(this.inputBuffer.ToString()) ? this.validInputWait : this.invalidInputWait;
            this.inputTimer.Start();
            this.UpdateRestTime();
        }

        /// <summary>
        /// 時刻文字列を設定時間に反映する。
        /// </summary>
        private void ApplyTimeText(string text)
        {
            // The forms are tried in the order seconds, HMS, MS. Text that matches none leaves the
            // setting as it was, but the display is still refreshed. Values above 99:59:59 are
            // clamped.
            if (Regex.IsMatch(text, this.patternSeconds))
            {
                // A plain number counts seconds: "90" gives 0:01:30. The S maximum, 359,999 s,
                // equals the clamp, so a clamped value always fits the S test and the display
                // switches to S.
                TimeSpan span = new TimeSpan(0, 0, int.Parse(text));
                if (this.maxHms < span)
                {
                    span = this.maxHms;
                }

                if (span <= this.maxS)
                {
                    Settings.DisplayType = MxApplication.eDisplayType.S;
                }
                else if (span <= this.maxMs)
                {
                    Settings.DisplayType = MxApplication.eDisplayType.MS;
                }
                else
                {
                    Settings.DisplayType = MxApplication.eDisplayType.HMS;
                }

                this.SetTimer(span, false);
            }
            else if (Regex.IsMatch(text, this.patternHms))
            {
                string[] parts = text.Split(':');
                // The three parts become hours, minutes and seconds, and TimeSpan carries
                // overflowing fields upward: parts 1, 75 and 00 give 2:15:00.
                TimeSpan span = new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
                if (this.maxHms < span)
                {
                    span = this.maxHms;
                }

                Settings.DisplayType = MxApplication.eDisplayType.HMS;
                this.SetTimer(span, false);
            }
            else if (Regex.IsMatch(text, this.patternMs))
            {
                string[] parts = text.Split(':');
                // Two parts become minutes and seconds: 75 and 30 give 1:15:30. The display keeps
                // MS for values up to 5999:59.
                TimeSpan span = new TimeSpan(0, int.Parse(parts[0]), int.Parse(parts[1]));
                if (this.maxHms < span)
                {
                    span = this.maxHms;
                }

                Settings.DisplayType = (this.maxMs < span) ? MxApplication.eDisplayType.HMS : MxApplication.eDisplayType.MS;
                this.SetTimer(span, false);
            }

            this.UpdateRestTime();
        }

        /// <summary>
        /// 時刻文字列が有効か判定する。
        /// </summary>
        private bool IsValidTimeText(string text)
        {
            // Mirrors the three forms of ApplyTimeText and the 99:59:59 limit. The result sets the
            // yellow or red colour in Entry and the 2 s or 5 s commit wait. The 8-character limit
            // on typed input keeps int.Parse in range, since 99999999 is below int.MaxValue.
            if (null == text || 0 == text.Length)
            {
                return false;
            }

            if (Regex.IsMatch(text, this.patternSeconds))
            {
                TimeSpan span = new TimeSpan(0, 0, int.Parse(text));
                return span <= this.maxHms;
            }

            if (Regex.IsMatch(text, this.patternHms))
            {
                string[] parts = text.Split(':');
                TimeSpan span = new TimeSpan(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
                return span <= this.maxHms;
            }

            if (Regex.IsMatch(text, this.patternMs))
            {
                string[] parts = text.Split(':');
                TimeSpan span = new TimeSpan(0, int.Parse(parts[0]), int.Parse(parts[1]));
                return span <= this.maxHms;
            }

            return false;
        }

        /// <summary>
        /// 半角数字か判定する。
        /// </summary>
        private bool IsDigit(char c)
        {
            // Only ASCII 0 to 9 count; char.IsDigit would also accept other Unicode digits.
            return '0' <= c && c <= '9';
        }

        /// <summary>
        /// 時間を表示形式に従って表示する。
        /// </summary>
        private void ShowTime(TimeSpan span)
        {
            // Builds timeText as a separate run for each field so the field under the wheel can be
            // coloured DarkTurquoise. Runs without their own colour take the state colour that
            // UpdateClockColor sets on timeText.
            this.timeText.Inlines.Clear();
            Run run;
            switch (Settings.DisplayType)
            {
                case MxApplication.eDisplayType.HMS:
                    // Hours include whole days, so 30 hours show as 30 rather than 06;
                    // TimeSpan.Hours alone wraps at 24.
                    int hours = span.Days * 24 + span.Hours;
                    run = new Run(hours.ToString(ResourceLoader.LookupString(36959)));
                    if (WheelUnit.Hours == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    this.timeText.Inlines.Add(new Run(ResourceLoader.LookupString(36954)));
                    run = new Run(span.Minutes.ToString(ResourceLoader.LookupString(36959)));
                    if (WheelUnit.Minutes == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    this.timeText.Inlines.Add(new Run(ResourceLoader.LookupString(36954)));
                    run = new Run(span.Seconds.ToString(ResourceLoader.LookupString(36959)));
                    if (WheelUnit.Seconds == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    break;
                case MxApplication.eDisplayType.MS:
                    // Minutes include every hour and day, so 1:40:05 shows as 100:05.
                    int minutes = span.Days * 24 * 60 + span.Hours * 60 + span.Minutes;
                    run = new Run(minutes.ToString(ResourceLoader.LookupString(36959)));
                    if (WheelUnit.Minutes == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    this.timeText.Inlines.Add(new Run(ResourceLoader.LookupString(36954)));
                    run = new Run(span.Seconds.ToString(ResourceLoader.LookupString(36959)));
                    if (WheelUnit.Seconds == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    break;
                case MxApplication.eDisplayType.S:
                    // Total seconds, truncated to an integer: 1:40:05 shows as 6005.
                    run = new Run(((int)span.TotalSeconds).ToString(ResourceLoader.LookupString(36932)));
                    if (WheelUnit.Seconds == this.wheelUnit)
                    {
                        run.Foreground = Brushes.DarkTurquoise;
                    }

                    this.timeText.Inlines.Add(run);
                    break;
            }
        }

        /// <summary>
        /// 状態に応じて時間の表示を更新する。
        /// </summary>
        private void UpdateRestTime()
        {
            // Alarm shows the overrun (or zero), Stopped shows the setting, and Paused and Running
            // show the remainder plus 999 ms. The offset rounds up to whole seconds: 4.2 s left
            // shows 5, 0.3 s shows 1, and 0 appears only when the alarm fires.
            switch (this.state)
            {
                case TimerState.Alarm:
                    this.ShowTime(this.spanRest);
                    break;
                case TimerState.Stopped:
                    this.ShowTime(this.spanSetting);
                    break;
                case TimerState.Paused:
                case TimerState.Running:
                    this.ShowTime(this.spanRest + this.displayOffset);
                    break;
                case TimerState.Entry:
                    // In Entry the raw buffer replaces the formatted time, yellow when valid and
                    // red when not.
                    string text = this.inputBuffer.ToString();
                    Run run = new Run(text);
                    run.Foreground = this.IsValidTimeText(text) ? Brushes.Yellow : Brushes.Red;
                    this.timeText.Inlines.Clear();
                    this.timeText.Inlines.Add(run);
                    break;
            }
        }

        /// <summary>
        /// 状態に応じてアイコンと色を更新する。
        /// </summary>
        private void UpdateClockColor()
        {
            // The state icon Path is found by name in rootGrid, with its geometry taken from
            // window resources. Each state sets icon shape and fill, border and text colour, and
            // tray tooltip and icon together. Entry matches no case and keeps the previous look.
            // The blink timer calls this method to restore the colours after a white flash.
            Path statusIcon = this.rootGrid.FindName(ResourceLoader.LookupString(36941)) as Path;
            switch (this.state)
            {
                case TimerState.Alarm:
                    statusIcon.Data = this.FindResource(ResourceLoader.LookupString(36942)) as PathGeometry;
                    statusIcon.Fill = Brushes.Red;
                    this.outerBorder.BorderBrush = Brushes.Red;
                    this.timeText.Foreground = Brushes.Red;
                    this.notifyIcon.Text = this.appName + this.alarmText;
                    this.notifyIcon.Icon = MxApplication.Properties.Resources.AlarmIcon;
                    break;
                case TimerState.Stopped:
                    statusIcon.Data = this.FindResource(ResourceLoader.LookupString(36917)) as PathGeometry;
                    statusIcon.Fill = this.FindResource(ResourceLoader.LookupString(36912)) as Brush;
                    this.timeText.Foreground = Brushes.DodgerBlue;
                    this.outerBorder.BorderBrush = Brushes.DodgerBlue;
                    this.notifyIcon.Text = this.appName + this.stoppedText;
                    this.notifyIcon.Icon = MxApplication.Properties.Resources.StoppedIcon;
                    break;
                case TimerState.Paused:
                    statusIcon.Data = this.FindResource(ResourceLoader.LookupString(36923)) as PathGeometry;
                    statusIcon.Fill = Brushes.Orange;
                    this.outerBorder.BorderBrush = Brushes.Orange;
                    this.timeText.Foreground = Brushes.Orange;
                    this.notifyIcon.Text = this.appName + this.pausedText;
                    this.notifyIcon.Icon = MxApplication.Properties.Resources.PausedIcon;
                    break;
                case TimerState.Running:
                    statusIcon.Data = this.FindResource(ResourceLoader.LookupString(36897)) as PathGeometry;
                    statusIcon.Fill = Brushes.LimeGreen;
                    this.outerBorder.BorderBrush = Brushes.LimeGreen;
                    this.timeText.Foreground = Brushes.LimeGreen;
                    this.notifyIcon.Text = this.appName + this.runningText;
                    this.notifyIcon.Icon = MxApplication.Properties.Resources.RunningIcon;
                    break;
            }
        }

        /// <summary>
        /// 表示形式を変更する。
        /// </summary>
        private void SetDisplayType(MxApplication.eDisplayType displayType)
        {
            // Changes only the format; the duration is kept and redrawn, so 1:40:05 becomes 100:05
            // under MS.
            Settings.DisplayType = displayType;
            this.UpdateRestTime();
        }

        /// <summary>
        /// 設定に従ってプリセット行の表示を切り替える。
        /// </summary>
        private void ApplyPresetBarVisibility()
        {
            if (Settings.HidePresetBar)
            {
                this.HidePresetBar();
                return;
            }

            this.ShowPresetBar();
        }

        /// <summary>
        /// 設定に従ってタイトル行の表示を切り替える。
        /// </summary>
        private void ApplyTitleBarVisibility()
        {
            if (Settings.HideTitleBar)
            {
                this.HideTitleBar();
                return;
            }

            this.ShowTitleBar();
        }

        /// <summary>
        /// プリセット行を隠す。
        /// </summary>
        private void HidePresetBar()
        {
            // The row is found by name, and if it is not found neither the height nor the setting
            // changes. A height of zero hides the row while its buttons stay in the grid.
            RowDefinition row = this.rootGrid.FindName(ResourceLoader.LookupString(36908)) as RowDefinition;
            if (null == row)
            {
                return;
            }

            row.Height = new GridLength(0d, GridUnitType.Pixel);
            Settings.HidePresetBar = true;
        }

        /// <summary>
        /// プリセット行を表示する。
        /// </summary>
        private void ShowPresetBar()
        {
            RowDefinition row = this.rootGrid.FindName(ResourceLoader.LookupString(36908)) as RowDefinition;
            if (null == row)
            {
                return;
            }

            // Showing the row restores its height from the preset list's ButtonHeight, which also
            // sets the button height.
            row.Height = new GridLength(this.presetList.ButtonHeight, GridUnitType.Pixel);
            Settings.HidePresetBar = false;
        }

        /// <summary>
        /// タイトル行を隠す。
        /// </summary>
        private void HideTitleBar()
        {
            RowDefinition row = this.rootGrid.FindName(ResourceLoader.LookupString(36905)) as RowDefinition;
            if (null == row)
            {
                return;
            }

            row.Height = new GridLength(0d, GridUnitType.Pixel);
            Settings.HideTitleBar = true;
        }

        /// <summary>
        /// タイトル行を表示する。
        /// </summary>
        private void ShowTitleBar()
        {
            RowDefinition row = this.rootGrid.FindName(ResourceLoader.LookupString(36905)) as RowDefinition;
            if (null == row)
            {
                return;
            }

            // The title row is fixed at 24 pixels. OnMouseUp compares the pointer with this row's
            // actual height to detect title-bar clicks, so with the row hidden only y = 0 counts.
            row.Height = new GridLength(24d, GridUnitType.Pixel);
            Settings.HideTitleBar = false;
        }

        /// <summary>
        /// ウィンドウを隠して通知アイコンを表示する。
        /// </summary>
        private void HideWindow()
        {
            // The window and the tray icon are switched together, and ShowWindow does the reverse.
            // EndTimer relies on this pairing when it decides whether to show a balloon.
            this.Visibility = Visibility.Hidden;
            this.notifyIcon.Visible = true;
        }

        /// <summary>
        /// ウィンドウを表示して通知アイコンを隠す。
        /// </summary>
        private void ShowWindow()
        {
            this.Visibility = Visibility.Visible;
            this.notifyIcon.Visible = false;
        }

        /// <summary>
        /// ウィンドウを表示して最前面でアクティブにする。
        /// </summary>
        private void BringToFront()
        {
            // Topmost lifts the window at once. Activation follows about 100 ms later through
            // WaitAndActivate, which also clears Topmost.
            this.ShowWindow();
            this.Topmost = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.WaitAndActivate));
        }

        /// <summary>
        /// 前面ウィンドウのスレッドに入力を接続してアクティブにする。
        /// </summary>
        private void ForceActivate()
        {
            // Windows restricts which thread may bring a window to the foreground. Joining input
            // with the foreground window's thread through AttachThreadInput lets Activate succeed,
            // and the join is undone right after. The process's first listed thread is used for
            // this side.
            uint foregroundThreadId = NativeMethods.GetWindowThreadProcessId(NativeMethods.GetForegroundWindow(), IntPtr.Zero);
            uint thisThreadId = (uint)Process.GetCurrentProcess().Threads[0].Id;
            NativeMethods.AttachThreadInput(thisThreadId, foregroundThreadId, true);
            this.Activate();
            NativeMethods.AttachThreadInput(thisThreadId, foregroundThreadId, false);
        }

        /// <summary>
        /// 通知アイコンの位置にてバルーンチップを表示する。
        /// </summary>
        private void ShowBalloonTip()
        {
            // The text is a ResourceLoader prefix plus the current time, formatted with a
            // ResourceLoader format string. 10000 ms is the requested display time.
            this.notifyIcon.BalloonTipIcon = System.Windows.Forms.ToolTipIcon.Info;
            this.notifyIcon.BalloonTipText = ResourceLoader.LookupString(36906) + DateTime.Now.ToString(ResourceLoader.LookupString(37115));
            this.notifyIcon.BalloonTipTitle = this.appName;
            this.notifyIcon.ShowBalloonTip(10000);
        }

        /// <summary>
        /// マウス位置にコンテキストメニューを表示する。
        /// </summary>
        private void ShowContextMenu()
        {
            // MousePoint placement with no PlacementTarget opens the menu at the pointer, whether
            // a key, a click or the tray triggered it.
            this.contextMenu.Placement = PlacementMode.MousePoint;
            this.contextMenu.PlacementTarget = null;
            this.contextMenu.IsOpen = true;
        }

        /// <summary>
        /// コンテキストメニューが閉じたときの処理を行う。
        /// </summary>
        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            // Items are dropped on close and rebuilt on the next opening, so checks and enabled
            // states reflect the settings at that time. The open count drops only after a 100 ms
            // delay on a pool thread, so a key-up arriving just after the menu closes, such as
            // Escape, is still ignored by OnKeyUp and does not close the application.
            this.contextMenu.Items.Clear();
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.WaitAndDecrement));
        }

        /// <summary>
        /// コンテキストメニューが開いたときに項目を作成する。
        /// </summary>
        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // The counter is static and shared by every window of this class. OnKeyDown and
            // OnKeyUp ignore keys while it is non-zero.
            Interlocked.Increment(ref menuOpenCount);
            this.AddBehaviorMenuItems();
            this.contextMenu.Items.Add(new Separator());

            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37090);
            item.InputGestureText = ResourceLoader.LookupString(37084);
            // Paste is enabled only while the clipboard holds text; OnPaste checks again when it
            // runs.
            item.IsEnabled = Clipboard.ContainsText();
            item.Click += this.OnPaste;
            this.contextMenu.Items.Add(item);
            this.contextMenu.Items.Add(new Separator());

            this.AddDisplayMenuItems();
            this.AddWindowMenuItems();
            this.AddProgramMenuItems();
            this.AddSoundMenuItems();

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37061);
            this.contextMenu.Items.Add(item);

            // Both hook procedures read these settings on each call, so a change applies to the
            // next wheel event or key release.
            MenuItem subItem = new MenuItem();
            subItem.Header = ResourceLoader.LookupString(37071);
            subItem.IsCheckable = true;
            subItem.IsChecked = Settings.WheelHook;
            subItem.Click += this.OnToggleWheelHook;
            item.Items.Add(subItem);

            subItem = new MenuItem();
            subItem.Header = ResourceLoader.LookupString(37751);
            subItem.IsCheckable = true;
            subItem.IsChecked = Settings.ControlKeyHook;
            subItem.Click += this.OnToggleControlKeyHook;
            item.Items.Add(subItem);
            this.contextMenu.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37692);
            item.InputGestureText = ResourceLoader.LookupString(37664);
            // The exit item calls CloseApplication directly, which saves the settings before
            // shutdown.
            item.Click += this.CloseApplication;
            this.contextMenu.Items.Add(item);
        }

        /// <summary>
        /// 動作設定のメニュー項目を追加する。
        /// </summary>
        private void AddBehaviorMenuItems()
        {
            // Each checkable item flips one Settings flag, which is read at the next start, reset
            // or alarm.
            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37676);
            item.IsCheckable = true;
            item.IsChecked = Settings.HideOnStart;
            item.Click += this.OnToggleHideOnStart;
            this.contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37884);
            item.IsCheckable = true;
            item.IsChecked = Settings.ResetOnAlarm;
            item.Click += this.OnToggleResetOnAlarm;
            this.contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37842);
            // With ResetOnAlarm on, EndTimer leaves Alarm at once, so there is no overrun to
            // count; the overrun and repeat items are disabled in that case.
            item.IsEnabled = !Settings.ResetOnAlarm;
            item.IsCheckable = true;
            item.IsChecked = Settings.CountOverrun;
            item.Click += this.OnToggleCountOverrun;
            this.contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37834);
            item.IsEnabled = !Settings.ResetOnAlarm;
            item.IsCheckable = true;
            item.IsChecked = Settings.Repeat;
            item.Click += this.OnToggleRepeat;
            this.contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37796);
            item.IsCheckable = true;
            item.IsChecked = Settings.ShowOnAlarm;
            item.Click += this.OnToggleShowOnAlarm;
            this.contextMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37774);
            item.IsCheckable = true;
            item.IsChecked = Settings.BalloonOnAlarm;
            item.Click += this.OnToggleBalloonOnAlarm;
            this.contextMenu.Items.Add(item);
        }

        /// <summary>
        /// 表示形式とフォントのメニュー項目を追加する。
        /// </summary>
        private void AddDisplayMenuItems()
        {
            MenuItem displayMenu = new MenuItem();
            displayMenu.Header = ResourceLoader.LookupString(37463);
            this.contextMenu.Items.Add(displayMenu);

            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37468);
            item.InputGestureText = ResourceLoader.LookupString(37447);
            item.IsCheckable = true;
            // Tag carries the display type that OnDisplayTypeClick reads back, and the check
            // mirrors the current setting.
            item.IsChecked = MxApplication.eDisplayType.HMS == Settings.DisplayType;
            item.Tag = MxApplication.eDisplayType.HMS;
            item.Click += this.OnDisplayTypeClick;
            displayMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37440);
            item.InputGestureText = ResourceLoader.LookupString(37454);
            // MS and S are offered only while the setting fits their maximum.
            item.IsEnabled = this.spanSetting <= this.maxMs;
            item.IsCheckable = true;
            item.IsChecked = MxApplication.eDisplayType.MS == Settings.DisplayType;
            item.Tag = MxApplication.eDisplayType.MS;
            item.Click += this.OnDisplayTypeClick;
            displayMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37451);
            item.InputGestureText = ResourceLoader.LookupString(37428);
            item.IsEnabled = this.spanSetting <= this.maxS;
            item.IsCheckable = true;
            item.IsChecked = MxApplication.eDisplayType.S == Settings.DisplayType;
            item.Tag = MxApplication.eDisplayType.S;
            item.Click += this.OnDisplayTypeClick;
            displayMenu.Items.Add(item);
            displayMenu.Items.Add(new Separator());

            MenuItem fontMenu = new MenuItem();
            fontMenu.Header = ResourceLoader.LookupString(37425);
            displayMenu.Items.Add(fontMenu);

            // システムフォントを表示言語の名前で並べる。
            System.Windows.Markup.XmlLanguage language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentUICulture.Name);
            List<string> fontNames = new List<string>();
            foreach (FontFamily family in Fonts.SystemFontFamilies)
            {
                // Each family is listed by its name in the UI language when it has one, otherwise
                // by its Source. The same text is stored in Tag and later passed to new FontFamily
                // in OnFontClick.
                fontNames.Add(family.FamilyNames.ContainsKey(language) ? family.FamilyNames[language] : family.Source);
            }

            // When there are no system fonts, the font submenu stays empty.
            if (0 == fontNames.Count)
            {
                return;
            }

            fontNames.Sort();
            foreach (string fontName in fontNames)
            {
                MenuItem fontItem = new MenuItem();
                fontItem.Header = fontName;
                fontItem.Tag = fontName;
                fontItem.Click += this.OnFontClick;
                fontMenu.Items.Add(fontItem);
            }
        }

        /// <summary>
        /// ウィンドウ表示のメニュー項目を追加する。
        /// </summary>
        private void AddWindowMenuItems()
        {
            MenuItem windowMenu = new MenuItem();
            windowMenu.Header = ResourceLoader.LookupString(37412);
            this.contextMenu.Items.Add(windowMenu);

            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37396);
            item.InputGestureText = ResourceLoader.LookupString(37388);
            item.IsCheckable = true;
            // The checks show whether the title and preset rows are visible, the inverse of the
            // Hide settings.
            item.IsChecked = !Settings.HideTitleBar;
            item.Click += this.OnToggleTitleBar;
            windowMenu.Items.Add(item);

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37384);
            item.InputGestureText = ResourceLoader.LookupString(37625);
            item.IsCheckable = true;
            item.IsChecked = !Settings.HidePresetBar;
            item.Click += this.OnTogglePresetBar;
            windowMenu.Items.Add(item);
            windowMenu.Items.Add(new Separator());

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37605);
            item.InputGestureText = ResourceLoader.LookupString(37569);
            item.Click += this.OnHideWindowClick;
            windowMenu.Items.Add(item);
        }

        /// <summary>
        /// 実行プログラムのメニュー項目を追加する。
        /// </summary>
        private void AddProgramMenuItems()
        {
            // Three cases: programs in Settings.Programs appear as toggles with a clear item;
            // failing that, AppConfig programs are listed, disabled, for information; failing
            // that, one disabled placeholder is shown.
            MenuItem programMenu = new MenuItem();
            programMenu.Header = ResourceLoader.LookupString(37570);
            this.contextMenu.Items.Add(programMenu);

            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37567);
            // The run switch is enabled only when Settings.Programs has entries. AppConfig
            // programs run regardless, as RunPrograms shows.
            item.IsEnabled = 0 < Settings.Programs.Count;
            item.IsCheckable = true;
            item.IsChecked = Settings.RunPrograms;
            item.Click += this.OnToggleRunPrograms;
            programMenu.Items.Add(item);
            programMenu.Items.Add(new Separator());

            if (0 < Settings.Programs.Count)
            {
                for (int index = 0; index < Settings.Programs.Count; index++)
                {
                    SoundFile program = Settings.Programs[index];
                    item = new MenuItem();
                    // The header is the file name and the arguments joined by a ResourceLoader
                    // separator. Tag holds the list index for OnProgramItemClick; the index stays
                    // valid because the menu is rebuilt on each opening.
                    item.Header = string.Join(ResourceLoader.LookupString(36979), new string[] { System.IO.Path.GetFileName(program.FilePath), program.Arguments });
                    item.IsCheckable = true;
                    item.IsChecked = program.Enabled;
                    item.Tag = index;
                    item.Click += this.OnProgramItemClick;
                    programMenu.Items.Add(item);
                }

                programMenu.Items.Add(new Separator());
                item = new MenuItem();
                item.Header = ResourceLoader.LookupString(37545);
                item.Click += this.OnClearPrograms;
                programMenu.Items.Add(item);
                return;
            }

            if (0 < AppConfig.ProgramFiles.Count)
            {
                for (int index = 0; index < AppConfig.ProgramFiles.Count; index++)
                {
                    string programFile = AppConfig.ProgramFiles[index];
                    item = new MenuItem();
                    item.Header = System.IO.Path.GetFileName(programFile);
                    item.IsEnabled = false;
                    programMenu.Items.Add(item);
                }

                return;
            }

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(37534);
            item.IsEnabled = false;
            programMenu.Items.Add(item);
        }

        /// <summary>
        /// サウンドのメニュー項目を追加する。
        /// </summary>
        private void AddSoundMenuItems()
        {
            // Same layout as the program menu: Settings.Sounds first, then the resolved
            // listSoundFiles from AppConfig or the startup folder, then a placeholder.
            MenuItem soundMenu = new MenuItem();
            soundMenu.Header = ResourceLoader.LookupString(40291);
            this.contextMenu.Items.Add(soundMenu);

            MenuItem item = new MenuItem();
            item.Header = ResourceLoader.LookupString(40278);
            // Playback can be toggled whenever any sound is available, either in Settings or in
            // the fallback list.
            item.IsEnabled = 0 < Settings.Sounds.Count || 0 < this.listSoundFiles.Count;
            item.IsCheckable = true;
            item.IsChecked = Settings.PlaySound;
            item.Click += this.OnTogglePlaySound;
            soundMenu.Items.Add(item);
            soundMenu.Items.Add(new Separator());

            if (0 < Settings.Sounds.Count)
            {
                for (int index = 0; index < Settings.Sounds.Count; index++)
                {
                    SoundFile sound = Settings.Sounds[index];
                    item = new MenuItem();
                    item.Header = System.IO.Path.GetFileName(sound.FilePath);
                    item.IsCheckable = true;
                    item.IsChecked = sound.Enabled;
                    item.Tag = index;
                    item.Click += this.OnSoundItemClick;
                    soundMenu.Items.Add(item);
                }

                soundMenu.Items.Add(new Separator());
                item = new MenuItem();
                item.Header = ResourceLoader.LookupString(37545);
                item.Click += this.OnClearSounds;
                soundMenu.Items.Add(item);
                return;
            }

            if (0 < this.listSoundFiles.Count)
            {
                for (int index = 0; index < this.listSoundFiles.Count; index++)
                {
                    string soundFile = this.listSoundFiles[index];
                    item = new MenuItem();
                    item.Header = System.IO.Path.GetFileName(soundFile);
                    item.IsEnabled = false;
                    soundMenu.Items.Add(item);
                }

                return;
            }

            item = new MenuItem();
            item.Header = ResourceLoader.LookupString(40263);
            item.IsEnabled = false;
            soundMenu.Items.Add(item);
        }

        /// <summary>
        /// MouseHookProc reads the flag on each wheel event, so the change applies to the next one.
        /// </summary>
        private void OnToggleWheelHook(object sender, RoutedEventArgs e)
        {
            Settings.WheelHook = !Settings.WheelHook;
        }

        /// <summary>
        /// StartTimer reads the flag at the next start.
        /// </summary>
        private void OnToggleHideOnStart(object sender, RoutedEventArgs e)
        {
            Settings.HideOnStart = !Settings.HideOnStart;
        }

        /// <summary>
        /// Read when the timer resets automatically, that is, ResetTimer with manual false.
        /// </summary>
        private void OnToggleRepeat(object sender, RoutedEventArgs e)
        {
            Settings.Repeat = !Settings.Repeat;
        }

        /// <summary>
        /// EndTimer reads the flag at the next alarm. It also disables the overrun and repeat items
        /// the next time the menu opens.
        /// </summary>
        private void OnToggleResetOnAlarm(object sender, RoutedEventArgs e)
        {
            Settings.ResetOnAlarm = !Settings.ResetOnAlarm;
        }

        /// <summary>
        /// Clears the list but leaves RunPrograms set. With no AppConfig programs, RunPrograms then
        /// has nothing to start.
        /// </summary>
        private void OnClearPrograms(object sender, RoutedEventArgs e)
        {
            Settings.Programs.Clear();
        }

        /// <summary>
        /// After clearing, UpdateSoundFiles falls back to AppConfig files or startup-folder files.
        /// </summary>
        private void OnClearSounds(object sender, RoutedEventArgs e)
        {
            Settings.Sounds.Clear();
            this.UpdateSoundFiles();
        }

        /// <summary>
        /// EndTimer reads the flag, and the balloon also needs the tray icon to be visible.
        /// </summary>
        private void OnToggleBalloonOnAlarm(object sender, RoutedEventArgs e)
        {
            Settings.BalloonOnAlarm = !Settings.BalloonOnAlarm;
        }

        private void OnToggleRunPrograms(object sender, RoutedEventArgs e)
        {
            Settings.RunPrograms = !Settings.RunPrograms;
        }

        /// <summary>
        /// EndTimer reads the flag when it raises the alarm.
        /// </summary>
        private void OnToggleShowOnAlarm(object sender, RoutedEventArgs e)
        {
            Settings.ShowOnAlarm = !Settings.ShowOnAlarm;
        }

        /// <summary>
        /// PlaySound reads the flag at the next alarm; a sound already playing continues.
        /// </summary>
        private void OnTogglePlaySound(object sender, RoutedEventArgs e)
        {
            Settings.PlaySound = !Settings.PlaySound;
        }

        /// <summary>
        /// KeyboardHookProc reads the flag on each key release.
        /// </summary>
        private void OnToggleControlKeyHook(object sender, RoutedEventArgs e)
        {
            Settings.ControlKeyHook = !Settings.ControlKeyHook;
        }

        /// <summary>
        /// プログラムの有効・無効を切り替える。
        /// </summary>
        private void OnProgramItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            // Tag is the list index set in AddProgramMenuItems.
            int index = (int)item.Tag;
            Settings.Programs[index].Enabled = !Settings.Programs[index].Enabled;
        }

        /// <summary>
        /// 時刻表示のフォントを変更する。
        /// </summary>
        private void OnFontClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string fontName = (string)item.Tag;
            // The font is stored in Settings, so CloseApplication saves it with the other
            // settings.
            Settings.FontFamily = new FontFamily(fontName);
            this.timeText.FontFamily = Settings.FontFamily;
        }

        /// <summary>
        /// サウンドの有効・無効を切り替える。
        /// </summary>
        private void OnSoundItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            int index = (int)item.Tag;
            Settings.Sounds[index].Enabled = !Settings.Sounds[index].Enabled;
            // Rebuilding listSoundFiles makes the change apply to the next alarm. With every sound
            // disabled and no AppConfig sounds, the list falls back to startup-folder files.
            this.UpdateSoundFiles();
        }

        private void OnToggleCountOverrun(object sender, RoutedEventArgs e)
        {
            // OnDisplayTimerTick reads the flag on every alarm tick, so the shown overrun switches
            // at once.
            Settings.CountOverrun = !Settings.CountOverrun;
        }

        private void OnToggleTitleBar(object sender, RoutedEventArgs e)
        {
            // Flips the setting, then ApplyTitleBarVisibility resizes the row and writes the
            // setting back. F11 uses the same path.
            Settings.HideTitleBar = !Settings.HideTitleBar;
            this.ApplyTitleBarVisibility();
        }

        private void OnTogglePresetBar(object sender, RoutedEventArgs e)
        {
            Settings.HidePresetBar = !Settings.HidePresetBar;
            this.ApplyPresetBarVisibility();
        }

        /// <summary>
        /// アプリケーションを終了する。
        /// </summary>
        private void CloseApplication(object sender, RoutedEventArgs e)
        {
            // Disposing the tray icon removes it from the notification area instead of leaving it
            // until it is hovered.
            this.notifyIcon.Visible = false;
            this.notifyIcon.Dispose();

            // The current setting is saved as LastTime, which Initialize restores when AppConfig
            // gives no start time.
            Settings.LastTime = this.spanSetting;
            Settings.Save();

            Application.Current.Shutdown(0);
        }

        /// <summary>
        /// 表示形式のメニュー項目を処理する。
        /// </summary>
        private void OnDisplayTypeClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            MxApplication.eDisplayType displayType = (MxApplication.eDisplayType)item.Tag;
            this.SetDisplayType(displayType);
        }

        /// <summary>
        /// クリップボードの文字列から時間・サウンド・プログラムを取り込む。
        /// </summary>
        private void OnPaste(object sender, RoutedEventArgs e)
        {
            if (!Clipboard.ContainsText())
            {
                return;
            }

            // Holding Shift while pasting, including Ctrl+Shift+V, appends sounds and programs
            // instead of replacing them.
            bool append = ModifierKeys.Shift == (Keyboard.Modifiers & ModifierKeys.Shift);
            List<string> sounds = new List<string>();
            List<string> programs = new List<string>();
            List<string> times = new List<string>();
            // Each piece separated by tabs or line breaks is trimmed and classified: the sound
            // pattern first, then the program pattern, then any time form after full-width
            // conversion. Several times may match, but only the first is applied.
            string text = Clipboard.GetText().Trim();
            string[] lines = text.Split(new char[] { '\t', '\r', '\n' });
            foreach (string line in lines)
            {
                string item = line.Trim();
                if (Regex.IsMatch(item, ResourceLoader.LookupString(40232), RegexOptions.IgnoreCase))
                {
                    sounds.Add(item);
                }
                else if (Regex.IsMatch(item, ResourceLoader.LookupString(40204), RegexOptions.IgnoreCase))
                {
                    programs.Add(item);
                }
                else if (Regex.IsMatch(this.ToHalfWidth(item), this.patternAnyTime))
                {
                    times.Add(this.ToHalfWidth(item));
                }
            }

            // Files are registered before the time is applied, so one paste can set the sounds,
            // the programs and the duration.
            this.AddFiles(sounds, programs, append);
            if (0 < times.Count)
            {
                this.ApplyTimeText(times[0]);
            }
        }

        /// <summary>
        /// ウィンドウを隠すメニュー項目を処理する。
        /// </summary>
        private void OnHideWindowClick(object sender, RoutedEventArgs e)
        {
            this.HideWindow();
        }

        /// <summary>
        /// プリセットファイルが無ければ保存する。
        /// </summary>
        private void SavePresets()
        {
            // Needs a non-empty path in AppConfig. Write failures are ignored so startup
            // continues.
            if (null != AppConfig.PresetFile && 0 < AppConfig.PresetFile.Length && !System.IO.File.Exists(AppConfig.PresetFile))
            {
                try
                {
                    this.presetList.Save(AppConfig.PresetFile);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// プリセットを読み込む。無ければ既定のプリセットを作成する。
        /// </summary>
        private void LoadPresets()
        {
            // An existing file is loaded. If that gives null, or there is no file, five defaults
            // are built: Set 3, 4 and 5 minutes, plus Subtract and Add 15 seconds on narrower 0.8
            // buttons.
            if (null != AppConfig.PresetFile && System.IO.File.Exists(AppConfig.PresetFile))
            {
                this.presetList = PresetList.Load(AppConfig.PresetFile);
            }

            if (null != this.presetList)
            {
                return;
            }

            this.presetList = new PresetList();
            Preset preset = new Preset();
            preset.Label = ResourceLoader.LookupString(40435);
            preset.Time = new TimeSpan(0, 3, 0);
            preset.Kind = PresetKind.Set;
            this.presetList.Add(preset);

            preset = new Preset();
            preset.Label = ResourceLoader.LookupString(40445);
            preset.Time = new TimeSpan(0, 4, 0);
            preset.Kind = PresetKind.Set;
            this.presetList.Add(preset);

            preset = new Preset();
            preset.Label = ResourceLoader.LookupString(40447);
            preset.Time = new TimeSpan(0, 5, 0);
            preset.Kind = PresetKind.Set;
            this.presetList.Add(preset);

            preset = new Preset();
            preset.Label = ResourceLoader.LookupString(40441);
            preset.Time = new TimeSpan(0, 0, 15);
            preset.Kind = PresetKind.Subtract;
            preset.Width = 0.8;
            this.presetList.Add(preset);

            preset = new Preset();
            preset.Label = ResourceLoader.LookupString(40421);
            preset.Time = new TimeSpan(0, 0, 15);
            preset.Kind = PresetKind.Add;
            preset.Width = 0.8;
            this.presetList.Add(preset);
        }

        /// <summary>
        /// プリセットボタンを作成する。
        /// </summary>
        private void CreatePresetButtons()
        {
            // The font size is five eighths of the button height, rounded, so a ButtonHeight of 24
            // gives 15.
            int fontSize = (int)Math.Round(this.presetList.ButtonHeight / 8d * 5d);
            int column = 0;
            foreach (Preset preset in this.presetList)
            {
                ColumnDefinition columnDefinition = new ColumnDefinition();
                // Each preset gets its own star column, so widths are relative. With widths 1, 1,
                // 1, 0.8 and 0.8, each of the last two takes 0.8/4.6 of the row.
                columnDefinition.Width = new GridLength(preset.Width, GridUnitType.Star);
                this.presetGrid.ColumnDefinitions.Add(columnDefinition);

                Button button = new Button();
                button.Content = preset.Label;
                button.Tag = preset;
                button.FontSize = fontSize;
                button.FontFamily = this.presetList.FontFamily;
                button.FontWeight = this.presetList.IsBold ? FontWeights.Bold : FontWeights.Normal;
                button.Height = this.presetList.ButtonHeight;
                Grid.SetColumn(button, column++);
                this.presetGrid.Children.Add(button);
                // Clicks go to OnPresetClick, which reads the preset back from Tag.
                button.Click += this.OnPresetClick;
            }
        }

        /// <summary>
        /// 表示更新タイマーを処理する。
        /// </summary>
        private void OnDisplayTimerTick(object sender, EventArgs e)
        {
            // JudgeWheelUnit runs on every tick, so the highlighted field follows the pointer.
            this.JudgeWheelUnit();
            switch (this.state)
            {
                case TimerState.Alarm:
                    // With CountOverrun on, Alarm shows how long ago the end passed; 12 s after
                    // dtEnd it shows 0:00:12. With it off, it shows zero. Once the overrun exceeds
                    // 99:59:59, the alarm resets automatically.
                    this.spanRest = Settings.CountOverrun ? DateTime.Now - this.dtEnd : TimeSpan.Zero;
                    if (this.maxHms < this.spanRest)
                    {
                        this.ResetTimer(false);
                    }

                    this.UpdateRestTime();
                    break;
                case TimerState.Stopped:
                case TimerState.Paused:
                    // Stopped and Paused need ticks only while the pointer is over the time, where
                    // the wheel highlight must keep updating; otherwise the timer stops itself.
                    if (!this.isMouseOverTime)
                    {
                        this.EndVisualUpdate();
                    }

                    this.UpdateRestTime();
                    break;
                case TimerState.Running:
                    // The remaining time comes from the clock rather than from counted intervals,
                    // so late ticks cause no drift. At or below zero the alarm fires. EndTimer may
                    // reset or restart the timer, and the UpdateRestTime call after it shows the
                    // resulting state.
                    this.spanRest = this.dtEnd - DateTime.Now;
                    if (this.spanRest <= TimeSpan.Zero)
                    {
                        this.EndTimer();
                    }

                    this.UpdateRestTime();
                    break;
            }
        }

        /// <summary>
        /// ダブルクリック判定の期限切れを処理する。
        /// </summary>
        private void OnDoubleClickTimerTick(object sender, EventArgs e)
        {
            // The timer runs for one double-click time after a title-bar click. Stopping it here
            // closes the window in which a second click toggles maximize.
            this.doubleClickTimer.Stop();
        }

        /// <summary>
        /// キー入力の確定待ちの期限切れを処理する。
        /// </summary>
        private void OnInputTimerTick(object sender, EventArgs e)
        {
            // The wait after the last typed key has passed, so the input is committed now.
            this.CommitInput();
        }

        /// <summary>
        /// 点滅を処理する。
        /// </summary>
        private void OnBlinkTimerTick(object sender, EventArgs e)
        {
            // Even counts paint white, and odd counts restore the state colours through
            // UpdateClockColor. At count 6 the timer stops and the colours are restored.
            if (6 == this.blinkCount)
            {
                this.blinkTimer.Stop();
                this.UpdateClockColor();
            }
            else if (0 == this.blinkCount % 2)
            {
                this.outerBorder.BorderBrush = Brushes.White;
                this.timeText.Foreground = Brushes.White;
            }
            else
            {
                this.UpdateClockColor();
            }

            this.blinkCount++;
        }

        /// <summary>
        /// キー押下を処理する。
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys are ignored while a context menu is open and for 100 ms after it closes.
            // Adjustments use key-down, so holding a key repeats them: Down and Up change the time
            // by 1 s, PageDown and PageUp by 15 s.
            if (0 != menuOpenCount)
            {
                return;
            }

            switch (e.Key)
            {
                case Key.Down:
                    this.DecreaseSeconds(1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    this.IncreaseSeconds(1);
                    e.Handled = true;
                    break;
                case Key.Next:
                    this.DecreaseSeconds(15);
                    e.Handled = true;
                    break;
                case Key.Prior:
                    this.IncreaseSeconds(15);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// キー解放を処理する。
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Commands run on key release, unlike the time adjustments in OnKeyDown, and follow
            // the same menu guard.
            if (0 != menuOpenCount)
            {
                return;
            }

            switch (e.Key)
            {
                // F1 to F3 switch the display format.
                case Key.F1:
                    this.SetDisplayType(MxApplication.eDisplayType.HMS);
                    e.Handled = true;
                    break;
                case Key.F2:
                    this.SetDisplayType(MxApplication.eDisplayType.MS);
                    e.Handled = true;
                    break;
                case Key.F3:
                    this.SetDisplayType(MxApplication.eDisplayType.S);
                    e.Handled = true;
                    break;
                case Key.F4:
                    // F4 hides the window to the tray only when no modifier is held.
                    if (ModifierKeys.None == Keyboard.Modifiers)
                    {
                        this.HideWindow();
                    }

                    e.Handled = true;
                    break;
                case Key.Space:
                case Key.F5:
                    this.ToggleTimer();
                    e.Handled = true;
                    break;
                case Key.Home:
                case Key.F6:
                    this.ResetTimer(true);
                    e.Handled = true;
                    break;
                // F10 arrives as a system key, so it is matched through SystemKey. Any system key
                // is marked handled here.
                case Key.System:
                    if (Key.F10 == e.SystemKey)
                    {
                        this.ShowContextMenu();
                    }

                    e.Handled = true;
                    break;
                // Shift+F10 opens the context menu, the usual keyboard shortcut for it.
                case Key.F10:
                    if (ModifierKeys.Shift == Keyboard.Modifiers)
                    {
                        this.ShowContextMenu();
                    }

                    e.Handled = true;
                    break;
                case Key.F11:
                    this.OnToggleTitleBar(null, null);
                    e.Handled = true;
                    break;
                case Key.F12:
                    this.OnTogglePresetBar(null, null);
                    e.Handled = true;
                    break;
                // Left and Right are consumed without any action.
                case Key.Left:
                case Key.Right:
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape exits the application. The menu guard keeps the Escape that closes a
                    // menu from reaching here.
                    this.CloseApplication(null, null);
                    e.Handled = true;
                    break;
                case Key.Return:
                    // Enter commits typed input at once instead of waiting for the commit timer.
                    if (TimerState.Entry == this.state)
                    {
                        this.CommitInput();
                    }

                    e.Handled = true;
                    break;
                case Key.Back:
                    this.InputChar('B');
                    e.Handled = true;
                    break;
                case Key.NumPad0:
                case Key.NumPad1:
                case Key.NumPad2:
                case Key.NumPad3:
                case Key.NumPad4:
                case Key.NumPad5:
                case Key.NumPad6:
                case Key.NumPad7:
                case Key.NumPad8:
                case Key.NumPad9:
                    // Key.NumPad0 to NumPad9 are consecutive, so the offset from NumPad0 is the
                    // digit: NumPad7 gives '7'.
                    this.InputChar((char)('0' + (e.Key - Key.NumPad0)));
                    e.Handled = true;
                    break;
                // The numpad decimal key and Oem1 both type the colon separator.
                case Key.Decimal:
                case Key.Oem1:
                    this.InputChar(':');
                    e.Handled = true;
                    break;
                case Key.D0:
                    // Plain 0 clears the seconds of the setting, and Shift+0 types a 0.
                    if (ModifierKeys.None == Keyboard.Modifiers)
                    {
                        this.TruncateSeconds();
                    }
                    else if (ModifierKeys.Shift == (Keyboard.Modifiers & ModifierKeys.Shift))
                    {
                        this.InputChar('0');
                    }

                    e.Handled = true;
                    break;
                case Key.D1:
                case Key.D2:
                case Key.D3:
                case Key.D4:
                case Key.D5:
                case Key.D6:
                case Key.D7:
                case Key.D8:
                case Key.D9:
                    // 数字キーはその分数で開始し、Shift付きは数字入力とする。
                    int digit = e.Key - Key.D0;
                    if (ModifierKeys.None == Keyboard.Modifiers)
                    {
                        this.SetTimer(new TimeSpan(0, digit, 0), true);
                    }
                    else if (ModifierKeys.Shift == (Keyboard.Modifiers & ModifierKeys.Shift))
                    {
                        this.InputChar((char)('0' + digit));
                    }

                    e.Handled = true;
                    break;
                case Key.V:
                    // Ctrl+V pastes. Plain V sets 31 minutes, the same value the letter rule gives
                    // V, which is 21 letters after A.
                    if (ModifierKeys.Control == (Keyboard.Modifiers & ModifierKeys.Control))
                    {
                        this.OnPaste(null, null);
                    }
                    else
                    {
                        this.SetTimer(new TimeSpan(0, 31, 0), true);
                    }

                    e.Handled = true;
                    break;
                // B starts 11 minutes and Z 35. As with digits, a running or paused timer gets the
                // new total instead.
                case Key.A:
                case Key.B:
                case Key.C:
                case Key.D:
                case Key.E:
                case Key.F:
                case Key.G:
                case Key.H:
                case Key.I:
                case Key.J:
                case Key.K:
                case Key.L:
                case Key.M:
                case Key.N:
                case Key.O:
                case Key.P:
                case Key.Q:
                case Key.R:
                case Key.S:
                case Key.T:
                case Key.U:
                case Key.W:
                case Key.X:
                case Key.Y:
                case Key.Z:
                    // 英字キーはAの10分から順に1分ずつ長い時間で開始する。
                    this.SetTimer(new TimeSpan(0, 10 + (e.Key - Key.A), 0), true);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// マウスボタンの押下を処理する。
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // A left or right press captures the mouse, so moves and the release arrive even
            // outside the window. It also records where and when the press happened, for dragging
            // and for the click timing in OnMouseUp.
            base.OnMouseDown(e);
            if (MouseButton.Left == e.ChangedButton || MouseButton.Right == e.ChangedButton)
            {
                this.CaptureMouse();
                this.isDragging = true;
                this.dragStartPoint = e.GetPosition(this);
                this.mouseDownTime = DateTime.Now;
            }
        }

        /// <summary>
        /// ドラッグによるウィンドウの移動を処理する。
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.isDragging)
            {
                // The position is relative to the window, which moves with each step, so the
                // offset from the press point is the distance still to go. A pointer 5 px right of
                // it moves the window 5 px, and the next reading is back at the press point.
                Point point = e.GetPosition(this);
                this.Left += point.X - this.dragStartPoint.X;
                this.Top += point.Y - this.dragStartPoint.Y;
                // Any non-zero offset marks the press as a drag, so OnMouseUp will not treat it as
                // a click.
                if (0d != point.X - this.dragStartPoint.X || 0d != point.Y - this.dragStartPoint.Y)
                {
                    this.isMoved = true;
                }
            }
        }

        /// <summary>
        /// マウスボタンの解放を処理する。
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            // A release at or above the title row's actual height counts as a release on the title
            // bar.
            Point point = e.GetPosition(this);
            RowDefinition titleRowDefinition = this.rootGrid.FindName(ResourceLoader.LookupString(36905)) as RowDefinition;
            bool onTitleBar = point.Y <= titleRowDefinition.ActualHeight;
            this.ReleaseMouseCapture();
            if (MouseButton.Left == e.ChangedButton || MouseButton.Right == e.ChangedButton)
            {
                this.isDragging = false;
                // A drag never counts as a click, and the flag is cleared for the next press.
                if (this.isMoved)
                {
                    this.isMoved = false;
                    return;
                }

                // A press held longer than the double-click time is not a click either; with 500
                // ms, a release 700 ms after the press does nothing.
                if (this.mouseDownTime + this.doubleClickSpan < DateTime.Now)
                {
                    return;
                }
            }

            // タイトルバーのダブルクリックで最大化を切り替える。
            if (MouseButton.Left == e.ChangedButton && onTitleBar)
            {
                // A second left click on the title bar while doubleClickTimer still runs toggles
                // between maximized and normal; the first click only starts the timer. Title-bar
                // clicks never reach the timer actions below.
                if (this.doubleClickTimer.IsEnabled)
                {
                    this.doubleClickTimer.Stop();
                    switch (this.WindowState)
                    {
                        case WindowState.Maximized:
                            this.WindowState = WindowState.Normal;
                            break;
                        case WindowState.Normal:
                            this.WindowState = WindowState.Maximized;
                            break;
                    }

                    return;
                }

                this.doubleClickTimer.Stop();
                this.doubleClickTimer.Start();
                return;
            }

            // Clicks on the body: any click resets an alarm. A left click starts (with a non-zero
            // setting), pauses or resumes. A right click opens the menu when stopped and resets
            // when running or paused. Entry has no case, so clicks do not end typing.
            switch (this.state)
            {
                case TimerState.Alarm:
                    if (MouseButton.Left == e.ChangedButton || MouseButton.Right == e.ChangedButton)
                    {
                        this.ResetTimer(true);
                    }

                    break;
                case TimerState.Stopped:
                    if (MouseButton.Left == e.ChangedButton)
                    {
                        if (TimeSpan.Zero < this.spanSetting)
                        {
                            this.StartTimer();
                        }
                    }
                    else if (MouseButton.Right == e.ChangedButton)
                    {
                        this.ShowContextMenu();
                    }

                    break;
                case TimerState.Paused:
                    if (MouseButton.Left == e.ChangedButton)
                    {
                        this.ResumeTimer();
                    }
                    else if (MouseButton.Right == e.ChangedButton)
                    {
                        this.ResetTimer(true);
                    }

                    break;
                case TimerState.Running:
                    if (MouseButton.Left == e.ChangedButton)
                    {
                        this.PauseTimer();
                    }
                    else if (MouseButton.Right == e.ChangedButton)
                    {
                        this.ResetTimer(true);
                    }

                    break;
            }
        }

        /// <summary>
        /// ウィンドウの移動を保存する。
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Skipped before Initialize, so the placement done there is not saved, and while
            // maximized, so the saved bounds stay those of the normal window.
            if (!this.initialized)
            {
                return;
            }

            if (WindowState.Maximized == this.WindowState)
            {
                return;
            }

            // The screen is checked again because a move can cross to another monitor, whose size
            // selects another bounds entry.
            this.JudgeThisScreenInfo();
            // A window with no measured size yet, or one that is minimized, is not saved.
            if (this.ActualHeight < 1d || this.ActualWidth < 1d || WindowState.Normal != this.WindowState)
            {
                return;
            }

            WindowBounds bounds = Settings.ScreenLayout.GetBounds(this.thisScreen.Bounds.Width, this.thisScreen.Bounds.Height);
            // Positions and sizes are truncated to integers when stored.
            bounds.Update((int)this.Left, (int)this.Top, (int)this.ActualWidth, (int)this.ActualHeight);
        }

        /// <summary>
        /// ウィンドウのサイズ変更を処理する。
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            if (!this.initialized)
            {
                return;
            }

            // The bounds are read for the screen found last; a size change does not check the
            // screen again.
            WindowBounds bounds = Settings.ScreenLayout.GetBounds(this.thisScreen.Bounds.Width, this.thisScreen.Bounds.Height);
            switch (this.WindowState)
            {
                case WindowState.Maximized:
                    // Maximized: the border is removed, the padding is set to the system
                    // resize-border thickness, and the maximize button shows maximizedButtonText.
                    this.outerBorder.BorderThickness = new Thickness(0d);
                    this.outerBorder.Padding = Microsoft.Windows.Shell.SystemParameters2.Current.WindowResizeBorderThickness;
                    this.maximizeButton.Content = this.maximizedButtonText;
                    this.closeButton.Margin = new Thickness(0d);
                    break;
                case WindowState.Normal:
                    this.outerBorder.BorderThickness = new Thickness(1d);
                    this.outerBorder.Padding = new Thickness(0d);
                    this.maximizeButton.Content = this.normalButtonText;
                    this.closeButton.Margin = new Thickness(0d, 0d, 5d, 0d);
                    // Normal: a 1-pixel border, a 5-pixel right margin on the close button, and
                    // the new size is stored.
                    bounds.Update((int)this.Left, (int)this.Top, (int)this.ActualWidth, (int)this.ActualHeight);
                    break;
            }
        }

        /// <summary>
        /// アクティブ化時にフックを解除する。
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            // The title buttons carry activeTag only while the window is active; their Tag is null
            // otherwise.
            this.closeButton.Tag = this.activeTag;
            this.maximizeButton.Tag = this.activeTag;
            this.minimizeButton.Tag = this.activeTag;
            // No hooks are needed while the window is active, since its own key and wheel handlers
            // receive the input directly.
            this.ReleaseHooks();
            base.OnActivated(e);
        }

        /// <summary>
        /// 非アクティブ化時にフックを設定する。
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            this.closeButton.Tag = null;
            this.maximizeButton.Tag = null;
            this.minimizeButton.Tag = null;
            // Installing the hooks on deactivation lets a triple Ctrl tap, or a wheel over the
            // time, act while another window has focus.
            this.SetupHooks();
            base.OnDeactivated(e);
        }

        /// <summary>
        /// ドロップされたファイルや文字列を取り込む。
        /// </summary>
        protected override void OnDrop(DragEventArgs e)
        {
            // Holding Shift at drop time appends instead of replacing. Dropped files are split by
            // one file-name pattern into sounds, and all other files count as programs. Dropped
            // text is classified line by line, as with a paste.
            bool append = ModifierKeys.Shift == (Keyboard.Modifiers & ModifierKeys.Shift);
            List<string> sounds = new List<string>();
            List<string> programs = new List<string>();
            List<string> times = new List<string>();
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                foreach (string file in files)
                {
                    if (Regex.IsMatch(file, ResourceLoader.LookupString(40417), RegexOptions.IgnoreCase))
                    {
                        sounds.Add(file);
                    }
                    else
                    {
                        programs.Add(file);
                    }
                }
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                string text = e.Data.GetData(DataFormats.Text) as string;
                string[] lines = text.Split(new char[] { '\t', '\r', '\n' });
                foreach (string line in lines)
                {
                    string item = line.Trim();
                    if (Regex.IsMatch(item, ResourceLoader.LookupString(40232), RegexOptions.IgnoreCase))
                    {
                        sounds.Add(item);
                    }
                    else if (Regex.IsMatch(item, ResourceLoader.LookupString(40204), RegexOptions.IgnoreCase))
                    {
                        programs.Add(item);
                    }
                    else if (Regex.IsMatch(this.ToHalfWidth(item), this.patternAnyTime, RegexOptions.IgnoreCase))
                    {
                        times.Add(this.ToHalfWidth(item));
                    }
                }
            }

            this.AddFiles(sounds, programs, append);
            // Only the first matching time is applied, after the files are registered.
            if (0 < times.Count)
            {
                this.ApplyTimeText(times[0]);
            }
        }

        /// <summary>
        /// ファイルのドラッグを受け付ける。
        /// </summary>
        protected override void OnDragOver(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// 表示完了時に自動開始する。
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Auto-start waits for the first rendered frame, after Initialize has taken
            // spanSetting from StartSeconds. A start time of zero never auto-starts.
            if (0 < AppConfig.StartSeconds && AppConfig.AutoStart)
            {
                this.StartTimer();
            }
        }

        /// <summary>
        /// 少し待ってからウィンドウをアクティブにする。
        /// </summary>
        private void WaitAndActivate(object state)
        {
            // Runs on a thread-pool thread. The 100 ms pause lets ShowWindow and Topmost take
            // effect before activation, and Dispatcher.Invoke blocks this worker until the UI
            // thread has run ActivateOnDispatcher.
            Thread.Sleep(100);
            this.Dispatcher.Invoke(new Action(this.ActivateOnDispatcher));
        }

        /// <summary>
        /// ウィンドウをアクティブにして最前面を解除する。
        /// </summary>
        private void ActivateOnDispatcher()
        {
            // Topmost was only a temporary lift from BringToFront; clearing it after activation
            // leaves an ordinary window in front.
            this.ForceActivate();
            this.Topmost = false;
        }

        /// <summary>
        /// 少し待ってからメニューを開いている数を減らす。
        /// </summary>
        private void WaitAndDecrement(object state)
        {
            // The same delayed pattern as WaitAndActivate; the 100 ms pause keeps the key guard
            // active just after the menu closes.
            Thread.Sleep(100);
            this.Dispatcher.Invoke(new Action(DecrementMenuOpenCount));
        }

        /// <summary>
        /// メニューを開いている数を減らす。
        /// </summary>
        private static void DecrementMenuOpenCount()
        {
            // Static because menuOpenCount is static. Interlocked pairs with the increment in
            // OnContextMenuOpened.
            Interlocked.Decrement(ref menuOpenCount);
        }
    }
}
