/*
 * Base document pane that holds a book, a page index and a reference to the main window, and turns
 * raw page text into a FlowDocument. FormatPage removes Ihrab when ApplicationProperties.ShowIhrab
 * is off, splits the text around the recognized tags, and styles each tagged span with its tag's
 * font, size and color.
 */
using System;
using System.Windows;
using AvalonDock;
using LorraTec.Database.Entities;
using LorraTec.Utilities;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace LorraTec.Dockables
{
    public class Viewer : DocumentContent
    {
        #region Class variables
        protected MainWindow mainWindow;
        protected Book book;
        protected int currentPage;
        #endregion

        #region Private methods
        protected FlowDocument FormatPage(string data)
        {
            FlowDocument doc = new FlowDocument();
            Paragraph para = new Paragraph();
            string tag = "";

            if (!ApplicationProperties.ShowIhrab)
            {
                data = MaktabaUtil.RemoveIhrab(data);
            }

            // Because the pattern has capture groups, Split keeps the tag name and inner text in
            // the result: for a tag T, "a<T>b</T>c" gives a, T, b, c.
            string[] blocks = Regex.Split(data, "<(" + MaktabaUtil.CombinedTags + ")\\b[^>]*>(.*?)</\\1>", RegexOptions.Singleline);

            foreach (string block in blocks)
            {
                // A tag name is held rather than shown, so the block after it gets the tag's
                // styling.
                if (MaktabaUtil.IsTag(block))
                {
                    tag = block;
                    continue;
                }
                if (string.IsNullOrEmpty(tag))
                {
                    para.Inlines.Add(new Run(block));
                }
                else
                {
                    para.Inlines.Add(new Run(block)
                    {
                        FontFamily = MaktabaUtil.GetTagFont(tag),
                        FontSize = MaktabaUtil.GetTagFontSize(tag),
                        Foreground = MaktabaUtil.GetTagTextColor(tag),
                    });
                    // Clearing the tag limits the styling to that one block, so later text falls
                    // back to a plain Run.
                    tag = "";
                }
            }
            doc.Blocks.Add(para);

            return doc;
        }
        #endregion

        #region API
        #region Properties
        public Book Book
        {
            get { return book; }
            set { book = value; }
        }

        /// <summary>
        /// Virtual, so derived viewers can override how a page change is handled.
        /// </summary>
        public virtual int CurrentPage
        {
            get { return currentPage; }
            set { currentPage = value; }
        }
        #endregion
        #endregion

    }
}
