/*
 * Drives a small floating window that tucks into the screen edges. A drag through DragMove sets
 * _isMove, and from then on a 100 ms timer refreshes a cached snapshot of the window and work-area
 * geometry. On mouse-up or mouse-leave, CalcWindowPosition checks that snapshot against the work
 * area. It either hides this window and shows a top, left or right strip window, or it pulls the
 * window back up from the bottom. Strip windows restore it through the static This. Messenger
 * tokens open the settings and about windows, and a menu item adds or removes a Startup-folder
 * shortcut and saves that choice.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonServiceLocator;
using H.NotifyIcon;
using HandyTool.Helper;
using HandyTool.View;
using HandyTool.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using WinForms = System.Windows.Forms;

namespace HandyTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow
    {
        #region 变量
        /// <summary>
        /// Set in the constructor so strip windows can move and reshow this window when the mouse
        /// enters them.
        /// </summary>
        public static MainWindow This;
        /// <summary>
        /// A WinForms timer raises Tick on the creating UI thread through the message loop, so
        /// GetPos can read WPF properties directly.
        /// </summary>
        private readonly WinForms.Timer _timer;
        /// <summary>
        /// Gates the timer refresh; it is set when a left-button drag begins.
        /// </summary>
        private bool _isMove;
        private SettingVm _settingVm;
        
        /// <summary>
        /// These cached values are read by CalcWindowPosition, and _winRight and _winBottom are
        /// derived from left plus width and top plus height.
        /// </summary>
        private double _winHeight;
        private double _winWidth;
        private double _winTop;
        private double _winLeft;
        private double _winRight;
        private double _winBottom;
        private double _workareaWidth;
        private double _workareaHeight;
        private double _screenWidth;
        private double _screenHeight;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out Point pt);

        /// <summary>
        /// The strip windows are built once and reused by Hide and Show, never recreated.
        /// </summary>
        private LeftWindow _leftWindow = new LeftWindow();
        private TopWindow _topWindow = new TopWindow();
        private RightWindow _rightWindow = new RightWindow();
        private SettingWindow _settingWindow = new SettingWindow();
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            This = this;
            // Seeds the snapshot before any mouse event arrives.
            GetPos();
            RegisterToken();
            _timer = new WinForms.Timer { Interval = 100 };
            _timer.Tick += _timer_Tick;
            _timer.Enabled = true;
            _timer.Start();
        }

        #region private
        private void RegisterToken()
        {
            // The token ties this handler to the Send in MiShowSettingWindow_Click. The view model
            // is created lazily and then reused, so the settings window keeps its state between
            // shows. Activate brings the window forward if it is already open.
            Messenger.Default.Register<string>("", "ShowSettingWindow", p =>
            {
                if (_settingVm == null)
                {
                    _settingVm = new SettingVm();
                }
                _settingWindow.DataContext = _settingVm;
                _settingWindow.Show();
                _settingWindow.Activate();
            }, false);

            Messenger.Default.Register<string>("", "ShowAboutWindow", p =>
            {
                // A fresh window is made for each request, and ShowDialog blocks this handler
                // until that window closes.
                var aboutWindow = new AboutWindow();
                aboutWindow.ShowDialog();
            }, false);
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            if (_isMove)
            {
                GetPos();
            }
        }

        /// <summary>
        /// Screen size is cached along with work-area size, but the docking checks below use only
        /// work-area values.
        /// </summary>
        private void GetPos()
        {
            _winWidth = this.Width;
            _winHeight = this.Height;
            _winTop = Top;
            _winLeft = Left;
            _winRight = Left + _winWidth;
            _winBottom = Top + _winHeight;
            _workareaWidth = SystemParameters.WorkArea.Width;
            _workareaHeight = SystemParameters.WorkArea.Height;
            _screenWidth = SystemParameters.PrimaryScreenWidth;
            _screenHeight = SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// The refresh comes first because the snapshot may be up to one tick old.
        /// </summary>
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            GetPos();
            CalcWindowPosition();
        }

        /// <summary>
        /// The checks run in order: top first, then left, then right, then bottom. A window off the
        /// top-left corner therefore docks to the top. Left and right docking need the window's top
        /// below zero. With a 300-wide window, a 1920 work area and Left 1625, right is 1925, which
        /// is at least 1922, so the right strip goes to Left 1908.
        /// </summary>
        private void CalcWindowPosition()
        {
            try
            {
                //靠顶部隐藏与显示
                if (_winTop <= -2)
                {
                    Hide();
                    _topWindow.Topmost = true;
                    _topWindow.Top = -5;
                    if (_winLeft < 0)
                    {
                        _topWindow.Left = 1;
                    }
                    else if (_winRight > _workareaWidth)
                    {
                        // The clamp uses the main window's width. With a width of 300 and a work
                        // area of 1920, the strip's Left is 1620.
                        _topWindow.Left = _workareaWidth - _winWidth;
                    }
                    else
                    {
                        _topWindow.Left = _winLeft;
                    }
                    _topWindow.Topmost = true;
                    _topWindow.Show();
                }
                //靠左隐藏与显示
                else if (_winLeft <= -2 && _winTop > 0)
                {
                    Hide();
                    _leftWindow.Topmost = true;
                    _leftWindow.Left = -5;
                    if (_winBottom >= _workareaHeight)
                    {
                        // For example, a height of 200 with a work-area height of 1040 puts the
                        // strip's Top at 840.
                        _leftWindow.Top = _workareaHeight - _winHeight;
                    }
                    else if (_winTop <= 0)
                    {
                        _leftWindow.Top = 1;
                    }
                    else
                    {
                        _leftWindow.Top = _winTop;
                    }
                    _leftWindow.Topmost = true;
                    _leftWindow.Show();
                }
                //靠右隐藏与显示
                else if (_winRight >= _workareaWidth + 2 && _winTop > 0)
                {
                    Hide();
                    _rightWindow.Topmost = true;
                    // The strip is placed 12 inside the work area's right edge so that part of it
                    // stays visible.
                    _rightWindow.Left = _workareaWidth - 12;
                    if (_winBottom >= _workareaHeight)
                    {
                        _rightWindow.Top = _workareaHeight - _winHeight;
                    }
                    else if (_winTop <= 0)
                    {
                        _rightWindow.Top = 1;
                    }
                    else
                    {
                        _rightWindow.Top = _winTop;
                    }
                    _rightWindow.Topmost = true;
                    _rightWindow.Show();
                }
                //靠底部
                else if (_winBottom > _workareaHeight)
                {
                    // This is the only branch that moves the main window instead of hiding it. A
                    // Top of 900 with a height of 200 in a 1040 work area moves it to 840.
                    Top = _workareaHeight - _winHeight;
                    //必须要获得焦点，不然MouseLeftButtonUp的时候会立即出现白色的东西从unknow 文件窗体拖动到焦点在本窗体然后失去焦点的时候会出现
                    this.Focus();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown as a notification, not rethrown, so a failed
                // placement leaves the windows as they were.
                var tips = $"CalcWindowPosition Exception => {ex.Message}";
                LogHelper.Error(tips);
                NotificationHelper.Show("提示", tips, Notifications.Wpf.NotificationType.Error);
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the guard comes first. GetPos
            // runs before the drag so the snapshot starts current.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                GetPos();
                _isMove = true;
                DragMove();
            }
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // No GetPos here; this relies on the snapshot that the timer refreshes while _isMove
            // is set.
            CalcWindowPosition();
        }

        private void MiExit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // This ends the whole application, not just this window, so the hidden strip and
            // settings windows built up front are not left running.
            Application.Current?.Shutdown();
        }

        private void MiShowSettingWindow_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send("", "ShowSettingWindow");
        }

        private void MiAppExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MiRunPcStart_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem)
            {
                // The requested state is the opposite of the current check, applied at once and
                // undone below on failure.
                var currentIsChecked = !menuItem.IsChecked;
                menuItem.IsChecked = currentIsChecked;
                // A failed change keeps the old check and the saved setting.
                if (!RunWhenPcStart(currentIsChecked))
                {
                    menuItem.IsChecked = !currentIsChecked;
                    return;
                }

                // The setting is saved only after the shortcut change has succeeded.
                var vm = ServiceLocator.Current.GetInstance<MainViewModel>();
                vm.AppSetting.IsRunPcStarted = currentIsChecked;
                vm.SaveAppSetting();

                LogHelper.Info(currentIsChecked?"启动项设置成功": "开机启动已取消");
            }
        }

        /// <summary>
        /// Returns true on success, including when nothing needed doing. It returns false only
        /// after an exception has been logged and shown. Enabling returns early if the shortcut
        /// file already exists, without checking what it points to.
        /// </summary>
        private bool RunWhenPcStart(bool isStarted)
        {
            try
            {
                if (isStarted)
                {
                    var shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                        "HandyTool.lnk");//开机自动运行快捷方式
                    if (File.Exists(shortcutPath))
                    {
                        return true;
                    }

                    // Late-bound COM through dynamic. If the ProgID is not registered, the type is
                    // null and CreateInstance throws, which lands in the catch.
                    dynamic wsh = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    dynamic shortcut = wsh.CreateShortcut(shortcutPath);
                    // The shortcut targets the entry assembly and starts in the application base
                    // directory.
                    shortcut.TargetPath = Assembly.GetEntryAssembly().Location;
                    shortcut.Arguments = "";
                    shortcut.WorkingDirectory = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                    shortcut.Save();
                }
                else
                {
                    var shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                        "HandyTool.lnk");
                    if (File.Exists(shortcutPath))
                    {
                        File.Delete(shortcutPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // The stack trace is added to the text, so the notification carries the full
                // detail as well.
                var tips = $"设置启动项异常 => {ex.Message}{ex.StackTrace}";
                LogHelper.Error(tips);
                NotificationHelper.Show("异常提示", tips, Notifications.Wpf.NotificationType.Error);
                return false;
            }
            return true;
        }
        #endregion
    }
}
