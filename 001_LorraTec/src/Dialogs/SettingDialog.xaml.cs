/*
 * Lets the user view and edit the application's display, viewer, language, search and folder
 * settings, and clean up stored history, the index folder, temporary files and thumbnails. The
 * constructor copies the current values from ApplicationProperties.Instance into a
 * SettingProperties object for the property grid and into four folder text boxes. Edits stay in
 * that copy and the text boxes until OK_Click writes them all back to
 * ApplicationProperties.Instance; Cancel leaves them unapplied. The clear and thumbnail buttons
 * act at once against the database or disk, whichever way the dialog is later closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using LorraTec.Utilities;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Dialogs;

namespace LorraTec.Dialogs
{
    /// <summary>
    /// Interaction logic for SettingDialog.xaml
    /// </summary>
    public partial class SettingDialog : Window
    {
        /// <summary>
        /// Copy of the editable settings shown in the property grid. The attributes on each
        /// property pick its category, its position inside that category, its label and description
        /// keys, and, where ItemsSource is given, the type that supplies the drop-down choices.
        /// </summary>
        [LocalizedDisplayName("properties")]
        public class SettingProperties : INotifyPropertyChanged
        {
            /// <summary>
            /// Each property below keeps its value in a private field like this one, and its setter
            /// stores the value and then raises PropertyChanged.
            /// </summary>
            private string language;
            
            /// <summary>
            /// PropertyOrder only ranks a property against others in the same category, so every
            /// category can start again at 1.
            /// </summary>
            [LocalizedCategory("applicationCategory"), PropertyOrder(1), LocalizedDisplayName("language"), LocalizedDescriptionName("applicationLanguage"),
            ItemsSource(typeof(LanguageItemSource))]
            public string Language
            {
                get { return language; }
                // The string given to OnPropertyChanged must match the property name exactly;
                // renaming the property without this string would announce a change to a name the
                // grid does not know.
                set { language = value; OnPropertyChanged("Language"); }
            }

            private string appFont;

            [LocalizedCategory("applicationCategory"), PropertyOrder(2), LocalizedDisplayName("font"), LocalizedDescriptionName("fontForText"),
            ItemsSource(typeof(FontsItemSource))]
            public string AppFont
            {
                get { return appFont; }
                set { appFont = value; OnPropertyChanged("AppFont"); }
            }

            private int appFontSize;

            /// <summary>
            /// Font sizes are stored as int, so any value chosen from the size list must be a whole
            /// number.
            /// </summary>
            [LocalizedCategory("applicationCategory"), PropertyOrder(3), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("fontSizeForText"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int AppFontSize
            {
                get { return appFontSize; }
                set { appFontSize = value; OnPropertyChanged("AppFontSize"); }
            }

            private string defaultBookViewer;

            [LocalizedCategory("applicationCategory"), PropertyOrder(4), LocalizedDisplayName("bookViewer"), LocalizedDescriptionName("defaultBookViewer"),
            ItemsSource(typeof(BookViewerItemSource))]
            public string DefaultBookViewer
            {
                get { return defaultBookViewer; }
                set { defaultBookViewer = value; OnPropertyChanged("DefaultBookViewer"); }
            }

            private string defaultPDFViewer;

            [LocalizedCategory("applicationCategory"), PropertyOrder(5), LocalizedDisplayName("pdfViewer"), LocalizedDescriptionName("defaultPDFViewer"),
            ItemsSource(typeof(PDFViewerItemSource))]
            public string DefaultPDFViewer
            {
                get { return defaultPDFViewer; }
                set { defaultPDFViewer = value; OnPropertyChanged("DefaultPDFViewer"); }
            }

            private string liveUpdate;

            /// <summary>
            /// Kept as a string even though its choices come from BooleanItemSource, and it is
            /// copied to and from ApplicationProperties.Instance.LiveUpdate as a string.
            /// </summary>
            [LocalizedCategory("applicationCategory"), PropertyOrder(6), LocalizedDisplayName("liveUpdate"), LocalizedDescriptionName("checkLiveUpdate"),
            ItemsSource(typeof(BooleanItemSource))]
            public string LiveUpdate
            {
                get { return liveUpdate; }
                set { liveUpdate = value; OnPropertyChanged("LiveUpdate"); }
            }

            private string quranTextFont;

            [LocalizedCategory("quranText"), PropertyOrder(1), LocalizedDisplayName("font"), LocalizedDescriptionName("quranTextFont"),
            ItemsSource(typeof(FontsItemSource))]
            public string QuranTextFont
            {
                get { return quranTextFont; }
                set { quranTextFont = value; OnPropertyChanged("QuranTextFont"); }
            }

            private int quranTextFontSize;

            [LocalizedCategory("quranText"), PropertyOrder(2), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("quranTextFontSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int QuranTextFontSize
            {
                get { return quranTextFontSize; }
                set { quranTextFontSize = value; OnPropertyChanged("QuranTextFontSize"); }
            }

            private Color quranTextColor;

            /// <summary>
            /// Colour properties have no ItemsSource, so the grid uses its own editor for the Color
            /// type.
            /// </summary>
            [LocalizedCategory("quranText"), PropertyOrder(3), LocalizedDisplayName("textColor"), LocalizedDescriptionName("quranTextColor")]
            public Color QuranTextColor
            {
                get { return quranTextColor; }
                set { quranTextColor = value; OnPropertyChanged("QuranTextColor"); }
            }

            private string hadithTextFont;

            [LocalizedCategory("hadithText"), PropertyOrder(1), LocalizedDisplayName("font"), LocalizedDescriptionName("hadithTextFont"),
            ItemsSource(typeof(FontsItemSource))]
            public string HadithTextFont
            {
                get { return hadithTextFont; }
                set { hadithTextFont = value; OnPropertyChanged("HadithTextFont"); }
            }

            private int hadithTextFontSize;

            [LocalizedCategory("hadithText"), PropertyOrder(2), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("hadithTextFontSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int HadithTextFontSize
            {
                get { return hadithTextFontSize; }
                set { hadithTextFontSize = value; OnPropertyChanged("HadithTextFontSize"); }
            }

            private Color hadithTextColor;

            [LocalizedCategory("hadithText"), PropertyOrder(3), LocalizedDisplayName("textColor"), LocalizedDescriptionName("hadithTextColor")]
            public Color HadithTextColor
            {
                get { return hadithTextColor; }
                set { hadithTextColor = value; OnPropertyChanged("HadithTextColor"); }
            }

            private string urduTextFont;

            [LocalizedCategory("urduText"), PropertyOrder(1), LocalizedDisplayName("font"), LocalizedDescriptionName("urduTextFont"),
            ItemsSource(typeof(FontsItemSource))]
            public string UrduTextFont
            {
                get { return urduTextFont; }
                set { urduTextFont = value; OnPropertyChanged("UrduTextFont"); }
            }

            private int urduTextFontSize;

            [LocalizedCategory("urduText"), PropertyOrder(2), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("urduTextFontSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int UrduTextFontSize
            {
                get { return urduTextFontSize; }
                set { urduTextFontSize = value; OnPropertyChanged("UrduTextFontSize"); }
            }

            private int urduHeading1FontSize;

            [LocalizedCategory("urduText"), PropertyOrder(3), LocalizedDisplayName("largeHeadingSize"), LocalizedDescriptionName("urduLargeHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int UrduHeading1FontSize
            {
                get { return urduHeading1FontSize; }
                set { urduHeading1FontSize = value; OnPropertyChanged("UrduHeading1FontSize"); }
            }

            private int urduHeading2FontSize;

            [LocalizedCategory("urduText"), PropertyOrder(4), LocalizedDisplayName("mediumHeadingSize"), LocalizedDescriptionName("urduMediumHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int UrduHeading2FontSize
            {
                get { return urduHeading2FontSize; }
                set { urduHeading2FontSize = value; OnPropertyChanged("UrduHeading2FontSize"); }
            }

            private int urduHeading3FontSize;

            [LocalizedCategory("urduText"), PropertyOrder(5), LocalizedDisplayName("smallHeadingSize"), LocalizedDescriptionName("urduSmallHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int UrduHeading3FontSize
            {
                get { return urduHeading3FontSize; }
                set { urduHeading3FontSize = value; OnPropertyChanged("UrduHeading3FontSize"); }
            }

            private Color urduTextColor;

            [LocalizedCategory("urduText"), PropertyOrder(6), LocalizedDisplayName("textColor"), LocalizedDescriptionName("urduTextColor")]
            public Color UrduTextColor
            {
                get { return urduTextColor; }
                set { urduTextColor = value; OnPropertyChanged("UrduTextColor"); }
            }

            private Color urduTextBackground;

            [LocalizedCategory("urduText"), PropertyOrder(7), LocalizedDisplayName("textBackground"), LocalizedDescriptionName("urduTextBackgroundColor")]
            public Color UrduTextBackground
            {
                get { return urduTextBackground; }
                set { urduTextBackground = value; OnPropertyChanged("UrduTextBackground"); }
            }

            
            private string arabicTextFont;

            [LocalizedCategory("arabicText"), PropertyOrder(1), LocalizedDisplayName("font"), LocalizedDescriptionName("arabicTextFont"),
            ItemsSource(typeof(FontsItemSource))]
            public string ArabicTextFont
            {
                get { return arabicTextFont; }
                set { arabicTextFont = value; OnPropertyChanged("ArabicTextFont"); }
            }

            private int arabicTextFontSize;

            [LocalizedCategory("arabicText"), PropertyOrder(2), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("arabicTextFontSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int ArabicTextFontSize
            {
                get { return arabicTextFontSize; }
                set { arabicTextFontSize = value; OnPropertyChanged("ArabicTextFontSize"); }
            }

            private int arabicHeading1FontSize;

            [LocalizedCategory("arabicText"), PropertyOrder(3), LocalizedDisplayName("largeHeadingSize"), LocalizedDescriptionName("arabicLargeHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int ArabicHeading1FontSize
            {
                get { return arabicHeading1FontSize; }
                set { arabicHeading1FontSize = value; OnPropertyChanged("ArabicHeading1FontSize"); }
            }

            private int arabicHeading2FontSize;

            [LocalizedCategory("arabicText"), PropertyOrder(4), LocalizedDisplayName("mediumHeadingSize"), LocalizedDescriptionName("arabicMediumHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int ArabicHeading2FontSize
            {
                get { return arabicHeading2FontSize; }
                set { arabicHeading2FontSize = value; OnPropertyChanged("ArabicHeading2FontSize"); }
            }

            private int arabicHeading3FontSize;

            [LocalizedCategory("arabicText"), PropertyOrder(5), LocalizedDisplayName("smallHeadingSize"), LocalizedDescriptionName("arabicSmallHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int ArabicHeading3FontSize
            {
                get { return arabicHeading3FontSize; }
                set { arabicHeading3FontSize = value; OnPropertyChanged("ArabicHeading3FontSize"); }
            }

            private Color arabicTextColor;

            [LocalizedCategory("arabicText"), PropertyOrder(6), LocalizedDisplayName("textColor"), LocalizedDescriptionName("arabicTextColor")]
            public Color ArabicTextColor
            {
                get { return arabicTextColor; }
                set { arabicTextColor = value; OnPropertyChanged("ArabicTextColor"); }
            }

            private Color arabicTextBackground;

            [LocalizedCategory("arabicText"), PropertyOrder(7), LocalizedDisplayName("textBackground"), LocalizedDescriptionName("arabicTextBackgroundColor")]
            public Color ArabicTextBackground
            {
                get { return arabicTextBackground; }
                set { arabicTextBackground = value; OnPropertyChanged("ArabicTextBackground"); }
            }

            private string englishTextFont;

            [LocalizedCategory("englishText"), PropertyOrder(1), LocalizedDisplayName("font"), LocalizedDescriptionName("englishTextFont"),
            ItemsSource(typeof(FontsItemSource))]
            public string EnglishTextFont
            {
                get { return englishTextFont; }
                set { englishTextFont = value; OnPropertyChanged("EnglishTextFont"); }
            }

            private int englishTextFontSize;

            [LocalizedCategory("englishText"), PropertyOrder(2), LocalizedDisplayName("fontSize"), LocalizedDescriptionName("englishTextFontSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int EnglishTextFontSize
            {
                get { return englishTextFontSize; }
                set { englishTextFontSize = value; OnPropertyChanged("EnglishTextFontSize"); }
            }

            private int englishHeading1FontSize;

            [LocalizedCategory("englishText"), PropertyOrder(3), LocalizedDisplayName("largeHeadingSize"), LocalizedDescriptionName("englishLargeHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int EnglishHeading1FontSize
            {
                get { return englishHeading1FontSize; }
                set { englishHeading1FontSize = value; OnPropertyChanged("EnglishHeading1FontSize"); }
            }

            private int englishHeading2FontSize;

            [LocalizedCategory("englishText"), PropertyOrder(4), LocalizedDisplayName("mediumHeadingSize"), LocalizedDescriptionName("englishMediumHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int EnglishHeading2FontSize
            {
                get { return englishHeading2FontSize; }
                set { englishHeading2FontSize = value; OnPropertyChanged("EnglishHeading2FontSize"); }
            }

            private int englishHeading3FontSize;

            [LocalizedCategory("englishText"), PropertyOrder(5), LocalizedDisplayName("smallHeadingSize"), LocalizedDescriptionName("englishSmallHeadingSize"),
            ItemsSource(typeof(FontSizeItemsSource))]
            public int EnglishHeading3FontSize
            {
                get { return englishHeading3FontSize; }
                set { englishHeading3FontSize = value; OnPropertyChanged("EnglishHeading3FontSize"); }
            }

            private Color englishTextColor;

            [LocalizedCategory("englishText"), PropertyOrder(6), LocalizedDisplayName("textColor"), LocalizedDescriptionName("englishTextColor")]
            public Color EnglishTextColor
            {
                get { return englishTextColor; }
                set { englishTextColor = value; OnPropertyChanged("EnglishTextColor"); }
            }

            private Color englishTextBackground;

            [LocalizedCategory("englishText"), PropertyOrder(7), LocalizedDisplayName("textBackground"), LocalizedDescriptionName("englishTextBackgroundColor")]
            public Color EnglishTextBackground
            {
                get { return englishTextBackground; }
                set { englishTextBackground = value; OnPropertyChanged("EnglishTextBackground"); }
            }

            private Color searchTextBackground;

            /// <summary>
            /// The search category starts at order 2; order values only rank properties against
            /// each other, so 2 and 3 sort the same as 1 and 2 would.
            /// </summary>
            [LocalizedCategory("searchText"), PropertyOrder(2), LocalizedDisplayName("highlightColor"), LocalizedDescriptionName("searchTextHighlightColor")]
            public Color SearchTextBackground
            {
                get { return searchTextBackground; }
                set { searchTextBackground = value; OnPropertyChanged("SearchTextBackground"); }
            }

            private int maxSearchResults;

            /// <summary>
            /// Taken as entered, with no range check in this class, and used as the maximum search
            /// result count.
            /// </summary>
            [LocalizedCategory("searchText"), PropertyOrder(3), LocalizedDisplayName("maxSearchResults"), LocalizedDescriptionName("maxSearchResultDesc")]
            public int MaxSearchResults
            {
                get { return maxSearchResults; }
                set { maxSearchResults = value; OnPropertyChanged("MaxSearchResults"); }
            }

            /// <summary>
            /// Builds a fresh snapshot of the current settings, so grid edits change only this
            /// object until OK_Click copies them back. Each setter here raises PropertyChanged, but
            /// nothing is subscribed yet, and the null check in OnPropertyChanged lets that pass.
            /// </summary>
            public static SettingProperties CreateProperties()
            {
                SettingProperties prop = new SettingProperties();
                // Every property of this class gets a value here, and OK_Click and
                // ResetDefault_Click each assign the same set, so a new setting must be added in
                // all three places.
                prop.QuranTextFont = ApplicationProperties.Instance.QuranTextFont;
                prop.QuranTextFontSize = ApplicationProperties.Instance.QuranTextFontSize;
                prop.QuranTextColor = ApplicationProperties.Instance.QuranTextColor;

                prop.HadithTextFont = ApplicationProperties.Instance.HadithTextFont;
                prop.HadithTextFontSize = ApplicationProperties.Instance.HadithTextFontSize;
                prop.HadithTextColor = ApplicationProperties.Instance.HadithTextColor;

                prop.UrduTextFont = ApplicationProperties.Instance.UrduTextFont;
                prop.UrduTextFontSize = ApplicationProperties.Instance.UrduTextFontSize;
                prop.UrduTextColor = ApplicationProperties.Instance.UrduTextColor;
                prop.UrduTextBackground = ApplicationProperties.Instance.UrduTextBackground;
                prop.UrduHeading1FontSize = ApplicationProperties.Instance.UrduHeading1FontSize;
                prop.UrduHeading2FontSize = ApplicationProperties.Instance.UrduHeading2FontSize;
                prop.UrduHeading3FontSize = ApplicationProperties.Instance.UrduHeading3FontSize;

                prop.ArabicTextFont = ApplicationProperties.Instance.ArabicTextFont;
                prop.ArabicTextFontSize = ApplicationProperties.Instance.ArabicTextFontSize;
                prop.ArabicTextColor = ApplicationProperties.Instance.ArabicTextColor;
                prop.ArabicTextBackground = ApplicationProperties.Instance.ArabicTextBackground;
                prop.ArabicHeading1FontSize = ApplicationProperties.Instance.ArabicHeading1FontSize;
                prop.ArabicHeading2FontSize = ApplicationProperties.Instance.ArabicHeading2FontSize;
                prop.ArabicHeading3FontSize = ApplicationProperties.Instance.ArabicHeading3FontSize;

                prop.EnglishTextFont = ApplicationProperties.Instance.EnglishTextFont;
                prop.EnglishTextFontSize = ApplicationProperties.Instance.EnglishTextFontSize;
                prop.EnglishTextColor = ApplicationProperties.Instance.EnglishTextColor;
                prop.EnglishTextBackground = ApplicationProperties.Instance.EnglishTextBackground;
                prop.EnglishHeading1FontSize = ApplicationProperties.Instance.EnglishHeading1FontSize;
                prop.EnglishHeading2FontSize = ApplicationProperties.Instance.EnglishHeading2FontSize;
                prop.EnglishHeading3FontSize = ApplicationProperties.Instance.EnglishHeading3FontSize;

                // The application-wide settings come last here, but their order does not matter
                // because each assignment is independent.
                prop.AppFont = ApplicationProperties.Instance.AppFont;
                prop.AppFontSize = ApplicationProperties.Instance.AppFontSize;
                prop.DefaultBookViewer = ApplicationProperties.Instance.DefaultBookViewer;
                prop.DefaultPDFViewer = ApplicationProperties.Instance.DefaultPDFViewer;
                prop.Language = ApplicationProperties.Instance.Language;
                prop.LiveUpdate = ApplicationProperties.Instance.LiveUpdate;
                prop.SearchTextBackground = ApplicationProperties.Instance.SearchTextBackground;
                prop.MaxSearchResults = ApplicationProperties.Instance.MaxSearchResults;

                // The caller owns the returned object; the constructor hands it to the grid as
                // SelectedObject.
                return prop;
            }

            /// <summary>
            /// Raises PropertyChanged for the given name so the grid can refresh that row. It fires
            /// on every setter call, even when the new value equals the old one.
            /// </summary>
            public void OnPropertyChanged(string prop)
            {
                // With no subscriber the event is null, for example while CreateProperties fills
                // the object before the grid holds it, so the call is skipped.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Tells the caller after the dialog closes whether the recent books list was emptied. It
        /// is set only by clearRecentBooks_Click and stays true even if the dialog is then
        /// cancelled, because that deletion has already happened.
        /// </summary>
        public bool RecentCleared
        {
            get { return recentCleared; }
            set { recentCleared = value; }
        }

        /// <summary>
        /// Starts false for each new dialog instance.
        /// </summary>
        private bool recentCleared = false;

        /// <summary>
        /// Shows the current settings: grid values from a new snapshot and folder paths from
        /// ApplicationProperties.Instance.
        /// </summary>
        public SettingDialog()
        {
            // Has to run first, because it creates _propertyGrid and the txt text boxes used in
            // the next lines.
            InitializeComponent();

            // The grid edits this object in place, and OK_Click and ResetDefault_Click read it
            // back from SelectedObject.
            _propertyGrid.SelectedObject = SettingProperties.CreateProperties();

            // Folder paths are plain text boxes, not grid properties; they are saved only by
            // OK_Click.
            txtPDF.Text = ApplicationProperties.Instance.PDFFolder;
            txtIndex.Text = ApplicationProperties.Instance.IndexFolder;
            txtTemp.Text = ApplicationProperties.Instance.TempFolder;
            txtBooks.Text = ApplicationProperties.Instance.BooksFolder;

            // Called with the window's own resource dictionary after the controls exist.
            MaktabaUtil.InitLanguage(this.Resources);
        }

        /// <summary>
        /// Writes every grid value and the four folder paths back to
        /// ApplicationProperties.Instance, then closes with a true result. Values are copied as
        /// they stand, with no checks on fonts, sizes or folder paths.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Reads back the same SettingProperties instance the constructor or ResetDefault_Click
            // placed in the grid.
            var prop = _propertyGrid.SelectedObject as SettingProperties;

            // The grid values are copied one property at a time, so a setting missing from this
            // list would be shown and edited but never applied.
            ApplicationProperties.Instance.QuranTextFont = prop.QuranTextFont;
            ApplicationProperties.Instance.QuranTextFontSize = prop.QuranTextFontSize;
            ApplicationProperties.Instance.QuranTextColor = prop.QuranTextColor;

            ApplicationProperties.Instance.HadithTextFont = prop.HadithTextFont;
            ApplicationProperties.Instance.HadithTextFontSize = prop.HadithTextFontSize;
            ApplicationProperties.Instance.HadithTextColor = prop.HadithTextColor;

            ApplicationProperties.Instance.UrduTextFont = prop.UrduTextFont;
            ApplicationProperties.Instance.UrduTextBackground = prop.UrduTextBackground;
            ApplicationProperties.Instance.UrduTextColor = prop.UrduTextColor;
            ApplicationProperties.Instance.UrduTextFontSize = prop.UrduTextFontSize;
            ApplicationProperties.Instance.UrduHeading1FontSize = prop.UrduHeading1FontSize;
            ApplicationProperties.Instance.UrduHeading2FontSize = prop.UrduHeading2FontSize;
            ApplicationProperties.Instance.UrduHeading3FontSize = prop.UrduHeading3FontSize;

            ApplicationProperties.Instance.ArabicTextFont = prop.ArabicTextFont;
            ApplicationProperties.Instance.ArabicTextBackground = prop.ArabicTextBackground;
            ApplicationProperties.Instance.ArabicTextColor = prop.ArabicTextColor;
            ApplicationProperties.Instance.ArabicTextFontSize = prop.ArabicTextFontSize;
            ApplicationProperties.Instance.ArabicHeading1FontSize = prop.ArabicHeading1FontSize;
            ApplicationProperties.Instance.ArabicHeading2FontSize = prop.ArabicHeading2FontSize;
            ApplicationProperties.Instance.ArabicHeading3FontSize = prop.ArabicHeading3FontSize;

            ApplicationProperties.Instance.EnglishTextFont = prop.EnglishTextFont;
            ApplicationProperties.Instance.EnglishTextBackground = prop.EnglishTextBackground;
            ApplicationProperties.Instance.EnglishTextColor = prop.EnglishTextColor;
            ApplicationProperties.Instance.EnglishTextFontSize = prop.EnglishTextFontSize;
            ApplicationProperties.Instance.EnglishHeading1FontSize = prop.EnglishHeading1FontSize;
            ApplicationProperties.Instance.EnglishHeading2FontSize = prop.EnglishHeading2FontSize;
            ApplicationProperties.Instance.EnglishHeading3FontSize = prop.EnglishHeading3FontSize;
            
            ApplicationProperties.Instance.AppFont = prop.AppFont;
            ApplicationProperties.Instance.AppFontSize = prop.AppFontSize;
            ApplicationProperties.Instance.SearchTextBackground = prop.SearchTextBackground;
            ApplicationProperties.Instance.MaxSearchResults = prop.MaxSearchResults;

            ApplicationProperties.Instance.DefaultBookViewer = prop.DefaultBookViewer;
            ApplicationProperties.Instance.DefaultPDFViewer = prop.DefaultPDFViewer;
            ApplicationProperties.Instance.Language = prop.Language;
            ApplicationProperties.Instance.LiveUpdate = prop.LiveUpdate;

            // The folder text boxes are saved after the grid values and may hold paths typed by
            // hand or chosen through the browse buttons.
            ApplicationProperties.Instance.BooksFolder = txtBooks.Text;
            ApplicationProperties.Instance.PDFFolder = txtPDF.Text;
            ApplicationProperties.Instance.IndexFolder = txtIndex.Text;
            ApplicationProperties.Instance.TempFolder = txtTemp.Text;
            // Setting DialogResult to true is what lets a caller using ShowDialog tell OK apart
            // from Cancel or the close button.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Closes without copying anything back, so grid edits, folder changes and resets are
        /// dropped.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set, so ShowDialog returns false for a modal dialog. Deletions
            // already done by the clear buttons are not undone.
            this.Close();
        }

        /// <summary>
        /// Replaces the values in the grid's object with the defaults from
        /// DefaultProperties.Instance, using keys equal to the property names. Folders are left
        /// alone, and nothing is applied until OK_Click.
        /// </summary>
        private void ResetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Changes the existing grid object rather than making a new one, so each setter's
            // PropertyChanged reaches the grid.
            SettingProperties prop = _propertyGrid.SelectedObject as SettingProperties;

            prop.QuranTextFont = DefaultProperties.Instance["QuranTextFont"];
            // Defaults are stored as strings; int.Parse throws if a stored size is not a whole
            // number, for example "12" gives 12 but "12.5" fails.
            prop.QuranTextFontSize = int.Parse(DefaultProperties.Instance["QuranTextFontSize"]);
            // MaktabaUtil.ToHexColor turns the stored string into the Color these properties hold.
            prop.QuranTextColor = MaktabaUtil.ToHexColor(DefaultProperties.Instance["QuranTextColor"]);

            prop.HadithTextFont = DefaultProperties.Instance["HadithTextFont"];
            prop.HadithTextFontSize = int.Parse(DefaultProperties.Instance["HadithTextFontSize"]);
            prop.HadithTextColor = MaktabaUtil.ToHexColor(DefaultProperties.Instance["HadithTextColor"]);

            prop.UrduTextFont = DefaultProperties.Instance["UrduTextFont"];
            prop.UrduTextFontSize = int.Parse(DefaultProperties.Instance["UrduTextFontSize"]);
            prop.UrduTextColor = MaktabaUtil.ToHexColor(DefaultProperties.Instance["UrduTextColor"]);
            prop.UrduTextBackground = MaktabaUtil.ToHexColor(DefaultProperties.Instance["UrduTextBackground"]);
            prop.UrduHeading1FontSize = int.Parse(DefaultProperties.Instance["UrduHeading1FontSize"]);
            prop.UrduHeading2FontSize = int.Parse(DefaultProperties.Instance["UrduHeading2FontSize"]);
            prop.UrduHeading3FontSize = int.Parse(DefaultProperties.Instance["UrduHeading3FontSize"]);

            prop.ArabicTextFont = DefaultProperties.Instance["ArabicTextFont"];
            prop.ArabicTextFontSize = int.Parse(DefaultProperties.Instance["ArabicTextFontSize"]);
            prop.ArabicTextColor = MaktabaUtil.ToHexColor(DefaultProperties.Instance["ArabicTextColor"]);
            prop.ArabicTextBackground = MaktabaUtil.ToHexColor(DefaultProperties.Instance["ArabicTextBackground"]);
            prop.ArabicHeading1FontSize = int.Parse(DefaultProperties.Instance["ArabicHeading1FontSize"]);
            prop.ArabicHeading2FontSize = int.Parse(DefaultProperties.Instance["ArabicHeading2FontSize"]);
            prop.ArabicHeading3FontSize = int.Parse(DefaultProperties.Instance["ArabicHeading3FontSize"]);

            prop.EnglishTextFont = DefaultProperties.Instance["EnglishTextFont"];
            prop.EnglishTextFontSize = int.Parse(DefaultProperties.Instance["EnglishTextFontSize"]);
            prop.EnglishTextColor = MaktabaUtil.ToHexColor(DefaultProperties.Instance["EnglishTextColor"]);
            prop.EnglishTextBackground = MaktabaUtil.ToHexColor(DefaultProperties.Instance["EnglishTextBackground"]);
            prop.EnglishHeading1FontSize = int.Parse(DefaultProperties.Instance["EnglishHeading1FontSize"]);
            prop.EnglishHeading2FontSize = int.Parse(DefaultProperties.Instance["EnglishHeading2FontSize"]);
            prop.EnglishHeading3FontSize = int.Parse(DefaultProperties.Instance["EnglishHeading3FontSize"]);

            prop.AppFont = DefaultProperties.Instance["AppFont"];
            prop.AppFontSize = int.Parse(DefaultProperties.Instance["AppFontSize"]);
            prop.SearchTextBackground = MaktabaUtil.ToHexColor(DefaultProperties.Instance["SearchTextBackground"]);
            prop.MaxSearchResults = int.Parse(DefaultProperties.Instance["MaxSearchResults"]);

            prop.DefaultBookViewer = DefaultProperties.Instance["DefaultBookViewer"];
            prop.DefaultPDFViewer = DefaultProperties.Instance["DefaultPDFViewer"];
            prop.Language = DefaultProperties.Instance["Language"];
            prop.LiveUpdate = DefaultProperties.Instance["LiveUpdate"];

            // Assigns the same instance back to the grid after all defaults are set.
            _propertyGrid.SelectedObject = prop;
        }

        /// <summary>
        /// After a Yes answer, deletes every search history entry through SearchHistoryDAO at once;
        /// Cancel does not bring them back.
        /// </summary>
        private void clearSearchHistory_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MaktabaUtil.GetString("clearSearchHistoryMsg"), MaktabaUtil.GetString("searchHistory"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // A new DAO is made for each call; no instance is kept on the dialog.
                SearchHistoryDAO dao = new SearchHistoryDAO();
                dao.DeleteAll();
            }
        }

        /// <summary>
        /// After a Yes answer, deletes all recent book entries at once and records that through
        /// RecentCleared.
        /// </summary>
        private void clearRecentBooks_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MaktabaUtil.GetString("clearRecentBooksHistoryMsg"), MaktabaUtil.GetString("recentBooks"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                RecentBookDAO dao = new RecentBookDAO();
                dao.DeleteAll();

                // Set only after DeleteAll returns, so an exception from the delete leaves the
                // flag false.
                RecentCleared = true;
            }
        }

        /// <summary>
        /// Deletes the files directly inside the saved temp folder, with no confirmation prompt.
        /// Files in subfolders are not touched, since Directory.GetFiles lists only the top level.
        /// </summary>
        private void clearTempFolder_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses the saved TempFolder, not txtTemp.Text, so a path changed in the text box
                // but not yet saved by OK has no effect here. A missing folder is skipped without
                // a message.
                if (Directory.Exists(ApplicationProperties.Instance.TempFolder))
                {
                    // An error while listing the folder goes to the outer catch, which shows its
                    // message in an error box.
                    string[] files = Directory.GetFiles(ApplicationProperties.Instance.TempFolder);

                    foreach (string file in files)
                    {
                        try
                        {
                            // A file that cannot be deleted, for example one still open, is
                            // skipped silently and the loop goes on to the next file.
                            File.Delete(file);
                        }
                        catch
                        {
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only for errors outside the per-file deletes, such as the folder listing
                // failing.
                MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// After a Yes answer, deletes the files directly inside the saved index folder, with the
        /// same per-file skipping as clearTempFolder_Click but with no outer handler around the
        /// folder listing.
        /// </summary>
        private void clearIndex_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(MaktabaUtil.GetString("clearIndexMsg"), MaktabaUtil.GetString("removeIndex"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                if (Directory.Exists(ApplicationProperties.Instance.IndexFolder))
                {
                    // Lists the folder from ApplicationProperties.Instance.IndexFolder, so an
                    // unsaved edit in txtIndex does not change which folder is cleared.
                    string[] files = Directory.GetFiles(ApplicationProperties.Instance.IndexFolder);

                    foreach (string file in files)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports a thumbnail for every book, one at a time, inside a progress dialog that reports
        /// after each book and stops early when cancelled.
        /// </summary>
        private void createThumbs_Click(object sender, RoutedEventArgs e)
        {
            // The book list is read before the progress dialog opens, and the lambda below
            // captures it along with counter and total.
            IList<Book> allBooks = new BookDAO().ReadAll();

            int counter = 0;
            // With no books, total is 0 and the loop body never runs, so the percentage division
            // is never reached.
            int total = allBooks.Count;

            // The lambda receives bw and we from ProgressDialog.Execute and passes them back to
            // ReportWithCancellationCheck; the three flags in ProgressDialogSettings are given
            // here without names.
            ProgressDialog.Execute(this, MaktabaUtil.GetString("creatingThumbs"), (bw, we) =>
            {
                for (var i = 0; i < total; i++)
                {
                    // Books are processed in list order, and counter counts finished exports.
                    MaktabaUtil.ExportThumb(allBooks[i]);

                    counter++;

                    // counter is cast to double, so the division keeps its fraction: 1 / 4 gives
                    // 0.25, which becomes 25 after multiplying by 100. The (int) cast below then
                    // drops any fraction.
                    double percentage = ((double)counter / total) * 100;

                    // The percentage is cut down to an int: 1 of 3 books gives 33.33, reported as
                    // 33, and the last book always gives 100. A true result ends the lambda, so
                    // the remaining books get no thumbnails.
                    if (ProgressDialog.ReportWithCancellationCheck(bw, we, (int)percentage, MaktabaUtil.GetString("creatingThumbStatus"), counter, total))
                        return;
                }
            }, new ProgressDialogSettings(true, true, false));
        }

        /// <summary>
        /// Opens a folder picker and puts the chosen path in txtIndex; the path is saved only when
        /// OK is pressed.
        /// </summary>
        private void btnIndexFolder_Click(object sender, RoutedEventArgs e)
        {
            // A Windows Forms folder picker, made new on each click.
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            // Any result other than OK, such as cancelling the picker, leaves the text box
            // unchanged.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtIndex.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same picker pattern as btnIndexFolder_Click, filling txtPDF.
        /// </summary>
        private void btnPDFFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtPDF.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same picker pattern, filling txtBooks.
        /// </summary>
        private void btnBooksFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtBooks.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Same picker pattern, filling txtTemp; clearTempFolder_Click still uses the saved folder
        /// until OK is pressed.
        /// </summary>
        private void btnTempFolder_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtTemp.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Checks for a newer version on demand and tells the user when none is available.
        /// </summary>
        private void checkSoftUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Passes the application's settings object and a link built by
            // MaktabaUtil.GetMediaFireLink from the given file name and folder arguments; the call
            // returns whether an update is available.
            bool updateAvailable = AutoUpdateDialog.ShowIfUpdateAvailable(LorraTec.Properties.Settings.Default, MaktabaUtil.GetMediaFireLink("MJSU.xml", "LiveUpdates", ""));

            // The up-to-date message is shown only for a false result.
            if (!updateAvailable)
                MessageBox.Show(MaktabaUtil.GetString("updatedMsg"), "", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
