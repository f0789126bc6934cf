/*
 * Checks whether a newer build of LorraTec.exe is published in an XML feed and, on request,
 * downloads and installs it in a WPF window. On load it takes the feed URL from the first
 * command-line argument or a built-in default, reads the local version from the executable's
 * assembly, then fetches and parses the feed. The update button starts a BackgroundWorker that
 * downloads a zip package into .\Temp, extracts it and copies its files over the working
 * directory. On success the completion handler launches LorraTec.exe and closes the window. The
 * window is its own DataContext, so Status and ProgressValue reach the UI through PropertyChanged.
 */
using System;

using System.Windows;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Net;
using System.ComponentModel;
using Ionic.Zip;


namespace Update
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    /// 

    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region private fields
        private string AppUpdateURL;
        private double progressValue;
        private string status;
        /// <summary>
        /// Starts true so the window can close before any update runs; set false when the update
        /// starts and back to true when the worker completes, and Window_Closing reads it.
        /// </summary>
        private bool IsFinished = true;
        #endregion

        #region Public Properties
        /// <summary>
        /// Stays false unless the feed was parsed far enough to compare YourVersion with
        /// LatestVersion.
        /// </summary>
        public bool IsUpdateAvailable { get; private set; }
        public string DownloadUrl { get; set; }
        public Version YourVersion { get; set; }
        public string YourVersionString { get; set; }
        public Version LatestVersion { get; set; }
        public string LatestVersionString { get; set; }
        public string ProductName { get; set; }
        public string ReasonsToUpdate { get; set; }

        /// <summary>
        /// Percentage from 0 to 100, set by Download on the worker thread.
        /// </summary>
        public double ProgressValue
        {
            get
            {
                return progressValue;
            }
            set
            {
                progressValue = value;
                OnPropertyChanged("ProgressValue");
            }

        }
        /// <summary>
        /// Set from both the UI thread and the worker thread, and raises PropertyChanged each time.
        /// </summary>
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                OnPropertyChanged("Status");
            }
        }
        #endregion

        #region Constructors

        public MainWindow()
        {
            InitializeComponent();
            // Applies to every later HttpWebRequest in the process, including both the feed
            // request and the package download.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Lets the XAML bind directly to Status, ProgressValue and the other properties of
            // this window.
            this.DataContext = this;
        }
        #endregion

        #region Window Functions

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels any close attempt while an update is in progress, so the copy step is not
            // cut off midway.
            e.Cancel = !IsFinished;
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Environment.GetCommandLineArgs().Length == 1)
            {
                this.AppUpdateURL = "https://updates.example/TestUpdates/MJSU.xml"; 
            }
            else
            {
                this.AppUpdateURL = Environment.GetCommandLineArgs()[1];
            }
            // Must run before the fields below are filled, because it sets YourVersion,
            // LatestVersion, ReasonsToUpdate and IsUpdateAvailable; on failure these stay null or
            // false and the fields show "n/a".
            UpdateVersionInfo();
            this.YourVersionField.Text = (this.YourVersion != null) ? this.YourVersion.ToString() : "n/a";
            this.LatestVersionField.Text = (this.LatestVersion != null) ? this.LatestVersion.ToString() : "n/a";
            this.ReasonsField.Text = this.ReasonsToUpdate;
            this.ReasonsField.Visibility = this.ReasonsCaption.Visibility = this.IsUpdateAvailable ? Visibility.Visible : Visibility.Collapsed;
            this.progressBar.Visibility = Visibility.Hidden;
            this.UpdateButton.IsEnabled = this.IsUpdateAvailable;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            this.progressBar.Visibility = Visibility.Visible;
            this.UpdateButton.IsEnabled = false;
            this.CloseButton.IsEnabled = false;
            // Disabling both buttons and clearing IsFinished keeps the user from starting a second
            // worker or closing the window mid-update.
            IsFinished = false;
            BackgroundWorker bw = new BackgroundWorker();

            bw.DoWork += new DoWorkEventHandler(DoDownloadWork); 
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);

            // start the worker thread
            bw.RunWorkerAsync();
        }
        #endregion
        #region GetUpdates
        /// <summary>
        /// Expects a root Product element with a Release child carrying Version and Download
        /// attributes and a ReasonsToUpdate element. A missing value leaves its property unchanged.
        /// Any failure (network error, bad XML, no Release node, or an unparsable version) is
        /// written to Status and skips the version comparison.
        /// </summary>
        private void DownloadLatestVersionInfo()
        {
            XmlDocument xd = new XmlDocument();
            try
            {
                
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(this.AppUpdateURL);
                SetProxy(webReq);
                String text = "";
                using (StreamReader reader = new StreamReader(webReq.GetResponse().GetResponseStream()))
                {
                    // it's a small file, it's OK
                    text = reader.ReadToEnd();
                }

                xd.LoadXml(text);
                XmlNode release = xd.SelectSingleNode("Product/Release");

                string version = GetNodeText(release, "@Version");
                if (version != null) LatestVersion = new Version(version);

                string reasons = GetNodeText(release, "ReasonsToUpdate");
                if (reasons != null) ReasonsToUpdate = reasons;

                // Read the download URL
                string url = GetNodeText(release, "@Download");
                if (url != null) DownloadUrl = url;
                
                // Is there a newer version?
                IsUpdateAvailable = YourVersion < LatestVersion;
            }
            catch (Exception ex)
            {
               Console.Write( ex.Message); 
               Status = "Update check failed:\n " + ex.Message;
            }
        }
         #endregion
        #region File functions
        /// <summary>
        /// Downloads the file at the given http URL
        /// </summary>
        /// <param name="url">Address of the file to download</param>
        /// <param name="path">Path to save the file to</param>
        public void Download(string url,string path )
        {
             // Streams the response to disk in 10 KB chunks. For example, with a ContentLength of
             // 51200, three reads of 10240 bytes give 30720 bytes downloaded and ProgressValue 60.
             int chunkSize = 10 * 1024; // 10 Kb
             byte[] chunk = new byte[chunkSize];  // buffer for reading one chunk
            int bytes;                  // number of bytes actually read
            double size = 0;            // file size
            double downloaded = 0;      // bytes downloaded so far
            // FileMode.Create truncates any existing file at path before the request is even sent.
            FileStream fs = new FileStream(path, FileMode.Create);

            HttpWebRequest webReq;
            HttpWebResponse webResp= null;
            try
            {
                try
                {
                    webReq = (HttpWebRequest)WebRequest.Create(url);
                    SetProxy(webReq);
                    webResp = (HttpWebResponse)webReq.GetResponse();
                    size = webResp.ContentLength;   // file size, -1 if the server does not send it
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    // Rethrows after logging, so the finally block still closes the file and the
                    // caller sees the original exception.
                    throw;
                }
                // A ContentLength of -1 means the size is unknown, so the loop then runs until
                // Read returns 0. Read may return fewer bytes than chunkSize, so progress is
                // counted in bytes, not chunks.
                while (size < 0 || downloaded < size)
                {
                    // read the next chunk
                    bytes = webResp.GetResponseStream().Read(chunk, 0, chunkSize);
                    if (bytes == 0) break;
                    downloaded += bytes;
                    // write it to the file
                    fs.Write(chunk, 0, bytes);
                    // The size > 0 guard skips the progress update when the size is unknown or
                    // zero, avoiding a negative or divide-by-zero percentage.
                    if (size > 0) ProgressValue=(downloaded/ size*100);
                }
            }
            finally
            {
                fs.Close();
                if (webResp != null) webResp.Close();
            }
        }
        #endregion
        #region Proxy
        /// <summary>
        /// Routes the request through the system proxy using the current user's default
        /// credentials; PreAuthenticate resends the credentials on later requests once
        /// authentication has succeeded.
        /// </summary>
        private void SetProxy(HttpWebRequest webReq)
        {

            IWebProxy p = WebRequest.GetSystemWebProxy();
            p.Credentials = CredentialCache.DefaultCredentials;
            webReq.Proxy = p;
            webReq.UseDefaultCredentials = true;
            webReq.PreAuthenticate = true;
        }
        #endregion
        /// <summary>
        /// All paths are relative to the current working directory. The extraction folder is wiped
        /// first, so leftovers from an earlier run are not copied again.
        /// </summary>
        public void Unzip()
        {
            try
            {
                if (Directory.Exists(@".\Temp\SEUpdate"))
                {
                    Directory.Delete(@".\Temp\SEUpdate", true);
                }
                Directory.CreateDirectory(@".\Temp\SEUpdate");

                using (ZipFile zip = ZipFile.Read(@".\Temp\LorraTec.zip"))
                { 
                    foreach (ZipEntry e in zip)
                    {
                        e.Extract(@".\Temp\SEUpdate", ExtractExistingFileAction.OverwriteSilently);
                       
                    }                  
                }

                this.Status = "Please do not interupt during update process.\n Updating with latest version...";

                // lets replace the files in current directory with files extracted from zip package
                foreach (var sourcePath in Directory.GetFiles(@".\Temp\SEUpdate", "*", SearchOption.AllDirectories))
                {
                    // Strips the extraction prefix to get the target path relative to the working
                    // directory; ".\Temp\SEUpdate\bin\a.dll" becomes "bin\a.dll". This depends on
                    // GetFiles returning paths that start with exactly the prefix passed in.
                    var destPath = sourcePath.Substring(@".\Temp\SEUpdate\".Length);

                    try
                    {
                        // Creates any subfolders that nested zip entries need before copying into
                        // them.
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destPath)));
                        File.Copy(sourcePath, destPath, true);
                    }
                    catch { } // Locked Files will bug out so don't crash
                }

                // after this temp directory is useless so lets delete it and remove zip package from temp
                Directory.Delete(@".\Temp\SEUpdate", true);
                // The zip is removed only after every file has been attempted, so a failed
                // extraction leaves it in place.
                File.Delete(@".\Temp\LorraTec.zip");
             
             }
            catch (Exception)
            {
                throw;
            }
        }
        #region Events
        /// <summary>
        /// Runs on the UI thread once DoDownloadWork returns, whether or not it succeeded.
        /// </summary>
        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.CloseButton.IsEnabled = true;
            IsFinished = true;
            // DoDownloadWork sets a result only when the update succeeded; an error stays shown in Status.
            if (e.Result == null) return;
            // Starts the newly copied executable from the working directory, then closes the
            // updater.
            Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = "LorraTec.exe";
            p.Start();  
            this.Close();
        }
        /// <summary>
        /// Runs on the worker thread. Any exception leaves e.Result unset, so RunWorkerCompleted
        /// neither launches the program nor closes the window.
        /// </summary>
        private void DoDownloadWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Status = "Please do not interupt during update process.\n Downloading updates...";
                Directory.CreateDirectory(@".\Temp");
                // Removes a package left over from an earlier run before downloading a new one.
                if (File.Exists(@".\Temp\LorraTec.zip")) File.Delete(@".\Temp\LorraTec.zip");
                Download(DownloadUrl, @".\Temp\LorraTec.zip");

                Status = "Please do not interupt during update process.\n Extrating updates...";
                Unzip();
                Status = "Software has been successfully updated.";
                IsFinished = true;
                e.Result = true;
            }
            catch (Exception ex)
            { 
                Status = "Error in update:\n "+ ex.Message; 
            }
        }

        #endregion       
        # region Update Non-xml
        public void UpdateVersionInfo()
        {
            
            try
            {
                // Loading from a byte array instead of a path means the file on disk is not held
                // by the loaded assembly, so it can later be overwritten by Unzip. If the file is
                // missing or not an assembly, the feed is never fetched and IsUpdateAvailable
                // stays false.
                byte[] rawAssembly = File.ReadAllBytes("LorraTec.exe");

                Assembly assembly = Assembly.Load(rawAssembly);

                this.ProductName = "LorraTec";
                this.YourVersion = assembly.GetName().Version;
                this.YourVersionString = assembly.GetName().Version.ToString();
                DownloadLatestVersionInfo();
            }
            catch (Exception ex) {

                Console.Write(ex.Message);
            }
            finally
            {
            }
        }
        #endregion
        /// <summary>
        /// Returns null when the XPath matches nothing, so callers can keep their current values;
        /// throws if x itself is null.
        /// </summary>
        private static string GetNodeText(XmlNode x, string xpath)
        {
            XmlNode node = x.SelectSingleNode(xpath);
            if (node == null) return null;
            return node.InnerText;
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string prop) 
        {
            // The check skips raising the event when nothing has subscribed yet.
            if (this.PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
    }
}
