/*
 * Backs the settings window: it gathers candidate programs into SearchAppList and holds the chosen
 * programs in UseAppList. The constructor maps UseAppList from MainViewModel.AppList and starts a
 * background scan over the desktops, the Start Menu, Startup, the Programs folders and a fixed set
 * of system programs. The scan turns each entry into a QuickAppMeta through GetAppMetaBylnkPath,
 * which resolves shortcuts through the WScript.Shell COM object and caches each icon as a PNG.
 * Saving writes UseAppList as JSON to the main view model's data path, then maps it back into
 * MainViewModel.AppList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using HandyTool.Helper;
using HandyTool.Model;
using Mapster;
using Microsoft.Win32;
using Notifications.Wpf;

namespace HandyTool.ViewModel
{
    public class SettingVm : ViewModelBase
    {
        /// <summary>
        /// Win32 call used only by GetPublicDesktopFolderPath; it fills the StringBuilder passed to
        /// it.
        /// </summary>
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder lpszPath);
        const int MAX_PATH = 260;
        const int CSIDL_COMMON_DESKTOPDIRECTORY = 0x0019;

        public SettingVm()
        {  
            this.SearchAppList = new ObservableCollection<QuickAppMeta>();
            MainViewModel mainViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>();
            // Insertions and removals made here reach the main view model only through
            // OnSaveAppList, which writes the list back.
            this.UseAppList = mainViewModel.AppList.Adapt<ObservableCollection<QuickAppMeta>>();

            // Starts the background scan and returns at once; SearchAppList fills in while
            // IsShowMaskLayout is true.
            OnSearchAppMeta();
        }

        #region  绑定属性可发布更改版本

        private ObservableCollection<QuickAppMeta> _searchAppList = new ObservableCollection<QuickAppMeta>();
        public ObservableCollection<QuickAppMeta> SearchAppList
        {
            get => _searchAppList;
            set => Set(() => this.SearchAppList, ref _searchAppList, value);
        }

        private ObservableCollection<QuickAppMeta> _useAppList = new ObservableCollection<QuickAppMeta>();
        public ObservableCollection<QuickAppMeta> UseAppList
        {
            get => _useAppList;
            set => Set(() => this.UseAppList, ref _useAppList, value);
        }

        private bool _isShowMaskLayout;
        /// <summary>
        /// True while the scan in OnSearchAppMeta runs; it is set from the worker thread.
        /// </summary>
        public bool IsShowMaskLayout
        {
            get => _isShowMaskLayout;
            set => Set(() => this.IsShowMaskLayout, ref _isShowMaskLayout, value);
        }

        private string _selectedMenu;
        public string SelectedMenu
        {
            get => _selectedMenu;
            set => Set(() => this.SelectedMenu, ref _selectedMenu, value);
        }

        #endregion



        #region CommandBinding

        /// <summary>
        /// Each read of this property builds a new RelayCommand, and the other command properties
        /// below do the same.
        /// </summary>
        public System.Windows.Input.ICommand ShowAboutWindow
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(OnShowAboutWindow);
            }
        }
        private void OnShowAboutWindow()
        {
            // Sends a string message under the token "ShowAboutWindow"; opening the window is left
            // to whichever recipient is registered for that token.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send("", "ShowAboutWindow");
        }

        public System.Windows.Input.ICommand AddAppItem
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(OnAddAppItem);
            }
        }
        /// <summary>
        /// The picked file may be a shortcut or any other file. Null means its target is missing or could not be read.
        /// New items go to the top, and they are not checked against entries already in UseAppList.
        /// </summary>
        private void OnAddAppItem()
        {         
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog(); 
            // A cancelled dialog leaves UseAppList unchanged.
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            string appPath = ofd.FileName;          
            // A shortcut is resolved to its target and any other file is used directly; as a side
            // effect the icon is cached.
            var quickAppMeta = GetAppMetaBylnkPath(appPath);
            if (quickAppMeta==null)
            {
                return;
            }
            this.UseAppList.Insert(0, quickAppMeta);
        }

        public System.Windows.Input.ICommand SaveAppList
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(OnSaveAppList);
            }
        }
        private void OnSaveAppList()
        {    
            try
            {
                var mainViewModel = CommonServiceLocator.ServiceLocator.Current.GetInstance<MainViewModel>();
                #region 保存AppList

                string saveContent = Newtonsoft.Json.JsonConvert.SerializeObject(UseAppList);
                // The file is written before AppList is replaced, so if writing throws, the main
                // view model keeps its old list and the error is shown with its stack trace.
                JsonHelper.WriteFile(mainViewModel.AppListDataPath, saveContent);
                // Assigns a separate mapped collection rather than UseAppList itself, so later
                // edits in this window do not touch the main list until the next save.
                mainViewModel.AppList = this.UseAppList.Adapt<ObservableCollection<QuickAppMeta>>();

                #endregion

                string info = "设置保存成功";
                LogHelper.Info(info);
                NotificationHelper.Show("操作提示", info, NotificationType.Success);
            }
            catch (Exception ex)
            {
                string errorInfo = "SaveAppList Exception => " + ex.Message + ex.StackTrace;
                LogHelper.Error(errorInfo);
                NotificationHelper.Show("异常提示", errorInfo, NotificationType.Error);
            }
           
        }

        public System.Windows.Input.ICommand SearchAppMeta
        {
            get
            {
                return new GalaSoft.MvvmLight.Command.RelayCommand(OnSearchAppMeta);
            }
        }
        private void OnSearchAppMeta()
        {
            // Runs as a thread-pool task so the scan and the icon extraction do not block the
            // window; both the constructor and the SearchAppMeta command start it.
            Task.Factory.StartNew(() =>
            {
                IsShowMaskLayout = true;
                try
                {
                    string publicDesktopFolder = GetPublicDesktopFolderPath();
                    string privateDesktopFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                    string startMenuFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
                    string startupFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
                    string privatePrograms = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
                    // Unlike the other folders, the shared Programs folder is a fixed path rather
                    // than one looked up at run time.
                    string publicPrograms = "C:\\ProgramData\\Microsoft\\Windows\\Start Menu\\Programs";

                    var publicDesktopLnkFiles = GetLnkFilesByDir(publicDesktopFolder);
                    var privateDesktopLnkFiles = GetLnkFilesByDir(privateDesktopFolder);
                    var privateStartMenuLnkFiles = GetLnkFilesByDir(startMenuFolderPath);
                    var startupLnkFiles = GetLnkFilesByDir(startupFolderPath);
                    var privateStartLnkFiles = GetLnkFilesByDir(privatePrograms);
                    var publicStartLnkFiles = GetLnkFilesByDir(publicPrograms);

                    // System programs are added first, so when a shortcut's target exactly matches
                    // one of these paths, the dedup step below keeps the entry built from the
                    // executable itself.
                    string[] sysExePaths =
                    {
                        "C:\\Windows\\System32\\notepad.exe",//记事本
                        "C:\\WINDOWS\\system32\\calc.exe",//计算器
                        "C:\\Windows\\System32\\Taskmgr.exe",//任务管理器
                        "C:\\Windows\\System32\\mstsc.exe",//远程桌面
                        "C:\\Windows\\System32\\osk.exe",//屏幕键盘
                    };
                    List<string> appLnkPaths = new List<string>();
                    appLnkPaths.AddRange(sysExePaths);
                    appLnkPaths.AddRange(publicDesktopLnkFiles);
                    appLnkPaths.AddRange(privateDesktopLnkFiles);
                    appLnkPaths.AddRange(privateStartMenuLnkFiles);
                    appLnkPaths.AddRange(startupLnkFiles);
                    appLnkPaths.AddRange(privateStartLnkFiles);
                    appLnkPaths.AddRange(publicStartLnkFiles);


                    foreach (string appLnkPath in appLnkPaths)
                    {
                        // GetAppMetaBylnkPath catches its own errors and returns null, so one
                        // unreadable file is skipped and the loop goes on.
                        QuickAppMeta appMeta = GetAppMetaBylnkPath(appLnkPath);
                        if (appMeta != null)
                        {
                            // SearchAppList is changed on the UI thread through the dispatcher;
                            // Invoke blocks the worker until each change is done.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                // Entries added here are unique by AppPath, matched as exact
                                // strings. If the public desktop and the Start Menu both hold a
                                // shortcut to the same exe, only the first one found is added. The
                                // list is not cleared, so a rerun adds only new targets.
                                var appListItem = this.SearchAppList.FirstOrDefault(p => p.AppPath == appMeta.AppPath);
                                if (appListItem == null)
                                {
                                    this.SearchAppList.Add(appMeta);
                                }
                            });

                        }
                    }
                }
                catch (Exception ex)
                {

                    // An error outside GetAppMetaBylnkPath, such as an unreadable folder, ends the
                    // whole scan, and items already added stay in the list.
                    string errorInfo = "SearchAppMeta Exception => " + ex.Message + ex.StackTrace;
                    LogHelper.Error(errorInfo);
                    NotificationHelper.Show("异常提示", errorInfo, NotificationType.Error);
                }              
                // Reached after success or after a caught error, so the mask is lifted either way.
                IsShowMaskLayout = false;
            });             
        }

        /// <summary>
        /// 获取目录下所有快捷方式
        /// </summary>
        /// <param name="dirPath">需要遍历的目录路径</param>
        /// <param name="onlyLnkFile">是否只获取快捷方式 true:只获取快捷方式,false:所有文件</param>
        private string[] GetLnkFilesByDir(string dirPath,bool onlyLnkFile=true)
        {
            List<string> list = new List<string>();
            // A missing folder yields an empty array instead of an exception.
            if (!Directory.Exists(dirPath))
            {
                return list.ToArray();
            }
            if (onlyLnkFile)
            {
                // GetFiles with a pattern searches only the top folder, so shortcuts in subfolders
                // are not returned.
                list = Directory.GetFiles(dirPath, "*.lnk").ToList();//只获取快捷方式
            }
            else
            {
                list = Directory.GetFiles(dirPath).ToList();//获取所有文件
            }        
            return list.ToArray();
        }

        /// <summary>
        /// 获取公用桌面路径
        /// </summary>
        public static string GetPublicDesktopFolderPath()
        {
            // Sized to MAX_PATH characters, the output buffer size SHGetFolderPath expects.
            StringBuilder sb = new StringBuilder(MAX_PATH);
            //0.当前用户桌面，25.公用桌面
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DESKTOPDIRECTORY, IntPtr.Zero, 0, sb);
            return sb.ToString();

        }

        /// <summary>
        /// 根据快捷方式路径获取应用名称、应用路径、应用Icon
        /// </summary>
        /// <param name="appPath"></param>
        /// <returns></returns>
        public QuickAppMeta GetAppMetaBylnkPath(string appPath)
        {
            QuickAppMeta quickAppMeta = new QuickAppMeta();
            // Set before the try. For example, C:\Windows\System32\notepad.exe gives "notepad",
            // which also names the cached icon file.
            quickAppMeta.AppName = Path.GetFileNameWithoutExtension(appPath);
            try
            {    
                // Icons are cached in an icons folder under the application's base directory,
                // which is created on first use.
                string iconsPath = AppDomain.CurrentDomain.BaseDirectory + "icons";
                if (!Directory.Exists(iconsPath))
                {
                    Directory.CreateDirectory(iconsPath);
                }
                // The extension check ignores case, so .LNK files are resolved as shortcuts too.
                if (appPath.ToLower().EndsWith(".lnk"))
                {
                    // WScript.Shell is created late-bound through COM; CreateShortcut on an
                    // existing .lnk path loads it, so its target, arguments and working directory
                    // can be read.
                    dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
                    dynamic shortcut = shell.CreateShortcut(appPath);
                    quickAppMeta.AppPath = shortcut.TargetPath;
                    quickAppMeta.Arguments = shortcut.Arguments;
                    quickAppMeta.AppDir = shortcut.WorkingDirectory;
                    // A target that is not an existing file, such as a folder or a removed
                    // program, makes the shortcut unusable and returns null.
                    if (!File.Exists(quickAppMeta.AppPath))
                    {
                        return null;
                    }              
                    Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(shortcut.TargetPath);
                    Image sourceImage = icon.ToBitmap();
                    icon.Dispose();
                    // The cache key is the app name alone: for "notepad" the file is
                    // icons//notepad.png, and an existing file with that name is reused without
                    // being redrawn.
                    string iconSavePath = iconsPath + "//" + quickAppMeta.AppName + ".png";
                    if (!File.Exists(iconSavePath))
                    {
                        // Copies the extracted icon into a new Bitmap, draws it again at its own
                        // size and saves the result as a PNG.
                        Bitmap bitmap = new Bitmap(sourceImage);
                        Graphics graphics = Graphics.FromImage(bitmap);
                        graphics.DrawImage(sourceImage, 0, 0, sourceImage.Width, sourceImage.Height);
                        graphics.Dispose();
                        bitmap.Save(iconSavePath, System.Drawing.Imaging.ImageFormat.Png);
                        bitmap.Dispose();
                    }
                    sourceImage.Dispose();
                    quickAppMeta.AppImage = iconSavePath;
                }
                else
                {
                    if (!File.Exists(appPath))
                    {
                        return null;
                    }
                    // A non-shortcut file points at itself, with its full path, no arguments and
                    // its own folder as the working directory.
                    quickAppMeta.AppPath = Path.GetFullPath(appPath);
                    quickAppMeta.Arguments = "";
                    quickAppMeta.AppDir = Path.GetDirectoryName(appPath);
                    Icon icon = System.Drawing.Icon.ExtractAssociatedIcon(appPath);
                    Image sourceImage = icon.ToBitmap();
                    icon.Dispose();
                    string iconSavePath = iconsPath + "//" + quickAppMeta.AppName + ".png";
                    if (!File.Exists(iconSavePath))
                    {
                        Bitmap bitmap = new Bitmap(sourceImage);
                        Graphics graphics = Graphics.FromImage(bitmap);
                        graphics.DrawImage(sourceImage, 0, 0, sourceImage.Width, sourceImage.Height);
                        graphics.Dispose();
                        bitmap.Save(iconSavePath, System.Drawing.Imaging.ImageFormat.Png);
                        bitmap.Dispose();
                    }
                    sourceImage.Dispose();
                    quickAppMeta.AppImage = iconSavePath;
                }                
            }
            catch (Exception ex)
            {
                // Any failure, such as an icon that cannot be extracted, is logged and shown as a
                // notification, and the file counts as unusable; during a scan this can raise one
                // notification per failing file.
                string errorInfo = "GetAppMetaBylnkPath Exception => " + ex.Message + ex.StackTrace;
                LogHelper.Error(errorInfo);
                NotificationHelper.Show("异常提示", errorInfo, NotificationType.Error);
                return null;
            }            
            return quickAppMeta;
        }
        #endregion
    }
}
