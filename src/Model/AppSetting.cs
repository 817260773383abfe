/*
 * Two on/off program settings, serialized as JSON by property name.
 */
namespace HandyTool.Model
{
    /// <summary>
    /// 程序设置，保存在 config/setting.json
    /// </summary>
    public class AppSetting
    {
        public bool IsTopmost { get; set; }
        public bool IsRunPcStarted { get; set; }
    }
}
