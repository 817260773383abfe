// Stand-in for the AutoUpdater.NET package, which the NuGet registry here does not serve.
// Only AutoUpdater.Start(string): it reads item/version and item/url from the update XML and,
// when that version is newer than the running program's, offers to open the download url.
// Any failure is silent.
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static void Start(string appCast)
        {
            new Thread(() =>
            {
                try
                {
                    var xml = new XmlDocument();
                    using (var client = new WebClient())
                    {
                        xml.LoadXml(client.DownloadString(appCast));
                    }
                    var version = new Version(xml.SelectSingleNode("item/version").InnerText.Trim());
                    var url = xml.SelectSingleNode("item/url").InnerText.Trim();
                    if (version > Assembly.GetEntryAssembly().GetName().Version)
                    {
                        Ask(version, url);
                    }
                }
                catch (Exception)
                {
                    // 与原库默认行为一致：检查失败时不打扰用户
                }
            }) { IsBackground = true }.Start();
        }

        private static void Ask(Version version, string url)
        {
            if (MessageBox.Show($"发现新版本 {version}，是否下载？", "更新提示",
                    MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                Process.Start(url);
            }
        }
    }
}
