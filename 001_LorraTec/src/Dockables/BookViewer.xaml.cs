/*
 * Shows a book one page at a time in MyTextInput, keeps a note per page through NoteDAO,
 * highlights search terms and sends selected text to a research. Setting CurrentPage drives a page
 * change: it loads the page text through TextContent, raises notices for CurrentPage and Notes so
 * the bound note box re-reads that page's note, and tells the main window which title is current.
 * Note always reads from NoteDAO for the book and current page, so saving and display both see the
 * stored state.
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
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Enums;
using LorraTec.Utilities;
using System.Windows.Media;

namespace LorraTec.Dockables
{
    /// <summary>
    /// Interaction logic for BookViewer.xaml
    /// </summary>
    public partial class BookViewer : MJDocumentViewer, INotifyPropertyChanged
    {
        #region Variables
        NoteDAO noteDAO;
        #endregion Variables

        #region Constructors
        public BookViewer(Book book, MainWindow mainWin, int page = 1)
            : base(book, mainWin, page)
        {
            InitializeComponent();
            noteDAO = new NoteDAO();
            // The fields are set directly, not through CurrentPage, so the setter's text load,
            // notices and title selection do not run here.
            this.book = book;
            this.currentPage = page;
            this.Title = book.Name;
            // Must follow InitializeComponent and the book assignment, since it writes MyTextInput
            // and reads book.Language.
            InitOrientation();
            // Makes the viewer the binding source, so XAML bindings reach Notes, CurrentPage and
            // the other properties here.
            this.DataContext = this;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Only a language equal to "EN" in any case, such as "en", gives left-to-right; null,
        /// empty or anything else, such as "ar", gives right-to-left.
        /// </summary>
        private void InitOrientation()
        {
            if (string.IsNullOrEmpty(book.Language))
            {
                MyTextInput.FlowDirection = FlowDirection.RightToLeft;
            }
            else
            {
                MyTextInput.FlowDirection = book.Language.ToUpper().Equals("EN") ? FlowDirection.LeftToRight:FlowDirection.RightToLeft;
            }
        }

        public override Note Note
        {
            get
            {
                // Queries the DAO on each get, so a caller needing the note twice keeps it in a
                // local.
                return noteDAO.Read(this.Book, this.CurrentPage);
            }
        }

        public override string Notes
        {
            get
            {
                if (Note == null)
                    return "";
                else
                    return Note.Notes;
            }
        }

        public string TextContent
        {
            get
            {
                FlowDocument fd = this.MyTextInput.Document;
                // Spans the whole document, so the getter returns all page text without
                // formatting.
                TextRange tr = new TextRange(fd.ContentStart, fd.ContentEnd);
                return tr.Text;
            }
            set
            {
                // The whole document is replaced and scrolled to the top, so a new page opens at
                // its start.
                this.MyTextInput.Document = FormatPage(value); 
                this.MyTextInput.ScrollToHome();
            }
        }

        public string SelectedText
        {
            get
            {
                return this.MyTextInput.Selection.Text;
            }
        }

        public string HighlightText
        {
            get;
            set;
        }

        public override int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                // Set before the next line, which reads the page through the field.
                this.currentPage = value;
                this.TextContent = Book[currentPage];
                InternalPropertyChanged("CurrentPage");
                // Notes depends on the page, so announcing it makes the note box show the new
                // page's note.
                InternalPropertyChanged("Notes");
                mainWindow.SelectTitle(Book.MJBN, this.CurrentPage);
            }
        }
        #endregion

        #region Methods

        public void HighlightWords(SearchOptions searchOptions)
        {
            if (searchOptions == null)
                return;

            FlowDocument fd = this.MyTextInput.Document;

            TextRange tr = new TextRange(fd.ContentStart, fd.ContentEnd);

            // Resets the whole document to the plain background and normal weight, clearing
            // highlights from any earlier search.
            tr.ApplyPropertyValue(TextElement.BackgroundProperty, this.TextBackgroundBrush);
            tr.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);

            string[] words = searchOptions.SearchText.Split(' ');

            StringBuilder searchString = new StringBuilder();

            // FullMatch searches only the whole phrase; otherwise the phrase comes first, then
            // each space-separated word, so the full phrase wins where it occurs. For "peace be"
            // the pattern is (peace\ be|peace|be), matched ignoring case.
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
                    // Regex offsets map to document positions because inside one text run each
                    // character is one symbol.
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

            if (start != null)
            {
                // Focus comes first, then the first match in document order is selected.
                MyTextInput.Focus();
                MyTextInput.Selection.Select(start.Start, start.End);
            }
        }
        #endregion

        #region Events
        private void SendToResearchFromBookViewer(object sender, RoutedEventArgs e)
        {
            Research research = (sender as MenuItem).Header as Research;

            ResearchItem researchItem = new ResearchItem();
            researchItem.Title = this.MyTextInput.Selection.Text;
            researchItem.StartPage = this.CurrentPage;
            researchItem.EndPage = this.CurrentPage;
            researchItem.MJBN = book.MJBN;
            researchItem.ExportMJPages = true;
            researchItem.ExportPDFPages = true;
            // Places the item after the research's existing ones: with 3 items already, SortKey is
            // 4.
            researchItem.SortKey = research.Items.Count + 1;

            this.mainWindow.AddNewResearchItem(researchItem, research);
        }

        /// <summary>
        /// Stores the note box as the page's note: a new note is added, an existing one changed,
        /// and an emptied one deleted.
        /// </summary>
        private void SaveNote_Click(object sender, RoutedEventArgs e)
        {
            // Read once, since each Note access queries the DAO.
            Note note = this.Note;
            if (string.IsNullOrEmpty(txtNote.Text))
            {
                if (note != null)
                    noteDAO.Delete(book.MJBN, this.CurrentPage);
            }
            else if (note == null)
            {
                noteDAO.Add(new Note { MJBN = book.MJBN, PageNo = this.CurrentPage, Notes = txtNote.Text });
            }
            else
            {
                note.Notes = txtNote.Text;
                noteDAO.Update(note);
            }
            // Makes the bound note box re-read the stored note for this page.
            InternalPropertyChanged("Notes");
        }

        private void CrossButton_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion Events
    }
}
