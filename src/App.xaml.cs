/*
 * Keeps one running copy of the program and turns otherwise unhandled exceptions into message
 * boxes. On startup it asks for a named mutex that it owns at once. If another process already
 * created that mutex, it shows a notice, drops its reference and shuts down without hooking any
 * handlers. Otherwise it hooks handlers for UI-thread, other-thread and unobserved task
 * exceptions. On exit it releases the mutex only if this process still holds it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace HandyTool
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App
    {
        private Mutex _instanceMutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Named mutex keeps one copy per session; the first process owns it until exit, a
            // second sees createdNew false.
            _instanceMutex = new Mutex(true, "HandyTool", out var createdNew);
            if (!createdNew)
            {
                MessageBox.Show("程序已启动!");
                // Clearing the field makes OnExit skip ReleaseMutex, which would throw here
                // because this process never owned the mutex.
                _instanceMutex = null;
                Current.Shutdown();
                return;
            }

            // Only the instance that won the mutex gets the exception handlers.
            RegisterEvents();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The release runs on the UI thread, the same thread that created and owns the mutex
            // in OnStartup.
            _instanceMutex?.ReleaseMutex();
            _instanceMutex = null;
            base.OnExit(e);
        }

        private void RegisterEvents()
        {
            //普通UI线程异常未捕获
            DispatcherUnhandledException += (sender, e) =>
            {
                // The text is the outer message, then the inner exception's message and stack
                // trace when there is an inner exception.
                MessageBox.Show("未知异常! " + Environment.NewLine +
                                e.Exception.Message +
                                (e.Exception.InnerException == null
                                    ? ""
                                    : Environment.NewLine + e.Exception.InnerException.Message) +
                                (e.Exception.InnerException == null
                                    ? ""
                                    : Environment.NewLine + e.Exception.InnerException.StackTrace) +
                                Environment.NewLine,
                    "HandyTool", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Marking the exception handled keeps the dispatcher and the app running after the
                // box is closed.
                e.Handled = true;
            };
            //非UI线程异常未捕获
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                // Concatenating ExceptionObject uses its ToString, so the box shows the type,
                // message and stack. This event has no Handled flag to set.
                MessageBox.Show("未知异常2  " + e.ExceptionObject, "HandyTool",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            };
            //Task线程内未捕获异常
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                // Only the first inner exception of the AggregateException is shown, and the outer
                // message is left out. With no inner exception, the box holds just the heading.
                MessageBox.Show("未知错误! " + (e.Exception.InnerException == null
                                    ? ""
                                    : Environment.NewLine + e.Exception.InnerException.Message) +
                                (e.Exception.InnerException == null
                                    ? ""
                                    : Environment.NewLine + e.Exception.InnerException.StackTrace) +
                                Environment.NewLine,
                    "HandyTool", MessageBoxButton.OK, MessageBoxImage.Hand);
                // Marking the exception observed stops the runtime's escalation policy from
                // treating it as unhandled.
                e.SetObserved();
            };
        }
    }
}
