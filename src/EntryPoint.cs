/*
 * Starts the WPF app inside a Visual Basic single-instance host. Main hands control to the
 * wrapper, whose first-instance startup shows the splash screen and runs App until it exits. Any
 * later launch is routed to the running instance and only raises a warning there.
 */
using System;
using System.Windows;
using Microsoft.VisualBasic.ApplicationServices;

namespace PelvoRo
{
    public class EntryPoint
    {
        [STAThread]
        public static void Main(string[] args)
        {
            SingleInstanceApplicationWrapper wrapper = new SingleInstanceApplicationWrapper();
            wrapper.Run(args);
        }
    }

    public class SingleInstanceApplicationWrapper : WindowsFormsApplicationBase
    {
        private App wpfApp;

        public SingleInstanceApplicationWrapper()
        {
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs eventArgs)
        {
            base.OnStartup(eventArgs);
            SplashScreen splash = new SplashScreen("Images/WXLog.png");
            splash.Show(true);
            wpfApp = new App();
            wpfApp.InitializeComponent();
            wpfApp.Run();
            // Run blocks until the WPF app ends; returning false keeps the base class from
            // starting its own Windows Forms message loop.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            MessageBox.Show("已有实例在运行！本程序每次只运行一个实例。", System.Windows.Forms.Application.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        }
    }
}
