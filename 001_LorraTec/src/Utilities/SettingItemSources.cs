using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace LorraTec.Utilities
{
    /// <summary>
    /// The languages, by the names MaktabaUtil switches on.
    /// </summary>
    public class LanguageItemSource : IItemsSource
    {
        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            items.Add("English");
            items.Add("اردو");
            items.Add("العربية");
            return items;
        }
    }

    /// <summary>
    /// The fonts named in Fonts.xml.
    /// </summary>
    public class FontsItemSource : IItemsSource
    {
        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            foreach (string font in ApplicationProperties.Instance.FontNames)
            {
                items.Add(font);
            }
            return items;
        }
    }

    public class FontSizeItemsSource : IItemsSource
    {
        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            for (int size = 8; size <= 72; size++)
            {
                items.Add(size);
            }
            return items;
        }
    }

    /// <summary>
    /// The book viewers; OpenBook switches on these names.
    /// </summary>
    public class BookViewerItemSource : IItemsSource
    {
        public const string PDFViewer = "PDF Viewer";
        public const string UnicodeViewer = "Unicode Viewer";

        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            items.Add(PDFViewer);
            items.Add(UnicodeViewer);
            return items;
        }
    }

    /// <summary>
    /// Where a PDF is shown: inside the program, or in the system's program for PDF files.
    /// </summary>
    public class PDFViewerItemSource : IItemsSource
    {
        public const string InternalViewer = "Internal Viewer";
        public const string ExternalViewer = "External Viewer";

        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            items.Add(InternalViewer);
            items.Add(ExternalViewer);
            return items;
        }
    }

    /// <summary>
    /// On and off, stored as DefaultProperties stores LiveUpdate.
    /// </summary>
    public class BooleanItemSource : IItemsSource
    {
        public ItemCollection GetValues()
        {
            ItemCollection items = new ItemCollection();
            items.Add("Enable");
            items.Add("Disable");
            return items;
        }
    }
}
