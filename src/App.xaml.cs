using log4net.Config;
using System;
using System.IO;
using System.Windows;

namespace SyveDex
{
    /// <summary>
    /// Entry point: configures logging from log4net.config beside the program, then shows the
    /// splash screen, which loads the settings and opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            new SplashScreen().Show();
        }
    }
}
