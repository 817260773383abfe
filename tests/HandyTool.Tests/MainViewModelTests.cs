/*
 * Checks three things about a new MainViewModel: it loads the app-list and settings JSON from the
 * paths the locator's instance reports, it writes a changed IsTopmost straight back, and it starts
 * with an empty list and default settings once both files are deleted.
 */
using System.IO;
using HandyTool.Model;
using HandyTool.ViewModel;
using Newtonsoft.Json;
using Xunit;

namespace HandyTool.Tests
{
    public class MainViewModelTests
    {
        [Fact]
        public void LoadsSavedAppsAndSettings()
        {
            var vm = new ViewModelLocator().Main;
            File.WriteAllText(vm.AppListDataPath, "[{\"AppName\":\"记事本\",\"AppPath\":\"/bin/true\",\"Arguments\":\"-a\"}]");
            File.WriteAllText(vm.AppSettingPath, "{\"IsTopmost\":true,\"IsRunPcStarted\":true}");

            var loaded = new MainViewModel();

            Assert.Equal("记事本", Assert.Single(loaded.AppList).AppName);
            Assert.True(loaded.IsTopmost);
            Assert.True(loaded.AppSetting.IsRunPcStarted);
            loaded.IsTopmost = false;
            // Reading the file right after the assignment shows that the change is saved by the
            // time the setter returns.
            Assert.False(JsonConvert.DeserializeObject<AppSetting>(File.ReadAllText(vm.AppSettingPath)).IsTopmost);

            File.Delete(vm.AppListDataPath);
            File.Delete(vm.AppSettingPath);
            var fresh = new MainViewModel();
            Assert.Empty(fresh.AppList);
            Assert.False(fresh.AppSetting.IsTopmost);
        }
    }
}
