/*
 * Code-behind for a borderless settings window that handles dragging, minimizing, maximizing and
 * restoring by hand. It keeps BtnNormal and BtnMax in step, so that only the button for the other
 * window state is visible. Closing only hides the window, so the same instance can be shown again.
 * Double-clicking an item in the found-programs list or the in-use list edits the UseAppList of
 * the SettingVm set as DataContext.
 */
using HandyTool.Model;
using HandyTool.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace HandyTool.View
{
    /// <summary>
    /// SettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SettingWindow : Window
    {
        public SettingWindow()
        {
            InitializeComponent();
            // Matches the restore and maximize buttons to whatever WindowState the XAML left, so
            // the visible button offers the state the window is not in.
            if (this.WindowState == WindowState.Normal)
            {
                this.BtnNormal.Visibility = Visibility.Collapsed;
                this.BtnMax.Visibility = Visibility.Visible;
                this.WindowState = WindowState.Normal;
            }

            if (this.WindowState == WindowState.Maximized)
            {
                this.BtnNormal.Visibility = Visibility.Visible;
                this.BtnMax.Visibility = Visibility.Collapsed;
                this.WindowState = WindowState.Maximized;
            }


        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove only works while the left button is held, so other mouse moves are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling and hiding keeps the window object alive; BtnExit_Click goes through here
            // too, so it also only hides.
            e.Cancel = true;
            this.Hide();
        }

        private void BtnMinimized_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void BtnNormal_Click(object sender, RoutedEventArgs e)
        {

            this.BtnNormal.Visibility = Visibility.Collapsed;
            this.BtnMax.Visibility = Visibility.Visible;
            this.WindowState = WindowState.Normal;

        }

        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {

            this.BtnNormal.Visibility = Visibility.Visible;
            this.BtnMax.Visibility = Visibility.Collapsed;
            this.WindowState = WindowState.Maximized;

        }

        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Toggles between maximized and normal, swapping the two buttons the same way
            // BtnMax_Click and BtnNormal_Click do.
            if (e.ClickCount == 2)
            {

                if (this.WindowState == WindowState.Maximized)
                {
                    this.BtnNormal.Visibility = Visibility.Collapsed;
                    this.BtnMax.Visibility = Visibility.Visible;
                    this.WindowState = WindowState.Normal;

                    return;
                }

                this.BtnNormal.Visibility = Visibility.Visible;
                this.BtnMax.Visibility = Visibility.Collapsed;
                this.WindowState = WindowState.Maximized;

            }
        }

        /// <summary>
        /// 双击找到的程序，插入到使用列表的顶部
        /// </summary>
        private void SearchAppItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Expects to be attached to ListBoxItems, because the direct cast throws for any other
            // sender. The item goes to the top of UseAppList with no duplicate check.
            if (this.DataContext is SettingVm settingVm && ((ListBoxItem)sender).DataContext is QuickAppMeta appMeta)
            {
                settingVm.UseAppList.Insert(0, appMeta);
            }
        }

        /// <summary>
        /// 双击使用的程序，从使用列表移出
        /// </summary>
        private void UseAppItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is SettingVm settingVm && ((ListBoxItem)sender).DataContext is QuickAppMeta appMeta)
            {
                // Remove does nothing if the item is not in the list.
                settingVm.UseAppList.Remove(appMeta);
            }
        }
    }
}
