/*
 * Code-behind of the about window; once the XAML is loaded, it shows the executing assembly's
 * version in TbVersion.
 */
using System.Reflection;
using System.Windows;

namespace HandyTool.View
{
    /// <summary>
    /// AboutWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            this.TbVersion.Text = "版本 " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
