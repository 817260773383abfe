/*
 * When the mouse enters this small window, it hides itself and shows MainWindow.This at the same
 * left edge, two units lower, swapping one window for the other.
 */
using HandyTool.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HandyTool.View
{
    /// <summary>
    /// TopWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TopWindow : Window
    {
        public TopWindow()
        {
            InitializeComponent();


        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            var mainWindow = MainWindow.This;
            this.Hide();
            mainWindow.Left = this.Left;
            mainWindow.Top = this.Top+2;
            mainWindow.Show();
        }
    }
}
