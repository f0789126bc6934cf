using System;
using System.ComponentModel;
using System.Windows;
using LorraTec.Utilities;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Which parts of the progress window are shown.
    /// </summary>
    public class ProgressDialogSettings
    {
        public ProgressDialogSettings(bool showSubLabel, bool showCancelButton, bool showProgressBarIndeterminate)
        {
            ShowSubLabel = showSubLabel;
            ShowCancelButton = showCancelButton;
            ShowProgressBarIndeterminate = showProgressBarIndeterminate;
        }

        public bool ShowSubLabel { get; set; }
        public bool ShowCancelButton { get; set; }
        public bool ShowProgressBarIndeterminate { get; set; }
    }

    /// <summary>
    /// Runs a piece of work on a BackgroundWorker behind a modal window that shows its progress.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        private BackgroundWorker worker;
        private RunWorkerCompletedEventArgs completed;

        private ProgressDialog(string label, ProgressDialogSettings settings)
        {
            InitializeComponent();
            MaktabaUtil.InitLanguage(this.Resources);
            this.Title = label;
            txtLabel.Text = label;
            txtSubLabel.Visibility = settings.ShowSubLabel ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Visibility = settings.ShowCancelButton ? Visibility.Visible : Visibility.Collapsed;
            progressBar.IsIndeterminate = settings.ShowProgressBarIndeterminate;
        }

        /// <summary>
        /// Shows the window over owner until work ends, and returns how it ended: cancelled, failed
        /// with its error, or its result.
        /// </summary>
        public static RunWorkerCompletedEventArgs Execute(Window owner, string label, Action<BackgroundWorker, DoWorkEventArgs> work, ProgressDialogSettings settings)
        {
            ProgressDialog dialog = new ProgressDialog(label, settings);
            dialog.Owner = owner;

            dialog.worker = new BackgroundWorker();
            dialog.worker.WorkerReportsProgress = true;
            dialog.worker.WorkerSupportsCancellation = true;
            dialog.worker.DoWork += (sender, e) => work(dialog.worker, e);
            dialog.worker.ProgressChanged += (sender, e) =>
            {
                dialog.progressBar.Value = e.ProgressPercentage;
                dialog.txtSubLabel.Text = e.UserState as string;
            };
            dialog.worker.RunWorkerCompleted += (sender, e) =>
            {
                dialog.completed = e;
                dialog.Close();
            };
            dialog.Loaded += (sender, e) => dialog.worker.RunWorkerAsync();

            dialog.ShowDialog();
            return dialog.completed;
        }

        /// <summary>
        /// Reports the percent and the formatted sub-label, and tells the work whether Cancel was
        /// pressed; it then marks the work cancelled and should return.
        /// </summary>
        public static bool ReportWithCancellationCheck(BackgroundWorker worker, DoWorkEventArgs e, int percent, string format, params object[] args)
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return true;
            }
            worker.ReportProgress(percent, string.Format(format, args));
            return false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            worker.CancelAsync();
            btnCancel.IsEnabled = false;
        }

        /// <summary>
        /// The window stays until the work has ended; closing it asks the work to stop.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (completed == null)
            {
                e.Cancel = true;
                worker.CancelAsync();
            }
        }
    }
}
