/*
 * A library book entity that mixes stored fields with lookups made through its own BookDAO,
 * AuthorDAO and CategoryDAO. Category and PageCount are loaded on first use and then cached.
 * Author is read from the database on every get. Thumbnail exports the book's thumbnail and then
 * loads that file or a fallback image. The indexer, Exists and Search all pass the book itself to
 * BookDAO.
 */
using LorraTec.Database.DAO;
using LorraTec.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace LorraTec.Database.Entities
{
	public class Book : LibraryItem
	{
		BookDAO bookDAO;
		AuthorDAO authorDAO;
		CategoryDAO categoryDAO;
		Category category;
		string authorName;
		int pageCount = -1;

		public Book()
		{
			// AuthorID starts at 1 until loaded data sets it.
			AuthorID = 1;
			bookDAO = new BookDAO();
			authorDAO = new AuthorDAO();
			categoryDAO = new CategoryDAO();
		}

        public string MJBN { get; set; }

        public long Version { get; set; }

		public Category Category
		{
			get
			{
				// Once loaded, the category is kept, so a later change to CategoryID does not
				// reload it.
				if (category == null)
					category = categoryDAO.Read(CategoryID);

				return category;
			}
		}

        public override int SortKey { get; set; }

        public string PDF { get; set; }

		public string Author
		{
			get
			{
				// A missing author row makes Read return null, so .Name then throws
				// NullReferenceException. The value given to the setter goes into authorName,
				// which this getter never reads.
				return authorDAO.Read(AuthorID).Name;
			}
			set
			{
				this.authorName = value;
			}
		}

        public long AuthorID { get; set; }

		public string Info { get; set; }

		public string this[int Page]
		{
			get
			{
				return bookDAO.ReadPage(this, Page);
			}
		}

		public int PageCount
		{
			get
			{
				// -1 means the count has not been loaded. A real count of 0 stays cached, and
				// setting a negative value forces a reload on the next get.
				if (pageCount < 0)
				{
					pageCount = bookDAO.GetPageCount(this);
				}
				return pageCount;
			}
			set
			{
				pageCount = value;
			}
		}

        public string Language { get; set; }

        public BitmapImage Thumbnail
        {
            get
            {
                // The export runs on every get, before the file is checked.
                MaktabaUtil.ExportThumb(this);

                var source = new BitmapImage();
                source.BeginInit();

                // The thumbnail path is AppFolder\Thumbnails\{MJBN}.jpg. When that file is absent,
                // a relative fallback image is used.
                var Filename = string.Format(ApplicationProperties.Instance.AppFolder + @"\Thumbnails\{0}.jpg", MJBN);
                if (File.Exists(Filename))
                    source.UriSource = new Uri(Filename, UriKind.RelativeOrAbsolute);
                else
                    source.UriSource = new Uri(@"..\Images\NOT_FOUND.jpg", UriKind.Relative);

                source.EndInit();

                return source;
            }
        }

        public override void Save()
        {
            bookDAO.Update(this);
        }

		public bool Exists()
		{
			// The book counts as present when page 1 can be read.
			return bookDAO.ReadPage(this, 1) != null;
		}

		public IList<SearchResult> Search(SearchOptions searchOptions)
		{
			return bookDAO.Search(this, searchOptions);
		}

        public override ObservableCollection<LibraryItem> Items
        {
            // A book has no children, so each get returns a new empty collection.
            get { return new ObservableCollection<LibraryItem>(); }
        }
    }
}
