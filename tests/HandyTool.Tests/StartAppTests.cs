/*
 * Runs the StartApp command of the locator's MainViewModel twice: once with /bin/sh and a script
 * that writes its arguments to args.txt beside itself, and once with a nonexistent path, which
 * must return without throwing.
 */
using System.IO;
using System.Threading;
using HandyTool.Model;
using HandyTool.ViewModel;
using Xunit;

namespace HandyTool.Tests
{
    public class StartAppTests
    {
        [Fact]
        public void StartsTheProgramWithItsArguments()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            var script = Path.Combine(dir, "args.sh");
            var output = Path.Combine(dir, "args.txt");
            File.WriteAllText(script, "echo \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            var main = new ViewModelLocator().Main;

            main.StartApp.Execute(new QuickAppMeta { AppPath = "/bin/sh", Arguments = script + " 甲 b" });

            // The script runs as a separate process, so the test checks for its output 100 times
            // at 100 ms, waiting up to about ten seconds.
            for (var i = 0; i < 100 && !File.Exists(output); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("甲 b", File.ReadAllText(output).Trim());
        }

        [Fact]
        public void MissingPathDoesNothing()
        {
            // 若仍去启动，异常会经 NotificationHelper 抛出（Mono 下没有 WPF）
            var main = new ViewModelLocator().Main;
            main.StartApp.Execute(new QuickAppMeta { AppPath = "/no/such/app" });
        }
    }
}
