/*
 * A document that shows one book on top of Viewer, adding page navigation and text styling chosen
 * by the book's language. The constructor that takes a book subscribes to the shared
 * ApplicationProperties instance; the subscription lasts until a close that goes ahead. Each
 * change to a per-language font, size, colour or background setting is raised again as a change of
 * one of the four style properties, whose getters pick the value by the book's Language code.
 * Closing also hands the book and its current page to the main window, which keeps them among the
 * recent books.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorraTec.Database.Entities;
using LorraTec.Utilities;
using System.Windows.Media;
using System.ComponentModel;
using LorraTec.Enums;
using LorraTec.Database.DAO;

namespace LorraTec.Dockables
{
    public class MJDocumentViewer : Viewer
    {
        #region Constructors

        /// <summary>
        /// This constructor sets no book, main window or page and subscribes to no settings
        /// changes; the style getters and page members read book, so they are usable only once it
        /// is set.
        /// </summary>
        public MJDocumentViewer()
        {
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The main window is told which book and page were showing before the base close runs.
            mainWindow.BookViewerClosed(this.Book.MJBN, this.CurrentPage);
            base.OnClosing(e);
            // Unsubscribing only when the close is not cancelled keeps a viewer that stays open
            // updating; once it is closed, the shared instance no longer holds it through this
            // handler.
            if (!e.Cancel)
                ApplicationProperties.Instance.PropertyChanged -= Instance_PropertyChanged;
        }

        public MJDocumentViewer(Book book, MainWindow mainWin, int page = 1)
        {
            this.mainWindow = mainWin;
            // The book decides which language's settings every style getter returns.
            this.book = book;
            this.currentPage = page;
            this.Title = book.Name;
            // Setting changes made on the shared properties instance are routed to this viewer's
            // own bindable properties.
            ApplicationProperties.Instance.PropertyChanged += new PropertyChangedEventHandler(Instance_PropertyChanged);
        }
        #endregion

        #region Properties
        private void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each group maps the three per-language setting names onto one property. The getter
            // then picks the value for this book's language. Other names are ignored.
            switch (e.PropertyName)
            {
                case "UrduTextFont":
                case "ArabicTextFont":
                case "EnglishTextFont":
                    InternalPropertyChanged("TextFont");
                    break;

                case "UrduTextFontSize":
                case "ArabicTextFontSize":
                case "EnglishTextFontSize":
                    InternalPropertyChanged("TextFontSize");
                    break;

                case "UrduTextColor":
                case "ArabicTextColor":
                case "EnglishTextColor":
                    InternalPropertyChanged("TextColorBrush");
                    break;

                case "UrduTextBackground":
                case "ArabicTextBackground":
                case "EnglishTextBackground":
                    InternalPropertyChanged("TextBackgroundBrush");
                    break;
            }
        }

        public FontFamily TextFont
        {
            get
            {
                // The language code is compared case-insensitively. Null, empty or unknown codes
                // fall back to the application-wide font.
                if (!string.IsNullOrEmpty(book.Language))
                {
                    switch (book.Language.ToUpper())
                    {
                        case "EN":
                            return ApplicationProperties.Instance.EnglishFamilyFont;
                        case "UR":
                            return ApplicationProperties.Instance.UrduFamilyFont;
                        case "AR":
                            return ApplicationProperties.Instance.ArabicFamilyFont;
                    }
                }

                return ApplicationProperties.Instance.AppFamilyFont;
            }
        }

        public int TextFontSize
        {
            get
            {
                // The same fallback applies as for TextFont: anything but EN, UR or AR gets the
                // application font size.
                if (!string.IsNullOrEmpty(book.Language))
                {
                    switch (book.Language.ToUpper())
                    {
                        case "EN":
                            return ApplicationProperties.Instance.EnglishTextFontSize;
                        case "UR":
                            return ApplicationProperties.Instance.UrduTextFontSize;
                        case "AR":
                            return ApplicationProperties.Instance.ArabicTextFontSize;
                    }
                }

                //default 
                return ApplicationProperties.Instance.AppFontSize;
            }
        }

        public Brush TextColorBrush
        {
            get
            {
                // Unlike TextFont and TextFontSize, this falls back to a fixed brush rather than
                // an application setting, and a new brush is made on each read.
                if (!string.IsNullOrEmpty(book.Language))
                {
                    switch (book.Language.ToUpper())
                    {
                        case "EN":
                            return ApplicationProperties.Instance.EnglishTextColorBrush;
                        case "UR":
                            return ApplicationProperties.Instance.UrduTextColorBrush;
                        case "AR":
                            return ApplicationProperties.Instance.ArabicTextColorBrush;
                    }
                }

                // This is the default for books with no recognised language.
                return new SolidColorBrush(Colors.Black);
            }
        }

        public Brush TextBackgroundBrush
        {
            get
            {
                if (!string.IsNullOrEmpty(book.Language))
                {
                    switch (book.Language.ToUpper())
                    {
                        case "EN":
                            return ApplicationProperties.Instance.EnglishTextBackgroundBrush;
                        case "UR":
                            return ApplicationProperties.Instance.UrduTextBackgroundBrush;
                        case "AR":
                            return ApplicationProperties.Instance.ArabicTextBackgroundBrush;
                    }
                }

                // Light yellow is the background, for example, of a book whose Language is "FR" or
                // empty.
                return new SolidColorBrush(Colors.LightYellow);
            }
        }
        #endregion

        #region INotifyPropertyChanged impl
        /// <summary>
        /// The four style property names are the only ones this class raises.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void InternalPropertyChanged(string propertyName)
        {
            // With no handler attached nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged impl

        #region Methods

        #region MJNavigate impl

        /// <summary>
        /// Pages are 1-based: FirstPage sets 1 and LastPage sets PageCount.
        /// </summary>
        public void FirstPage()
        {
            this.CurrentPage = 1;
        }

        /// <summary>
        /// No bounds check is made here; MainWindow's PreviousPage_CanExecute disables the command
        /// on page 1, so it does not take the page to 0.
        /// </summary>
        public void PreviousPage()
        {
            this.CurrentPage--;
        }
        /// <summary>
        /// MainWindow's NextPage_CanExecute disables the command once CurrentPage reaches
        /// PageCount.
        /// </summary>
        public void NextPage()
        {
            this.CurrentPage++;
        }

        public void LastPage()
        {
            // For a 350-page book this sets page 350.
            this.CurrentPage = book.PageCount;
        }

        public int PageCount
        {
            get
            {
                // The count is read from the book on each access, so it follows any change to the
                // book's PageCount.
                return this.book.PageCount;
            }
        }
        #endregion MJNavigate impl

        /// <summary>
        /// The base viewer has no notes. BookViewer overrides both members to read them from the
        /// database.
        /// </summary>
        public virtual Note Note
        {
            get { return null; }
        }

        /// <summary>
        /// Callers must allow for null, which this base always returns.
        /// </summary>
        public virtual string Notes
        {
            get { return null; }
        }
        #endregion Methods
    }
}
