/*
 * Starts the BizTalk agent installer: a WPF main window fed by BizTalkStepProvider and run on an
 * STA thread.
 */
using System;
using System.Windows;
using Lorleno.Installer.Controls.Windows;

namespace Lorleno.Installer.Agent.BizTalk
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var window = new MainWindow();
            window.SetStepsProvider(new BizTalkStepProvider());
            new Application().Run(window);
        }
    }
}
