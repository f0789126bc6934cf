using System.Data.SQLite;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using LorraTec.Dialogs;
using LorraTec.Utilities;

namespace LorraTec
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Shows the splash, registers the SQL function the searches call, creates the folders the
        /// settings name, then shows the main window and closes the splash.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Splasher.Splash = new SplashScreen();
            Splasher.ShowSplash();

            // Registered before the first connection opens, so every connection has it.
            SQLiteFunction.RegisterFunction(typeof(RemoveIhrab));

            CreateFolders();

            MainWindow mainWindow = new MainWindow();
            this.MainWindow = mainWindow;
            mainWindow.Show();

            Splasher.CloseSplash();
        }

        /// <summary>
        /// Creates the folders the settings name, and Thumbnails, where they are missing.
        /// </summary>
        public static void CreateFolders()
        {
            Directory.CreateDirectory(ApplicationProperties.Instance.BooksFolder);
            Directory.CreateDirectory(ApplicationProperties.Instance.PDFFolder);
            Directory.CreateDirectory(ApplicationProperties.Instance.TempFolder);
            Directory.CreateDirectory(ApplicationProperties.Instance.IndexFolder);
            Directory.CreateDirectory("Thumbnails");
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ErrorDialog dialog = new ErrorDialog(e.Exception);
            if (MainWindow != null && MainWindow.IsVisible)
                dialog.Owner = MainWindow;
            dialog.ShowDialog();
            e.Handled = true;
        }
    }
}
