/*
 * Tests SettingVm next to the locator's MainViewModel: UseAppList must be a copy, so inserting
 * into it leaves the main list alone, and GetAppMetaBylnkPath must describe a plain file, cache
 * its icon and give null for a missing path.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using HandyTool.Model;
using HandyTool.ViewModel;
using Xunit;

namespace HandyTool.Tests
{
    public class SettingVmTests
    {
        [Fact]
        public void UseAppListIsACopyOfTheBarsList()
        {
            var main = new ViewModelLocator().Main;
            main.AppList = new ObservableCollection<QuickAppMeta> { new QuickAppMeta { AppName = "记事本" } };

            var settingVm = new SettingVm();
            settingVm.UseAppList.Insert(0, new QuickAppMeta { AppName = "计算器" });

            Assert.Equal("记事本", Assert.Single(main.AppList).AppName);
            Assert.Equal(2, settingVm.UseAppList.Count);
        }

        [Fact]
        public void ReadsAPlainFileAndCachesItsIcon()
        {
            // This locator is built only for its static constructor, which sets up the service
            // locator before SettingVm is created.
            new ViewModelLocator();
            var settingVm = new SettingVm();
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "HandyToolProbe.txt");
            File.WriteAllText(file, "probe");
            var icon = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "icons", "HandyToolProbe.png");
            // Deleting the icon first means the later File.Exists proves that GetAppMetaBylnkPath
            // wrote it, named after the file, under the program's icons folder.
            File.Delete(icon);

            var appMeta = settingVm.GetAppMetaBylnkPath(file);

            Assert.Equal(file, appMeta.AppPath);
            Assert.Equal(dir, appMeta.AppDir);
            Assert.Equal("", appMeta.Arguments);
            Assert.True(File.Exists(icon));
            Assert.Null(settingVm.GetAppMetaBylnkPath(Path.Combine(dir, "missing.exe")));
        }
    }
}
