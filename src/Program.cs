namespace TelriDor.ElvoTec.OutlookConfigurator
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The program's start.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the form <see cref="Main"/>.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Main());
        }
    }
}
