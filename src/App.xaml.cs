/*
 * Starts the application, first going through an external updater when the EnabledAutoUpdate
 * setting is on. In that case it loads AutoUpdate.exe from the application's base directory by
 * reflection and asks its manager whether an update is due. If so, it launches that executable and
 * shuts down; if not, it opens MainWindow. Any exception on that path is logged and ends the
 * application. When the setting is off, MainWindow is shown directly.
 */
using System;
using System.Windows;
using System.Diagnostics;


namespace WindRemoter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        void Application_Startup(object sender, StartupEventArgs e)
        {
            if (WindRemoter.Properties.Settings.Default.EnabledAutoUpdate)
            {
                // This logging hook is only attached when auto-update is on; it records the exit
                // but doesn't stop the process from ending.
                AppDomain.CurrentDomain.UnhandledException += delegate(object d, UnhandledExceptionEventArgs ap)
                {
                    AutoUpdateInterface.cGlobe_Log.Error(AutoUpdateInterface.cGlobe_Log.GetMethodInfo() + "异常退出");
                };
                //检查更新
                try
                {
                AutoUpdateInterface.InterfaceAutoUpdateMng mng = null;
                // The updater is looked for next to this executable, whatever the working directory.
                string strPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AutoUpdate.exe");
                if (System.IO.File.Exists(strPath))
                {
                    // CreateInstance returns null when the type isn't found, and the as-cast gives
                    // null when the type doesn't implement the interface; either way mng is null
                    // and the main window opens.
                    mng =
                        System.Reflection.Assembly.LoadFrom(strPath).CreateInstance("AutoUpdate.AUpdateMng") as AutoUpdateInterface.InterfaceAutoUpdateMng;
                }
                else
                {
                    mng = null;
                }
                if (mng != null && mng.IsUpdate())
                {
                    // UseShellExecute false starts the file directly as a process, and Shutdown
                    // follows at once, so this instance ends after handing over.
                    Process p = new Process();
                    p.StartInfo.FileName = strPath;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    Application.Current.Shutdown();
                }
                else
                {
                    MainWindow wnd = new MainWindow();
                    wnd.Show(); 
                }
                }
                catch (System.Exception ex)
                {
                    // Errors from loading the assembly, from IsUpdate, from starting the process
                    // or from building the window all land here, and the app closes without a
                    // window.
                    AutoUpdateInterface.cGlobe_Log.Error(AutoUpdateInterface.cGlobe_Log.GetMethodInfo() + ex.Message);
                    Application.Current.Shutdown();
                }
            }
            else
            {
                MainWindow wnd = new MainWindow();
                wnd.Show(); 
            }
        }
    }
}
