/*
 * Holds the main window's state: the list of launchable programs and the app settings, both read
 * from JSON files in a config folder under the application's base directory when the view model is
 * built. Toggling IsTopmost copies the value into AppSetting and rewrites the settings file at
 * once. Commands let the view ask for the settings window through a messenger message and start a
 * listed program with its optional arguments. Load and launch failures are logged and shown as
 * error notifications, not rethrown.
 */
using AutoUpdaterDotNET;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using HandyTool.Helper;
using HandyTool.Model;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;

namespace HandyTool.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public string AppListDataPath;
        public string AppSettingPath;

        private bool _isTopmost;
        public bool IsTopmost
        {
            get => _isTopmost;
            set
            {
                // Set returns true only when the value actually changed, so assigning the current
                // value writes nothing to disk.
                if (Set(() => IsTopmost, ref _isTopmost, value))
                {
                    AppSetting.IsTopmost = value;
                    SaveAppSetting();
                }
            }

        }

        private AppSetting _appSetting = new AppSetting();
        public AppSetting AppSetting
        {
            get => _appSetting;
            set => Set(() => AppSetting, ref _appSetting, value);
        }


        private ObservableCollection<QuickAppMeta> _appList = new ObservableCollection<QuickAppMeta>();

        public ObservableCollection<QuickAppMeta> AppList
        {
            get => _appList;
            set => Set(() => AppList, ref _appList, value);
        }

        public MainViewModel()
        {
            try
            {
                // Paths are joined by plain string concatenation with backslashes, so they rely on
                // the base directory ending in a separator and on Windows-style paths.
                var dir = AppDomain.CurrentDomain.BaseDirectory + "config";
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                AppListDataPath = dir + @"\app.json";
                if (!File.Exists(AppListDataPath))
                {
                    AppList = new ObservableCollection<QuickAppMeta>();
                }
                else
                {
                    // A malformed app list is reported here and leaves AppList empty, so the
                    // settings below still load.
                    try
                    {
                        var jsonData = JsonHelper.ReadFile(AppListDataPath);
                        AppList = JsonConvert.DeserializeObject<ObservableCollection<QuickAppMeta>>(jsonData);
                    }
                    catch (Exception ex)
                    {
                        var content = $"AppList Init Exception => {ex.Message}{ex.StackTrace}";
                        LogHelper.Error(content);
                        NotificationHelper.Show("异常提示", content, Notifications.Wpf.NotificationType.Error);
                    }
                }

                AppSettingPath = dir + @"\setting.json";
                if (!File.Exists(AppSettingPath))
                {
                    AppSetting = new AppSetting();
                }
                else
                {
                    var jsonData = JsonHelper.ReadFile(AppSettingPath);
                    AppSetting = JsonConvert.DeserializeObject<AppSetting>(jsonData);
                    // Going through the property instead of the field means a stored true differs
                    // from the default false and triggers SaveAppSetting, writing the just-loaded
                    // settings straight back; a stored false causes no write.
                    IsTopmost = AppSetting.IsTopmost;
                }

                // Shares the try with loading the settings, so a failure there skips the update check.
                AutoUpdater.Start("https://updates.example/update.xml");
            }
            catch (Exception ex)
            {
                var content = $"Main Init Exception => {ex.Message}{ex.StackTrace}";
                LogHelper.Error(content);
                NotificationHelper.Show("异常提示", content, Notifications.Wpf.NotificationType.Error);
            }
        }

        /// <summary>
        /// Exceptions from serializing or writing are not caught here and reach the caller, such as
        /// the IsTopmost setter.
        /// </summary>
        public void SaveAppSetting()
        {
            var jsonData = JsonConvert.SerializeObject(AppSetting);
            JsonHelper.WriteFile(AppSettingPath, jsonData);
        }

        /// <summary>
        /// The expression body builds a new RelayCommand each time the property is read.
        /// </summary>
        public ICommand ShowSettingWindow => new RelayCommand(OnShowSettingWindow);

        private void OnShowSettingWindow()
        {
            // Only receivers registered for a string message with the token "ShowSettingWindow"
            // get this; the empty payload carries no data.
            Messenger.Default.Send("", "ShowSettingWindow");
        }


        public ICommand StartApp => new RelayCommand<QuickAppMeta>(OnStartApp);
        private void OnStartApp(QuickAppMeta appMeta)
        {
            // A null parameter, such as a binding with nothing selected, is ignored.
            if (appMeta == null)
            {
                return;
            }

            // A program whose file no longer exists is skipped silently, with no log entry or
            // notification.
            if (!File.Exists(appMeta.AppPath))
            {
                return;
            }

            try
            {
                // Arguments are passed only when non-empty; otherwise the single-argument overload
                // starts the file as is.
                if (!string.IsNullOrEmpty(appMeta.Arguments))
                {
                    Process.Start(appMeta.AppPath, appMeta.Arguments);
                }
                else
                {
                    Process.Start(appMeta.AppPath);
                }
            }
            catch (Exception ex)
            {
                var content = $"StartApp Exception => {ex.Message}{ex.StackTrace}";
                LogHelper.Error(content);
                NotificationHelper.Show("异常提示", content, Notifications.Wpf.NotificationType.Error);
            }
        }
    }
}
