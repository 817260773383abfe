using System.Windows.Input;

namespace HandyTool.View
{
    /// <summary>
    /// LeftWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LeftWindow
    {
        public LeftWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            var mainWindow = MainWindow.This;
            this.Hide();
            // Shifted 3 right of the strip's Left (-5), so the restored window sits at -2, still
            // on the hide threshold, and docks again when the mouse leaves it.
            mainWindow.Left = this.Left + 3;
            mainWindow.Top = this.Top;
            mainWindow.Show();
        }
    }
}
