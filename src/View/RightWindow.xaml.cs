using System.Windows.Input;

namespace HandyTool.View
{
    /// <summary>
    /// RightWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RightWindow
    {
        public RightWindow()
        {
            InitializeComponent();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            var mainWindow = MainWindow.This;
            this.Hide();
            // Offset 57 left of the strip, which stands 12 inside the edge; the right edge stays
            // beyond the threshold only if the width is at least 71.
            mainWindow.Left = this.Left - 57;
            mainWindow.Top = this.Top;
            mainWindow.Show();
        }
    }
}
