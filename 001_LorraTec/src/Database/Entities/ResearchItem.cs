/*
 * A page range from one book that belongs to a research, with flags for exporting it as MJ or PDF
 * pages, and change notifications for bound views. The book is read by MJBN through BookDAO on
 * first access and cached, and BookName and BookPageCount read through it. The integer ExportMJ
 * and ExportPDF values back boolean wrappers, and changing an existing Title writes the item back
 * through ResearchItemDAO.
 */
using System;
using System.ComponentModel;
using LorraTec.Database.DAO;

namespace LorraTec.Database.Entities
{
    public class ResearchItem : INotifyPropertyChanged, ICloneable
    {
        ResearchItemDAO researchItemsDAO;
        BookDAO bookDAO;
        Book book;
        public ResearchItem()
        {
            researchItemsDAO = new ResearchItemDAO();
            bookDAO = new BookDAO();
        }
        public long ResearchItemID { get; set; }
        public long ResearchID { get; set; }

        public string MJBN { get; set; }
        public Book Book
        {
            get
            {
                if (book == null)
                {
                    book = bookDAO.Read(MJBN);
                }
                return book;
            }
        }

        public int BookPageCount
        {
            get { return Book.PageCount; }
        }

        public string BookName
        {
            get { return Book.Name; }
        }

        int startPage;
        public int StartPage
        {
            get { return startPage; }
            set
            {
                startPage = value;
                OnPropertyChanged("StartPage");
            }
        }

        int endPage;
        public int EndPage
        {
            get { return endPage; }
            set
            {
                endPage = value;
                OnPropertyChanged("EndPage");
            }
        }

        public int SortKey { get; set; }

        public int ExportPDF { get; set; }
        public int ExportMJ { get; set; }
        /// <summary>
        /// A stored 1 reads as true and any other value as false; setting writes 1 or 0, and the
        /// notification uses the wrapper's name, not the integer property's.
        /// </summary>
        public bool ExportPDFPages
        {
            get { return ExportPDF == 1; }
            set
            {
                ExportPDF = value ? 1 : 0;
                OnPropertyChanged("ExportPDFPages");
            }
        }

        public bool ExportMJPages
        {
            get { return ExportMJ == 1; }
            set
            {
                ExportMJ = value ? 1 : 0;
                OnPropertyChanged("ExportMJPages");
            }
        }
        string title;
        public string Title
        {
            get { return title; }
            // The first assignment, while title is still null, only stores the value; later ones
            // also save the item. Setting null on an existing title is saved too, and after that
            // the next assignment counts as the first again.
            set 
            {
                if (title != null)
                {
                    // The field is assigned before Update so that the saved row carries the new
                    // title.
                    title = value;
                    researchItemsDAO.Update(this);
                }
                title = value;
                OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// The clone gets no ResearchItemID or SortKey. Title is set on a fresh object whose title
        /// is still null, so cloning never triggers a database update.
        /// </summary>
        public object Clone()
        {
            ResearchItem item = new ResearchItem();
            item.ExportPDFPages = ExportPDFPages;
            item.ExportMJPages = ExportMJPages;
            item.ResearchID = ResearchID;
            item.Title = Title;
            item.StartPage = StartPage;
            item.EndPage = EndPage;
            item.MJBN = MJBN;
            return item;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
