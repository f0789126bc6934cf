/*
 * Checks whether a newer release of the running program exists and offers to install it. The
 * current version comes from CurrentAssembly, which defaults to the entry assembly. The latest
 * version, the reasons to update and the download link come from an XML file fetched from
 * UpdateUrl. The static Show and ShowIfUpdateAvailable helpers set UpdateUrl and copy the
 * CheckForProgramUpdates setting in before ShowDialog and back out after it. The Loaded handler
 * runs the version check only if it has not already run, then fills the captions and chooses one
 * of four messages. Accepting the update starts SoftwareUpdate.exe and shuts the application down.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Windows.Controls;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Downloads a Version file, compares it with the current assembly, and shows a dialog to 
    /// allow downloading the latest version.
    /// </summary>
    public partial class AutoUpdateDialog : Window
    {
        /// <summary>
        /// Registered under the name "CheckForProgramUpdates" with a default of true; the CLR
        /// property below reads and writes it through GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty CheckForUpdatesProperty = DependencyProperty.Register("CheckForProgramUpdates",
            typeof(bool), typeof(AutoUpdateDialog), new UIPropertyMetadata(true));
        /// <summary>
        /// Set once UpdateVersionInfo finishes, whether or not it succeeded, so the Loaded handler
        /// does not fetch the version file a second time.
        /// </summary>
        bool _hasCheckedVersion;
        public bool CheckForProgramUpdates
        {
            get { return (bool)GetValue(CheckForUpdatesProperty); }
            set { SetValue(CheckForUpdatesProperty, value); }
        }
        public bool IsUpdateAvailable { get; private set; }
        public bool IsUpdating { get; private set; }
        public string UpdateUrl { get; set; }
        public string ProductName { get; set; }
        public string DownloadUrl { get; set; }
        public Assembly CurrentAssembly { get; set; }
        public Version YourVersion { get; set; }
        public string YourVersionString { get; set; }
        public Version LatestVersion { get; set; }
        public string LatestVersionString { get; set; }
        public string ReasonsToUpdate { get; set; }

        public AutoUpdateDialog()
        {
            _hasCheckedVersion = false;
            InitializeComponent();
            LorraTec.Utilities.MaktabaUtil.InitLanguage(Resources);
            IsUpdating = false;
            IsUpdateAvailable = false;
            Loaded += AutoUpdateDialog_Loaded;
        }

        void AutoUpdateDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // ShowIfUpdateAvailable checks before showing the dialog, so this call only runs when
            // the dialog was opened through Show or directly.
            if (!_hasCheckedVersion)
                UpdateVersionInfo();
            Title = ProductName;
            YourReleaseCaption.Text = LorraTec.Utilities.MaktabaUtil.GetString("yourVersion");
            LatestReleaseCaption.Text = LorraTec.Utilities.MaktabaUtil.GetString("latestVersion");
            ReasonsCaption.Text = LorraTec.Utilities.MaktabaUtil.GetString("updateReasons");
            YourVersionField.Text = YourVersion.ToString();
            LatestVersionField.Text = LatestVersion != null ? LatestVersion.ToString() : "n/a";

            string msg = "";
            if (LatestVersion == null)
            {
                msg = LorraTec.Utilities.MaktabaUtil.GetString("failVersionCheck");
            }
            if (LatestVersion != null && YourVersion < LatestVersion)
            {
                msg = LorraTec.Utilities.MaktabaUtil.GetString("newVersionAvailable");
            }
            if (LatestVersion != null && YourVersion == LatestVersion)
            {
                msg = LorraTec.Utilities.MaktabaUtil.GetString("latestVersionExist");
            }
            if (LatestVersion != null && YourVersion > LatestVersion)
            {
                msg = LorraTec.Utilities.MaktabaUtil.GetString("unofficialVersion");
                // A running version above the published one is treated as unofficial, so the
                // button is relabelled to offer the official download.
                UpdateButton.Content = LorraTec.Utilities.MaktabaUtil.GetString("downloadOfficial");
            }

            // ProductName is passed as format argument {0} to whichever localized message was
            // chosen.
            UpdateQuestion.Text = String.Format(msg, ProductName);
            UpdateButton.IsEnabled = DownloadUrl != null;
            if (DownloadUrl != null)
                UpdateButton.ToolTip = string.Format(LorraTec.Utilities.MaktabaUtil.GetString("downloadURL"), DownloadUrl);
            ReasonsField.Text = this.ReasonsToUpdate;
            // The reasons text and its caption are collapsed unless the downloaded release is
            // newer than the running one.
            ReasonsField.Visibility = ReasonsCaption.Visibility =
                IsUpdateAvailable ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Downloads an XML update file, compares versions, and reads the "ReasonsToUpdate".
        /// </summary>
        public void UpdateVersionInfo()
        {
            try
            {
                if (CurrentAssembly == null)
                    CurrentAssembly = Assembly.GetEntryAssembly();
                // The product name is read from the file's version resource, and only when the
                // caller has not already set ProductName.
                var info = FileVersionInfo.GetVersionInfo(CurrentAssembly.Location);
                if (ProductName == null)
                    ProductName = info.ProductName;

                YourVersion = CurrentAssembly.GetName().Version;
                YourVersionString = CurrentAssembly.GetName().Version.ToString();

                // Download and parse errors are caught inside DownloadLatestVersionInfo, so this
                // catch only sees failures from the assembly and version lookups.
                DownloadLatestVersionInfo();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }
            finally
            {
                // Running in finally marks the check as done even after an exception, which stops
                // the Loaded handler from retrying.
                _hasCheckedVersion = true;
            }
        }

        private void DownloadLatestVersionInfo()
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the
            // downloaded XML refers to.
            doc.XmlResolver = null;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(UpdateUrl);
                LorraTec.Utilities.MaktabaUtil.SetProxySettings(request);

                string response = "";
                using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    response = sr.ReadToEnd();
                }
                doc.LoadXml(response);
                // The expected shape is a Product root holding a Release element with Version and
                // Download attributes and a ReasonsToUpdate child element. If Release is missing,
                // GetNodeText throws, the catch below handles it, and LatestVersion stays null.
                var releaseNode = doc.SelectSingleNode("Product/Release");
                var latest = GetNodeText(releaseNode, "@Version");
                if (latest != null)
                    LatestVersion = new Version(latest);
                var reasons = GetNodeText(releaseNode, "ReasonsToUpdate");
                if (reasons != null)
                    ReasonsToUpdate = reasons;
                var downloadUrl = GetNodeText(releaseNode, "@Download");
                if (downloadUrl != null)
                    DownloadUrl = downloadUrl;
                IsUpdateAvailable = (YourVersion < LatestVersion);
            }
            catch (Exception ex)
            {
                // The failure goes only to the console, and the properties keep their earlier
                // values, which the Loaded handler shows as a failed check.
                Console.Write(ex.Message);
            }
        }

        static void TraceException(Exception e)
        {
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                System.Diagnostics.Trace.WriteLine(inner.Message);
            }
        }

        /// <summary>
        /// Returns the InnerText of the first node matching xpath (an attribute or an element), or
        /// null when nothing matches; x must not be null.
        /// </summary>
        static string GetNodeText(XmlNode x, string xpath)
        {
             XmlNode node = x.SelectSingleNode(xpath);
                    if (node == null)
                        return null;
                    else
                        return node.InnerText;
        }

        void Update_Click(object sender, RoutedEventArgs e)
        {
            if (DownloadUrl != null)
            {
                if (MessageBox.Show(LorraTec.Utilities.MaktabaUtil.GetString("updateAppMsg"),
                    LorraTec.Utilities.MaktabaUtil.GetString("lorraTec"),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // The helper receives a link built by the utility helper as its arguments, and
                    // the application exits right after starting it without waiting for it.
                    System.Diagnostics.Process helper = new System.Diagnostics.Process();
                    helper.StartInfo.UseShellExecute = false;
                    helper.StartInfo.Arguments = LorraTec.Utilities.MaktabaUtil.GetMediaFireLink("MJSU.xml", "LiveUpdates", "");                    
                    helper.StartInfo.FileName = "SoftwareUpdate.exe";

                    helper.Start();

                    Application.Current.Shutdown();
                }
            }
        }

        void DontUpdate_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Shows an instance of this window.
        /// </summary>
        public static void Show(ApplicationSettingsBase settings, string url)
        {
            AutoUpdateDialog dialog = new AutoUpdateDialog();
            if (settings != null)
                dialog.CheckForProgramUpdates = (bool)settings["CheckForProgramUpdates"];
            dialog.UpdateUrl = url;

            dialog.ShowDialog();

            if (settings != null)
                settings["CheckForProgramUpdates"] = dialog.CheckForProgramUpdates;
        }

        /// <summary>
        /// Shows a dialog if an update is available. Returns false if no update available.
        /// </summary>
        public static bool ShowIfUpdateAvailable(ApplicationSettingsBase settings, string updateUrl)
        {
            AutoUpdateDialog dialog = new AutoUpdateDialog();
            if (settings != null)
                dialog.CheckForProgramUpdates = (bool)settings["CheckForProgramUpdates"];
            dialog.UpdateUrl = updateUrl;
            dialog.UpdateVersionInfo();

            if (dialog.IsUpdateAvailable)
                dialog.ShowDialog();

            if (settings != null)
                settings["CheckForProgramUpdates"] = dialog.CheckForProgramUpdates;
            dialog.Close();
            return dialog.IsUpdateAvailable;
        }
    }
}
