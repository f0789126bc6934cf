/*
 * Shows one book page as a preview. Preview stores the book, page and search options, raises
 * notices for the font and colour properties that depend on the book's language, and loads the
 * page text from BookDAO into MyTextInput. HighlightWords marks search terms in that text,
 * OpenCompleteBook hands the same book, page and options to the main window, and a menu item sends
 * the selection to a research as a one-page item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Enums;
using LorraTec.Utilities;
using System.Windows.Media;

namespace LorraTec.Dockables
{
    /// <summary>
    /// Interaction logic for PreviewPage.xaml
    /// </summary>
    public partial class PreviewPage : Viewer, INotifyPropertyChanged
    {
        #region Variables
        BookDAO bookDAO;
        private int page;
        /// <summary>
        /// Kept so that opening the full book carries the same search over.
        /// </summary>
        SearchOptions searchOptions;
        #endregion Variables

        #region Constructors
        public PreviewPage(MainWindow mainWindow)
        {
            InitializeComponent();
            // Used to open the full book and to add research items.
            this.mainWindow = mainWindow;
            bookDAO = new BookDAO();
        }
        #endregion Constructors

        #region Methods
        public void Preview(Book book, int page, SearchOptions searchOptions)
        {
            this.Book = book;
            this.Page = page;
            this.SearchOptions = searchOptions;

            // These are computed from book.Language, so they are announced after Book changes for
            // bindings to pick up the new language's font and size.
            InternalPropertyChanged("TextFont");
            InternalPropertyChanged("TextFontSize");
            InternalPropertyChanged("TextColorBrush");
            InternalPropertyChanged("TextBackgroundBrush");

            // The document is replaced by the freshly read and formatted page, so highlights from
            // an earlier preview are gone.
            MyTextInput.Document = this.FormatPage(bookDAO.ReadPage(book, page));
            MyTextInput.ScrollToHome();
        }
        #endregion Methods

        #region Properties
        public FontFamily TextFont
        {
            get
            {
                // Matching is exact and case-sensitive: "ar" and "en" get their own fonts, and any
                // other value, including null or "EN", falls to the Urdu font.
                switch (book.Language)
                {
                    case "ar":
                        return ApplicationProperties.Instance.ArabicFamilyFont;
                    case "en":
                        return ApplicationProperties.Instance.EnglishFamilyFont;
                    default:
                        return ApplicationProperties.Instance.UrduFamilyFont;
                }
            }
        }

        public int TextFontSize
        {
            get
            {
                // Same language choice as TextFont, applied to the size.
                switch (book.Language)
                {
                    case "ar":
                        return ApplicationProperties.Instance.ArabicTextFontSize;
                    case "en":
                        return ApplicationProperties.Instance.EnglishTextFontSize;
                    default:
                        return ApplicationProperties.Instance.UrduTextFontSize;
                }
            }
        }

        public Brush TextColorBrush
        {
            get
            {
                return new SolidColorBrush(Colors.Black);
            }
        }

        public Brush TextBackgroundBrush
        {
            get
            {
                // Also the background HighlightWords restores across the document before marking
                // matches.
                return new SolidColorBrush(Colors.LightYellow);
            }
        }

        public void HighlightWords(SearchOptions searchOptions)
        {
            if (searchOptions == null)
                return;

            FlowDocument fd = this.MyTextInput.Document;

            TextRange tr = new TextRange(fd.ContentStart, fd.ContentEnd);

            // Resets the whole document first, clearing highlights from an earlier search.
            tr.ApplyPropertyValue(TextElement.BackgroundProperty, this.TextBackgroundBrush);
            tr.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);

            string[] words = searchOptions.SearchText.Split(' ');

            StringBuilder searchString = new StringBuilder();

            // FullMatch searches only the whole phrase; otherwise the phrase comes first, then
            // each space-separated word, so the full phrase wins where it occurs. For "in the" the
            // pattern is (in\ the|in|the), matched ignoring case.
            if (searchOptions.SearchMatch == SearchMatch.FullMatch)
            {
                searchString.Append("(" + Regex.Escape(searchOptions.SearchText) + ")");
            }
            else
            {
                searchString.Append("(" + Regex.Escape(searchOptions.SearchText) + "|");
                for (int j = 0; j < words.Length - 1; j++)
                {
                    searchString.Append(Regex.Escape(words[j]) + "|");
                }

                searchString.Append(Regex.Escape(words[words.Length - 1]));
                searchString.Append(")");
            }

            Regex rx = new Regex(searchString.ToString(), RegexOptions.IgnoreCase | RegexOptions.Compiled);

            // Find all matches in the text
            TextPointer pointer = fd.ContentStart;

            TextRange start = null;

            while (pointer != null && pointer.CompareTo(fd.ContentEnd) < 0)
            {
                // Look for text in this TextRun
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    string textInRun = pointer.GetTextInRun(LogicalDirection.Forward);

                    // Apply highlight on every match. All ranges are taken first, since highlighting
                    // one splits the run; the ranges move with the text.
                    List<TextRange> matchRanges = new List<TextRange>();
                    // Offsets in the run map to document positions because inside one text run
                    // each character is one symbol.
                    for (Match m = rx.Match(textInRun); m.Success; m = m.NextMatch())
                    {
                        matchRanges.Add(new TextRange(pointer.GetPositionAtOffset(m.Index, LogicalDirection.Forward),
                                                      pointer.GetPositionAtOffset(m.Index + m.Length, LogicalDirection.Backward)));
                    }

                    foreach (TextRange matchRange in matchRanges)
                    {
                        matchRange.ApplyPropertyValue(TextElement.BackgroundProperty, new SolidColorBrush(ApplicationProperties.Instance.SearchTextBackground));
                        // Moving past the last match before stepping on keeps the walk from
                        // revisiting highlighted text.
                        pointer = matchRange.End;
                        if(start == null)start = matchRange;
                    }
                }
                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }
        }

        public SearchOptions SearchOptions
        {
            get { return searchOptions; }
            set { searchOptions = value; }
        }

        public int Page
        {
            get { return page; }
            set { page = value; }
        }
        #endregion Properties

        #region Events
        private void OpenCompleteBook_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled; Handled stops the query from routing further.
            e.Handled = true;
            e.CanExecute = true;
        }

        private void OpenCompleteBook_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the whole book at the previewed page with the stored search options.
            this.mainWindow.OpenBook(this.Book, this.Page, this.SearchOptions);
        }

        private void SendToResearchFromPreviewPage(object sender, RoutedEventArgs e)
        {
            // The clicked menu item's Header carries the target Research.
            Research research = (sender as MenuItem).Header as Research;

            ResearchItem researchItem = new ResearchItem();
            researchItem.Title = this.MyTextInput.Selection.Text;
            researchItem.StartPage = this.Page;
            researchItem.EndPage = this.Page;

            researchItem.MJBN = book.MJBN;
            researchItem.ExportMJPages = true;
            researchItem.ExportPDFPages = true;
            // Places the item after the research's existing ones: with 3 items already, SortKey is
            // 4.
            researchItem.SortKey = research.Items.Count + 1;

            this.mainWindow.AddNewResearchItem(researchItem, research);
        }
        #endregion Events

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InternalPropertyChanged(string propertyName)
        {
            // The event is null when nothing is subscribed, so it is raised only when a handler is
            // attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged Implementation
    }
}
