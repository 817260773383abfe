/*
 * One quick-launch entry held as five strings; the tests fill AppPath, AppDir and Arguments from a
 * file's path and its folder.
 */
namespace HandyTool.Model
{
    /// <summary>
    /// 快捷启动项，保存在 config/app.json
    /// </summary>
    public class QuickAppMeta
    {
        public string AppName { get; set; }
        public string AppPath { get; set; }
        public string Arguments { get; set; }
        public string AppDir { get; set; }
        public string AppImage { get; set; }
    }
}
