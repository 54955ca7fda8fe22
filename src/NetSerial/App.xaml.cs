using System;
using System.Windows;

namespace NetSerial
{
    public partial class App : Application
    {
        /// <summary>
        /// The tunnels' threads run until their tunnel is deleted, so closing the window ends the
        /// process itself.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            Environment.Exit(e.ApplicationExitCode);
        }
    }
}
