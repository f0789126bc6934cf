/*
 * Holds the user's display, search, folder and network settings in one lazily created shared
 * object that WPF views can bind to. On first read of Instance, the constructor loads the font
 * list from MaktabaUtil and every UserProperty row from UserPropertyDAO into memory. Getters then
 * look up that collection by name and convert the stored string to an int, Color, enum or folder
 * path. Setters write the string back through the DAO and raise PropertyChanged, plus a second
 * notice for any FontFamily or Brush property derived from it. A few flags live only in static
 * fields and are never stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Enums;

namespace LorraTec.Utilities
{
    public class ApplicationProperties : INotifyPropertyChanged
    {
        /// <summary>
        /// The sole instance, created on the first read of Instance; because the constructor is
        /// private, no other instance can exist.
        /// </summary>
        private static ApplicationProperties instance;
        /// <summary>
        /// Cache of FontFamily objects, keyed by the exact name string passed to GetFont and filled
        /// lazily.
        /// </summary>
        private Dictionary<string, FontFamily> fonts = new Dictionary<string, FontFamily>();
        /// <summary>
        /// Static, but assigned in the instance constructor, so it is set once Instance is first
        /// read.
        /// </summary>
        private static IList<MaktabaFont> fontCollection;
        /// <summary>
        /// In-memory copy of the stored property rows; getters read only from here, so the DAO is
        /// touched only on load and on each set.
        /// </summary>
        private ObservableCollection<UserProperty> userProperties;
        private UserPropertyDAO userPropertyDAO;

        /// <summary>
        /// Loads the fonts first, then the property rows. Any exception while reading rows is
        /// swallowed, leaving the collection with only the rows added before the failure (possibly
        /// none); getters for missing names then throw.
        /// </summary>
        private ApplicationProperties()
        {
            fontCollection = MaktabaUtil.GetFonts();
            userPropertyDAO = new UserPropertyDAO();
            userProperties = new ObservableCollection<UserProperty>();
            try
            {
                foreach (UserProperty prop in userPropertyDAO.ReadAll())
                {
                    userProperties.Add(prop);
                }
            }
            catch { }
        }

        public static ApplicationProperties Instance
        {
            get
            {
                // Lazy creation: the first caller of Instance pays for the font and database load.
                if (instance == null)
                {
                    instance = new ApplicationProperties();
                }
                return instance;
            }
        }

        /// <summary>
        /// Returns the first row whose Name matches exactly, with case counted, or null when none
        /// does.
        /// </summary>
        private UserProperty GetProperty(String propertyName)
        {
            return userProperties.Where(b => b.Name.Equals(propertyName)).FirstOrDefault();
        }

        /// <summary>
        /// If no row has this name, GetProperty returns null and reading Value throws
        /// NullReferenceException, so every typed getter needs its key to exist in the store.
        /// </summary>
        private String GetPropertyValue(String propertyName)
        {
            return GetProperty(propertyName).Value;
        }

        /// <summary>
        /// Changes the cached row in place and then persists it, keeping memory and database in
        /// step. Every set writes and notifies even when the value is unchanged, and a missing name
        /// throws before anything is written.
        /// </summary>
        private void SetPropertyValue(String propertyName, String value)
        {
            UserProperty prop = GetProperty(propertyName);
            prop.Value = value;
            userPropertyDAO.Update(prop);

			// Each storage key used in this class matches its C# property name, so this event
			// names the property just set and its bindings refresh.
			OnPropertyChanged(propertyName);

        }

        public string QuranTextFont
        {
            get { return GetPropertyValue("QuranTextFont"); }
			set { SetPropertyValue("QuranTextFont", value);
				// Also notifies QuranFamilyFont, whose getter resolves this name, so bound
				// controls refresh their font family as well.
				OnPropertyChanged("QuranFamilyFont");
			}
        }

        public int QuranTextFontSize
        {
            // Sizes are stored as text: setting 14 stores "14", and a non-numeric stored value
            // makes Int32.Parse throw FormatException on read.
            get { return Int32.Parse(GetPropertyValue("QuranTextFontSize")); }
            set { SetPropertyValue("QuranTextFontSize", value.ToString()); }
        }

        public Color QuranTextColor
        {
            // Colors are stored as strings and converted by MaktabaUtil in both directions.
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("QuranTextColor")); }
            set { SetPropertyValue("QuranTextColor", MaktabaUtil.StringFromHexColor(value)); }
        }

        public string HadithTextFont
        {
            get { return GetPropertyValue("HadithTextFont"); }
			set { SetPropertyValue("HadithTextFont", value);
				OnPropertyChanged("HadithFamilyFont");
			}
        }

        public int HadithTextFontSize
        {
            get { return Int32.Parse(GetPropertyValue("HadithTextFontSize")); }
            set { SetPropertyValue("HadithTextFontSize", value.ToString()); }
        }

        public Color HadithTextColor
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("HadithTextColor")); }
            set { SetPropertyValue("HadithTextColor", MaktabaUtil.StringFromHexColor(value)); }
        }

        public string UrduTextFont
        {
            get { return GetPropertyValue("UrduTextFont"); }
			set { SetPropertyValue("UrduTextFont", value);
				OnPropertyChanged("UrduFamilyFont");
			}
        }

        public int UrduTextFontSize
        {
            get { return Int32.Parse(GetPropertyValue("UrduTextFontSize")); }
            set { SetPropertyValue("UrduTextFontSize", value.ToString()); }
        }

        public int UrduHeading1FontSize
        {
            get { return Int32.Parse(GetPropertyValue("UrduHeading1FontSize")); }
            set { SetPropertyValue("UrduHeading1FontSize", value.ToString()); }
        }

        public int UrduHeading2FontSize
        {
            get { return Int32.Parse(GetPropertyValue("UrduHeading2FontSize")); }
            set { SetPropertyValue("UrduHeading2FontSize", value.ToString()); }
        }

        public int UrduHeading3FontSize
        {
            get { return Int32.Parse(GetPropertyValue("UrduHeading3FontSize")); }
            set { SetPropertyValue("UrduHeading3FontSize", value.ToString()); }
        }

        public Color UrduTextColor
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("UrduTextColor")); }
            set { SetPropertyValue("UrduTextColor", MaktabaUtil.StringFromHexColor(value));
				// UrduTextColorBrush is built from this color, so it is notified too.
				OnPropertyChanged("UrduTextColorBrush");
			}
        }

		public Brush UrduTextColorBrush
		{
			// Builds a new SolidColorBrush on every read; having no setter, it changes only
			// through UrduTextColor.
			get { return new SolidColorBrush(UrduTextColor); }
		}

        public Color UrduTextBackground
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("UrduTextBackground")); }
            set { SetPropertyValue("UrduTextBackground", MaktabaUtil.StringFromHexColor(value));
				OnPropertyChanged("UrduTextBackgroundBrush");
			}
        }

		public Brush UrduTextBackgroundBrush
		{
			get { return new SolidColorBrush(UrduTextBackground); }
		}

        public string ArabicTextFont
        {
            get { return GetPropertyValue("ArabicTextFont"); }
			set { SetPropertyValue("ArabicTextFont", value);
				OnPropertyChanged("ArabicFamilyFont");
			}
        }

        public int ArabicTextFontSize
        {
            get { return Int32.Parse(GetPropertyValue("ArabicTextFontSize")); }
            set { SetPropertyValue("ArabicTextFontSize", value.ToString()); }
        }

        public int ArabicHeading1FontSize
        {
            get { return Int32.Parse(GetPropertyValue("ArabicHeading1FontSize")); }
            set { SetPropertyValue("ArabicHeading1FontSize", value.ToString()); }
        }

        public int ArabicHeading2FontSize
        {
            get { return Int32.Parse(GetPropertyValue("ArabicHeading2FontSize")); }
            set { SetPropertyValue("ArabicHeading2FontSize", value.ToString()); }
        }

        public int ArabicHeading3FontSize
        {
            get { return Int32.Parse(GetPropertyValue("ArabicHeading3FontSize")); }
            set { SetPropertyValue("ArabicHeading3FontSize", value.ToString()); }
        }

        public Color ArabicTextColor
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("ArabicTextColor")); }
            set { SetPropertyValue("ArabicTextColor", MaktabaUtil.StringFromHexColor(value));
				OnPropertyChanged("ArabicTextColorBrush");
			}
        }

		public Brush ArabicTextColorBrush
		{
			get { return new SolidColorBrush(ArabicTextColor); }
		}

        public Color ArabicTextBackground
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("ArabicTextBackground")); }
            set { SetPropertyValue("ArabicTextBackground", MaktabaUtil.StringFromHexColor(value));
				OnPropertyChanged("ArabicTextBackgroundBrush");
			}
        }

		public Brush ArabicTextBackgroundBrush
		{
			get { return new SolidColorBrush(ArabicTextBackground); }
		}

        public string EnglishTextFont
        {
            get { return GetPropertyValue("EnglishTextFont"); }
			set { SetPropertyValue("EnglishTextFont", value);
				OnPropertyChanged("EnglishFamilyFont");
			}
        }

        public int EnglishTextFontSize
        {
            get { return Int32.Parse(GetPropertyValue("EnglishTextFontSize")); }
            set { SetPropertyValue("EnglishTextFontSize", value.ToString()); }
        }

        public int EnglishHeading1FontSize
        {
            get { return Int32.Parse(GetPropertyValue("EnglishHeading1FontSize")); }
            set { SetPropertyValue("EnglishHeading1FontSize", value.ToString()); }
        }

        public int EnglishHeading2FontSize
        {
            get { return Int32.Parse(GetPropertyValue("EnglishHeading2FontSize")); }
            set { SetPropertyValue("EnglishHeading2FontSize", value.ToString()); }
        }

        public int EnglishHeading3FontSize
        {
            get { return Int32.Parse(GetPropertyValue("EnglishHeading3FontSize")); }
            set { SetPropertyValue("EnglishHeading3FontSize", value.ToString()); }
        }

        public Color EnglishTextColor
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("EnglishTextColor")); }
            set { SetPropertyValue("EnglishTextColor", MaktabaUtil.StringFromHexColor(value));
				OnPropertyChanged("EnglishTextColorBrush");
			}
        }

		public Brush EnglishTextColorBrush
		{
			get { return new SolidColorBrush(EnglishTextColor); }
		}

        public Color EnglishTextBackground
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("EnglishTextBackground")); }
            set { SetPropertyValue("EnglishTextBackground", MaktabaUtil.StringFromHexColor(value));
				OnPropertyChanged("EnglishTextBackgroundBrush");
			}
        }

		public Brush EnglishTextBackgroundBrush
		{
			get { return new SolidColorBrush(EnglishTextBackground); }
		}

        public string AppFont
        {
            get { return GetPropertyValue("AppFont"); }
			set { SetPropertyValue("AppFont", value);
				OnPropertyChanged("AppFamilyFont");
			}
        }

        public int AppFontSize
        {
            get { return Int32.Parse(GetPropertyValue("AppFontSize")); }
            set { SetPropertyValue("AppFontSize", value.ToString()); }
        }

        /// <summary>
        /// These string settings are stored and returned unchanged, with no conversion and no extra
        /// notification.
        /// </summary>
        public string DefaultBookViewer
        {
            get { return GetPropertyValue("DefaultBookViewer"); }
            set { SetPropertyValue("DefaultBookViewer", value); }
        }

        public string DefaultPDFViewer
        {
            get { return GetPropertyValue("DefaultPDFViewer"); }
            set { SetPropertyValue("DefaultPDFViewer", value); }
        }

        public string Language
        {
            get { return GetPropertyValue("Language"); }
            set { SetPropertyValue("Language", value); }
        }

        public string Proxy
        {
            get { return GetPropertyValue("Proxy"); }
            set { SetPropertyValue("Proxy", value); }
        }

        public string ProxyServer
        {
            get { return GetPropertyValue("ProxyServer"); }
            set { SetPropertyValue("ProxyServer", value); }
        }

        public string ProxyPort
        {
            get { return GetPropertyValue("ProxyPort"); }
            set { SetPropertyValue("ProxyPort", value); }
        }

        public string ProxyUser
        {
            get { return GetPropertyValue("ProxyUser"); }
            set { SetPropertyValue("ProxyUser", value); }
        }

        public string ProxyPassword
        {
            get { return GetPropertyValue("ProxyPassword"); }
            set { SetPropertyValue("ProxyPassword", value); }
        }

        public Color SearchTextBackground
        {
            get { return MaktabaUtil.ToHexColor(GetPropertyValue("SearchTextBackground")); }
            set { SetPropertyValue("SearchTextBackground", MaktabaUtil.StringFromHexColor(value)); }
        }

        public int MaxSearchResults
        {
            // Parsed like the font sizes; non-numeric text throws.
            get { return Int32.Parse(GetPropertyValue("MaxSearchResults")); }
            set { SetPropertyValue("MaxSearchResults", value.ToString()); }
        }

        public string SearchType
        {
            get { return GetPropertyValue("SearchType"); }
            set { SetPropertyValue("SearchType", value); }
        }

        public string LastSearchText
        {
            get { return GetPropertyValue("LastSearchText"); }
            set { SetPropertyValue("LastSearchText", value); }
        }

        public SearchMatch LastSearchMatch
        {
            get { 
                  // Stored codes map as "1" AllWords, "2" AnyWord, "3" FullMatch, "4" OrderMatch.
                  // Any other number, such as "7", falls back to AllWords, while non-numeric text
                  // throws in Int32.Parse.
                  switch(Int32.Parse(GetPropertyValue("LastSearchMatch"))){
                    case 1 :
                            return SearchMatch.AllWords;
                    case 2 :
                            return SearchMatch.AnyWord;
                    case 3 :
                            return SearchMatch.FullMatch;
                    case 4 :
                            return SearchMatch.OrderMatch;
                    default :
                        return SearchMatch.AllWords;
                    };
            }
            set
            {
                // This is the inverse of the getter's codes; an enum value not listed here writes
                // nothing and raises no PropertyChanged.
                switch(value){
                    case SearchMatch.AllWords :
                        SetPropertyValue("LastSearchMatch", "1");
                        break;
                    case SearchMatch.AnyWord :
                        SetPropertyValue("LastSearchMatch", "2");
                        break;
                    case SearchMatch.FullMatch :
                        SetPropertyValue("LastSearchMatch", "3");
                        break;
                    case SearchMatch.OrderMatch :
                        SetPropertyValue("LastSearchMatch", "4");
                        break;
                }
            }
        }

        public IhrabMatch LastIhrabMatch
        {
            get {
                // Only 1 reads as WithIhrab; every other number reads as WithoutIhrab.
                return Int32.Parse(GetPropertyValue("LastIhrabMatch")) == 1 ? IhrabMatch.WithIhrab : IhrabMatch.WithoutIhrab; }
            set
            {
                // WithIhrab is stored as "1" and any other value as "2", which the getter reads
                // back as WithoutIhrab.
                SetPropertyValue("LastIhrabMatch", value == IhrabMatch.WithIhrab ? "1" : "2");
            }
        }

        public SearchCriteria LastSearchCriteria
        {
            get
            {
                // Only 1 reads as CompleteBook; every other number reads as OnlyTitles.
                return Int32.Parse(GetPropertyValue("LastSearchCriteria")) == 1 ? SearchCriteria.CompleteBook : SearchCriteria.OnlyTitles;
            }
            set
            {
                // CompleteBook is stored as "1" and any other value as "2", which reads back as
                // OnlyTitles.
                SetPropertyValue("LastSearchCriteria", value == SearchCriteria.CompleteBook ? "1" : "2");
            }
        }

        public FontFamily AppFamilyFont
        {
            get
            {
                // Goes through Instance, which is this same object since only the singleton
                // exists; the result comes from GetFont's cache after the first call for a name.
                return GetFont(Instance.AppFont);
            }
        }

        public FontFamily QuranFamilyFont
        {
            get
            {
                return GetFont(Instance.QuranTextFont);
            }
        }

        public FontFamily HadithFamilyFont
        {
            get
            {
                return GetFont(Instance.HadithTextFont);
            }
        }

        public FontFamily UrduFamilyFont
        {
            get
            {
                return GetFont(Instance.UrduTextFont);
            }
        }

        public FontFamily EnglishFamilyFont
        {
            get
            {
                return GetFont(Instance.EnglishTextFont);
            }
        }

        public FontFamily ArabicFamilyFont
        {
            get
            {

                return GetFont(Instance.ArabicTextFont);
            }
        }

        /// <summary>
        /// Cache hits need the exact same string, but the collection search ignores case, so "Abc"
        /// and "abc" resolve to the same font yet get two cache entries. If nothing in
        /// fontCollection matches, font is null and reading font.Face throws before anything is
        /// cached.
        /// </summary>
        private FontFamily GetFont(String name)
        {
            if (fonts.ContainsKey(name)){
                return fonts[name];
            }
            else{
                MaktabaFont font = fontCollection.Where(f => f.Name.ToLower().Equals(name.ToLower())).FirstOrDefault();
                // The FontFamily is built from the font's Face, while the cache and the lookup use
                // its display Name.
                FontFamily result = new FontFamily(font.Face);
                fonts.Add(name, result);
                return result;
            }
        }
        
        public IList<String> FontNames
        {
            get
            {
                // Returns a fresh list on every read, in fontCollection order, holding the display
                // names that GetFont accepts.
                return fontCollection.Select(a => a.Name).ToList();
            }
        }

        public String AppFolder
        {
            get
            {
                // The directory of the running executable's main module, computed on each read.
                return Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            }
        }

        public String PDFFolder
        {
            get {
                // Appends a backslash when absent so callers can concatenate file names:
                // "C:\Books" reads as "C:\Books\", "C:\Books\" is returned as is, and an empty
                // value reads as "\". The setter stores text unchanged, so this happens on every
                // read.
                String folder = GetPropertyValue("PDFFolder");
                if (folder.EndsWith("\\"))
                    return folder;
                else
                    return folder + "\\";
            }
            set { SetPropertyValue("PDFFolder", value); }
        }

        public String TempFolder
        {
            get {
                // Same trailing-backslash rule as PDFFolder.
                String folder = GetPropertyValue("TempFolder");
                if (folder.EndsWith("\\"))
                    return folder;
                else
                    return folder + "\\";
            }
            set { SetPropertyValue("TempFolder", value); }
        }

        public String IndexFolder
        {
            get
            {
                String folder = GetPropertyValue("IndexFolder");
                if (folder.EndsWith("\\"))
                    return folder;
                else
                    return folder + "\\";
            }
            set { SetPropertyValue("IndexFolder", value); }
        }

        public String BooksFolder
        {
            get
            {
                String folder = GetPropertyValue("BooksFolder");
                if (folder.EndsWith("\\"))
                    return folder;
                else
                    return folder + "\\";
            }
            set { SetPropertyValue("BooksFolder", value); }
        }

        /// <summary>
        /// These flags live only in static fields. They are not read from or written to the
        /// property store and raise no PropertyChanged, and they start from the initializers below
        /// on each run.
        /// </summary>
        public static bool ShowIhrab
        {
            get { return showIhrab; }
            set { showIhrab = value; }
        }

        public static bool OrganizeByAuthors {
            get { return organizeByAuthors; }
            set { organizeByAuthors = value; }
        }

        public static bool LinkViewer
        {
            get { return linkViewer; }
            set { linkViewer = value; }
        }

        private static Boolean Debug = true;
        /// <summary>
        /// Starting values for the static flags above.
        /// </summary>
        private static bool showIhrab = true;
        private static bool organizeByAuthors = false;
        private static bool linkViewer = true;

        /// <summary>
        /// These are fixed strings, not user properties, so the store cannot change them.
        /// </summary>
        public String PDFURL
        {
            get
            {
                return "https://books.example/items/library/";
            }
        }

        public String PDFURL1
        {
            get
            {
                return "https://books.example/items/library1/";
            }
        }

        public String PDFURL2
        {
            get
            {
                return "https://books.example/items/library2/";
            }
        }

        public String LiveUpdate
        {
            get { return GetPropertyValue("LiveUpdate"); }
            set {
                SetPropertyValue("LiveUpdate", value.ToString()); }
        }

		public Boolean CheckForLiveUpdate
		{
			get {
				// True when the value DefaultProperties.Instance holds for "LiveUpdate" equals the
				// user's stored LiveUpdate string. Setting LiveUpdate raises PropertyChanged only
				// for "LiveUpdate", so bindings to this property are not told to refresh.
				return DefaultProperties.Instance["LiveUpdate"].Equals(LiveUpdate);
			}
		}

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The event is null while nothing is subscribed, so this check avoids invoking a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
