/*
 * Gathers static helpers that the rest of the program calls directly. The static constructor fills
 * the tag list and points three resource dictionaries at language files. GetString and
 * InitLanguage later choose among those dictionaries by ApplicationProperties.Instance.Language,
 * while the tag list feeds CombinedTags, IsTag and the font, size and colour lookups. Other
 * helpers render book PDFs into cached JPEG files through MuPdfWrapper, download over HTTP through
 * the system proxy, extract zip archives, copy queued downloads from another SQLite file into the
 * main database, and look up MediaFire download links. All state is static and is set up once,
 * before any member runs.
 */
namespace LorraTec.Utilities
{
    using LorraTec.Database;
    using LorraTec.Database.Entities;
    using MoonPdfLib.MuPdf;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Xml;

    using Dapper;
    using Ionic.Zip;

    /// <summary>
    ///Provides utility functions
    /// </summary>
    public class MaktabaUtil
    {
        /// <summary>
        /// Holds the 20 tag names added by the static constructor. CombinedTags relies on this list
        /// never being empty.
        /// </summary>
        private static IList<string> tags;

        /// <summary>
        /// There is one dictionary per interface language, each loaded from a relative XAML source
        /// in the static constructor and shared by GetString and InitLanguage.
        /// </summary>
        private static ResourceDictionary urduResourceDic;
        private static ResourceDictionary englishResourceDic;
        private static ResourceDictionary arabicResourceDic;


        #region Properties

        /// <summary>
        /// Gets a list of all application tags
        /// </summary>
        public static IList<string> Tags { get { return tags; } }

        /// <summary>
        /// Gets tags of application combined into a string to be used in regex match
        /// </summary>
        public static string CombinedTags
        {
            get
            {
                // Joins the tags into regex alternatives such as "qr|hd|ur|...|enverse". The last
                // tag is appended after the loop so no trailing '|' is left. With an empty list
                // the index tags.Count - 1 would be -1 and throw, and the constructor's fixed list
                // is what prevents that.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < tags.Count - 1; i++)
                    sb.Append(tags[i] + "|");
                sb.Append(tags[tags.Count - 1]);
                return sb.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Static constructor
        /// </summary>
        static MaktabaUtil()
        {
            // Three families of six tags share a language prefix (ur, ar, en), and qr and hd stand
            // alone. GetTagFont, GetTagFontSize and GetTagTextColor switch on these same names, so
            // a tag added here also needs cases there, or it falls to their defaults.
            tags = new List<string>();
            tags.Add("qr");
            tags.Add("hd");
            tags.Add("ur");
            tags.Add("urref");
            tags.Add("urverse");
            tags.Add("urh1");
            tags.Add("urh2");
            tags.Add("urh3");
            tags.Add("ar");
            tags.Add("arref");
            tags.Add("arverse");
            tags.Add("arh1");
            tags.Add("arh2");
            tags.Add("arh3");
            tags.Add("en");
            tags.Add("enref");
            tags.Add("enh1");
            tags.Add("enh2");
            tags.Add("enh3");
            tags.Add("enverse");

            urduResourceDic = new ResourceDictionary();
            englishResourceDic = new ResourceDictionary();
            arabicResourceDic = new ResourceDictionary();

        // Setting Source loads the XAML at this point. If a file is missing, the static
        // constructor fails, and every later use of the class fails with it.
        urduResourceDic.Source=new Uri("..\\Resources\\StringResources-ur.xaml", UriKind.Relative);
        englishResourceDic.Source=new Uri("..\\Resources\\StringResources-en.xaml", UriKind.Relative);
            arabicResourceDic.Source = new Uri("..\\Resources\\StringResources-ar.xaml", UriKind.Relative);
        }

        /// <summary>
        /// Gets localized strings
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetString(string key)
        {
            // Compares the language setting with the three language names in the cases. A key
            // missing from the chosen dictionary, or a language that matches no case, falls
            // through and returns the key itself, so GetString("Search") yields "Search" rather
            // than null.
            switch(ApplicationProperties.Instance.Language)
            {
                case "English":
                if (englishResourceDic.Contains(key))
                        return englishResourceDic[key] as string;
                    break;
                case "اردو":
                    if (urduResourceDic.Contains(key))
                       return urduResourceDic[key] as string ;
                    break;
                case "العربية":
                     if (arabicResourceDic.Contains(key))
                       return arabicResourceDic[key] as string ;
                    break;

            }
            return key;
        }

        public static void InitLanguage(ResourceDictionary resources)
        {
            // Adds the current language's dictionary to the merged dictionaries of resources, so
            // XAML resource lookups see its strings. A language that matches no case adds nothing.
            switch (ApplicationProperties.Instance.Language)
            {
                case "English":
                    resources.MergedDictionaries.Add(englishResourceDic);
                    break;
                case "اردو":
                    resources.MergedDictionaries.Add(urduResourceDic);
                    break;
                    

                case "العربية":
                        resources.MergedDictionaries.Add(arabicResourceDic);
                    break;
              
            }
        }

        /// <summary>
        /// Returns a color of specified hex color value
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color ToHexColor(string color)
        {
            // ColorConverter accepts forms such as "#AARRGGBB", "#RRGGBB" or a named colour. The
            // result is unboxed to Color, so a string it cannot parse throws instead of giving a
            // default.
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(color);

        }

        /// <summary>
        /// Stringifies a hex color value
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static string StringFromHexColor(System.Windows.Media.Color color)
        {
            // Writes alpha first, with each channel as two upper-case hex digits. For example,
            // A=255, R=16, G=32, B=48 gives "#FF102030", which ToHexColor reads back to the same
            // colour.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }


        /// <summary>
        /// Removes HTML tags from text
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string StripTagsCharArray(string source)
        {
            // The output is never longer than the input, so a buffer of source.Length chars is
            // enough, and only its first arrayIndex chars become the result.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                // Every '<' starts skipping and every '>' ends it, with no handling of nesting or
                // quotes. So "a<b>c" becomes "ac", "x > y" becomes "x  y" with the lone '>'
                // dropped, and an unclosed '<' drops the rest of the text.
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>')
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;

                }
            }
            return new string(array, 0, arrayIndex);
        }

        /// <summary>
        /// Gets font family for given tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static System.Windows.Media.FontFamily GetTagFont(string tag)
        {
            // All tags of one language share a font, whatever the variant (text, ref, verse or
            // heading). Any other string, null included, gets the application font.
            switch (tag)
            {
                case "qr":
                    return ApplicationProperties.Instance.QuranFamilyFont;
                case "hd":
                    return ApplicationProperties.Instance.HadithFamilyFont;
                case "urref":
                case "urverse":
                case "ur":
                case "urh1":
                case "urh2":
                case "urh3":
                    return ApplicationProperties.Instance.UrduFamilyFont;
                case "arref":
                case "arverse":
                case "ar":
                case "arh1":
                case "arh2":
                case "arh3":
                    return ApplicationProperties.Instance.ArabicFamilyFont;
                case "enref":
                case "en":
                case "enh1":
                case "enh2":
                case "enh3":
                case "enverse":
                    return ApplicationProperties.Instance.EnglishFamilyFont;
                default:
                    return ApplicationProperties.Instance.AppFamilyFont;
            }
        }

        /// <summary>
        /// Returns font size for a given tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static int GetTagFontSize(string tag)
        {
           
            // Unlike the font lookup, headings h1 to h3 get their own size per language, while
            // text, ref and verse share that language's text size. Unknown tags get AppFontSize.
            switch (tag)
            {
                case "qr":
                    return ApplicationProperties.Instance.QuranTextFontSize;
                case "hd":
                    return ApplicationProperties.Instance.HadithTextFontSize;
                case "urref":
                case "urverse":
                case "ur":
                    return ApplicationProperties.Instance.UrduTextFontSize;
                case "urh1":
                    return ApplicationProperties.Instance.UrduHeading1FontSize;
                case "urh2":
                    return ApplicationProperties.Instance.UrduHeading2FontSize;
                case "urh3":
                    return ApplicationProperties.Instance.UrduHeading3FontSize;
                case "arref":
                case "arverse":
                case "ar":
                    return ApplicationProperties.Instance.ArabicTextFontSize;
                case "arh1":
                    return ApplicationProperties.Instance.ArabicHeading1FontSize;
                case "arh2":
                    return ApplicationProperties.Instance.ArabicHeading2FontSize;
                case "arh3":
                    return ApplicationProperties.Instance.ArabicHeading3FontSize;
                case "enref":
                case "enverse":
                case "en":
                    return ApplicationProperties.Instance.EnglishTextFontSize;
                case "enh1":
                    return ApplicationProperties.Instance.EnglishHeading1FontSize;
                case "enh2":
                    return ApplicationProperties.Instance.EnglishHeading2FontSize;
                case "enh3":
                    return ApplicationProperties.Instance.EnglishHeading3FontSize;
                default:
                    return ApplicationProperties.Instance.AppFontSize;
            }
        }

        /// <summary>
        /// Gets the color associated with a tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static SolidColorBrush GetTagTextColor(string tag)
        {
            // Builds a new brush on every call from the current colour setting, so a later change
            // to the setting reaches only brushes created afterwards. Unknown tags are drawn in
            // black.
            switch (tag)
            {
                case "qr":
                    return new SolidColorBrush(ApplicationProperties.Instance.QuranTextColor);
                case "hd":
                    return new SolidColorBrush(ApplicationProperties.Instance.HadithTextColor);
                case "urref":
                case "urverse":
                case "ur":
                case "urh1":
                case "urh2":
                case "urh3":
                    return new SolidColorBrush(ApplicationProperties.Instance.UrduTextColor);
                case "arref":
                case "arverse":
                case "ar":
                case "arh1":
                case "arh2":
                case "arh3":
                    return new SolidColorBrush(ApplicationProperties.Instance.ArabicTextColor);
                case "enref":
                case "enverse":
                case "en":
                case "enh1":
                case "enh2":
                case "enh3":
                    return new SolidColorBrush(ApplicationProperties.Instance.EnglishTextColor);
                default:
                    return new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Checks if a given name is a tag
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static bool IsTag(string tag)
        {
            // Matches exactly and case-sensitively against the 20 names, so "QR" is not a tag.
            return tags.Contains(tag);
        }


        /// <summary>
        /// Converts string to int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetInt(string value)
        {
            // int.Parse throws on null, on text that is not a whole number, and on values outside
            // Int32 range such as "2147483648".
            return int.Parse(value);
        }


        /// <summary>
        /// Removes vowel markings from text
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string RemoveIhrab(string text)
        {
            // Removes each single character in the bracket class wherever it occurs and leaves all
            // other characters alone. The SQLite function RemoveIhrab uses the same class but also
            // collapses runs of whitespace, so the two can give different results on text with
            // repeated spaces.
            string pattern = @"[ًٌٌٍََُِّْ]";
            string replace = "";
            Regex rgx = new Regex(pattern);
            string newStr = rgx.Replace(text, replace);
            return newStr;
        }

        /// <summary>
        /// Exports a specified page of book
        /// </summary>
        /// <param name="book"></param>
        /// <param name="page"></param>
        /// <returns></returns>
        public static string ExportPage(Book book, int page)
        {
            // The cache name combines book number and page, so MJBN 12, page 3 maps to TempFolder
            // + "bk12_p3.JPG". TempFolder must end with a separator because the parts are joined
            // directly. An existing file is returned without rendering again.
            string imageFile = ApplicationProperties.Instance.TempFolder + "bk" + book.MJBN + "_p" + page + ".JPG";

            if (File.Exists(imageFile))
                return imageFile;
            string file = ApplicationProperties.Instance.PDFFolder + book.PDF;
            if (File.Exists(file))
            {
                // Renders the page at scale 1.5 and saves it as JPEG. When the PDF is not found,
                // an empty string is returned instead of a path.
                Bitmap image = MuPdfWrapper.ExtractPage(file, page, 1.5f);
                image.Save(imageFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                image.Dispose();
                return imageFile;
            }
            return "";
        }

        /// <summary>
        /// Exports the thumbnail of a book
        /// </summary>
        /// <param name="book"></param>
        public static void ExportThumb(Book book)
        {
            // This path is relative to the current directory, unlike ExportPage's cache. The
            // thumbnail is written only once: nothing happens if it already exists or if the PDF
            // is absent. Page 1 is rendered at scale 0.5.
            string thumbFile = "Thumbnails\\" + book.MJBN + ".JPG";

            string file = ApplicationProperties.Instance.PDFFolder + book.PDF;
            if (!File.Exists(thumbFile) && File.Exists(file))
            {
                Bitmap image = MuPdfWrapper.ExtractPage(file, 1, 0.5f);
                image.Save(thumbFile, System.Drawing.Imaging.ImageFormat.Jpeg);
                image.Dispose();
            }
        }


        /// <summary>
        /// Returns the valid path of the application
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        public static string GetPath(string folder)
        {
            // Any value containing a backslash is treated as a path and only gets a trailing
            // backslash, so "D:\\Data" becomes "D:\\Data\\". A bare name such as "Books" is placed
            // under AppFolder. Either way the result ends with a backslash, so callers can append
            // file names directly.
            if (folder.Contains("\\"))
            {
                if (folder.EndsWith("\\"))
                    return folder;
                else
                    return folder + "\\";
            }
            else
                return string.Format("{0}\\{1}\\", AppFolder, folder);
        }

        /// <summary>
        /// Gets the app folder
        /// </summary>
        public static string AppFolder
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static void Unzip(string zipFile, String targetDIR)
        {

            // baseDir is the absolute target with a trailing separator, so the prefix test in
            // IsInsideFolder cannot accept a sibling such as "C:\\out2" for the target "C:\\out".
            // An empty target means the current directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(targetDIR) ? "." : targetDIR);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            using (ZipFile zip = ZipFile.Read(zipFile))
            {
                foreach (ZipEntry e in zip)
                {
                    // Entries that have no name or resolve outside baseDir are skipped rather than
                    // failing the whole archive. The remaining entries overwrite existing files
                    // without asking.
                    if (!IsInsideFolder(baseDir, e.FileName))
                        continue;
                    e.Extract(targetDIR, ExtractExistingFileAction.OverwriteSilently);
                }
            }

        }

        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
                return false;
            // Path.GetFullPath collapses ".." segments before the prefix check. With baseDir
            // "C:\\out\\", entry "docs\\a.txt" gives "C:\\out\\docs\\a.txt" and passes, while
            // "..\\a.txt" gives "C:\\a.txt" and is rejected. The comparison ignores case.
            string dest = Path.GetFullPath(Path.Combine(baseDir, entryName));
            return dest.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Downloads the file
        /// </summary>
        /// <param name="url"></param>
        /// <param name="path"></param>
        public static void Download(string url, string path)
        {
            int bufferSize = 4096;
            long responseLength = 0;
            HttpWebResponse response = null;
            // FileMode.Create creates or truncates the target before the request is sent. A failed
            // request therefore leaves an empty file behind, while the exception is written to the
            // console and rethrown.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                byte[] input = new byte[bufferSize];
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(url);
                    SetProxySettings(webReq);
                    response = (HttpWebResponse)webReq.GetResponse();
                    responseLength = response.ContentLength;
                }
                catch (Exception ex)
                {

                    Console.WriteLine(ex.Message);
                    throw;
                }

                using (response)
                {
                    using (var s = response.GetResponseStream())
                    {
                        int read;
                        long received = 0;
                        // A length of -1 means the server sent none; the stream is then read to its end.
                        while ((responseLength < 0 || received < responseLength) && (read = s.Read(input, 0, bufferSize)) > 0)
                        {
                            // Reading stops at ContentLength even if more bytes arrive. It also
                            // stops when the stream ends early, and in that case the file is
                            // shorter than announced without any exception.
                            received += read;
                            stream.Write(input, 0, read);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a book update to the download database
        /// </summary>
        /// <param name="update"></param>
        public static void AddBookUpdate(string file, string update)
        {
            // Reads every Downloads row from the SQLite file named by file, then inserts the rows
            // into TempDownloads on the separate shared DBHelper.DBConnection. Dapper fills the @
            // parameters from each row's properties by name.
            using (SQLiteConnection conn = DBHelper.DBFileConnection(file, null))
            {
                conn.Open();
                IList<Download> downloads = conn.Query<Download>("select * from Downloads").ToList<Download>();

                // The copied rows and the BookUpdates row share one transaction on the shared
                // connection, so they are stored together only once Commit is reached. An
                // exception before that point leaves nothing committed.
                SQLiteTransaction t = DBHelper.DBConnection.BeginTransaction();
                foreach (var item in downloads)
                {
                    DBHelper.DBConnection.Execute(@"insert into TempDownloads (MJBN, Version, Name, Category, Action, PDF) 
                        values(@MJBN, @Version, @Name, @Category, @Action, @PDF)", item, t);
                }

                DBHelper.DBConnection.Execute("insert into BookUpdates (UpdateText) values(@UpdateText)", new { UpdateText = update }, t);

                t.Commit();
            }
        }

        /// <summary>
        /// Set the proxy for a web requests
        /// </summary>
        /// <param name="webReq"></param>
        public static void SetProxySettings(HttpWebRequest webReq)
        {
            // Uses the system's configured proxy, and sends the current Windows user's credentials
            // to both proxy and server. PreAuthenticate sends credentials on later requests
            // without waiting for a challenge.
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            webReq.Proxy = proxy;
            webReq.UseDefaultCredentials = true;
            webReq.PreAuthenticate = true;

        }


        /// <summary>
        /// Set the proxy for a web requests
        /// </summary>
        /// <param name="webReq"></param>
        public static void SetProxySettings(WebClient webReq)
        {
            // Applies the same settings to a WebClient, which has no PreAuthenticate property.
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;
            webReq.Proxy = proxy;
            webReq.UseDefaultCredentials = true;
        }
        /// <summary>
        /// Gets a list of fonts supported by Maktaba
        /// </summary>
        /// <returns></returns>
        public static IList<MaktabaFont> GetFonts()
        {
            IList<MaktabaFont> fonts = new List<MaktabaFont>();
            // The path is relative to the current directory, not AppFolder. A missing file gives
            // an empty list rather than an error.
            if (!File.Exists(".\\Fonts.xml"))
                return fonts;


            DataSet ds = new DataSet();
            ds.ReadXml(".\\Fonts.xml");
            // Only the first table is read, and every row needs Name and Face columns or the
            // indexer throws. A DBNull cell becomes an empty string through Convert.ToString.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                MaktabaFont mf = new MaktabaFont
                {
                    Name = Convert.ToString(row["Name"]),
                    Face = Convert.ToString(row["Face"])
                };
                fonts.Add(mf);
            }
            return fonts;
        }

        /// <summary>
        /// Gets download link from mediafire
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static string GetMediaFireLink( string file, string folderKey, string filter)
        {
            // Any failure, whether from the network, malformed XML or a missing node, is caught
            // and returns the same empty string as "no match", so callers cannot tell the two
            // apart.
            try
            {
                string folder = "";

                // Maps the caller's key to a folder key for the query. An unrecognised key leaves
                // folder empty, and the search is still sent.
                switch (folderKey)
                {
                    case "MJ":
                        folder = "FOLDER_KEY_MAIN";
                        break;
                    case "LiveUpdates":
                        folder = "FOLDER_KEY_LIVE_UPDATES";
                        break;
                    case "MJBN":
                        folder = "FOLDER_KEY_BOOKS";
                        break;
                    case "TestUpdates":
                        folder = "FOLDER_KEY_TEST_UPDATES";
                        break;
                }
                string url = string.Format("http://www.mediafire.com/api/folder/search.php?session_token=&search_text={0}&folder_key={1}&filter={2}", file, folder, filter);
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(url);
                SetProxySettings(webReq);
                string output = "";

                using (StreamReader sr = new StreamReader(webReq.GetResponse().GetResponseStream()))
                {
                    output = sr.ReadToEnd();
                }

                XmlDocument xdoc = new XmlDocument();
                // With XmlResolver set to null, LoadXml does not resolve external DTDs or entities
                // named in the response.
                xdoc.XmlResolver = null;
                xdoc.LoadXml(output);

                // A results_count of "0" means no match. Otherwise the first result's quickkey,
                // followed by the file name, forms the download link's path.
                if (xdoc.SelectSingleNode("response/results_count").InnerText == "0")
                    return "";
                return string.Format("http://www.mediafire.com/download/{0}/{1}", xdoc.SelectSingleNode("response/results/result/quickkey").InnerText, file);
            }
            catch (Exception)
            {

            }
            return "";
        }
    }
}
