/*
 * The static constructor points the service locator at SimpleIoc's default container and registers
 * MainViewModel; Main then returns that container's single cached instance.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace HandyTool.ViewModel
{
    /// <summary>
    /// 在 App.xaml 中声明为 Locator，视图模型都从这里取得
    /// </summary>
    public class ViewModelLocator
    {
        static ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main => ServiceLocator.Current.GetInstance<MainViewModel>();
    }
}
