// Stand-in for the AvalonDock library, written for LorraTec: only the members LorraTec calls.
// A document is a plain tab page that lives in an ordinary TabControl.

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>
    /// A closable document shown as one tab of a <see cref="TabControl"/>.
    /// </summary>
    public class DocumentContent : TabItem
    {
        /// <summary>Identifies the <see cref="Title"/> dependency property.</summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(DocumentContent),
                new PropertyMetadata(null, OnTitleChanged));

        /// <summary>
        /// The text shown on the document's tab.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DocumentContent)d).Header = e.NewValue;
        }

        /// <summary>
        /// Called before the document closes. Set <see cref="CancelEventArgs.Cancel"/> to keep it open.
        /// </summary>
        /// <param name="e">Arguments that allow the close to be cancelled.</param>
        protected virtual void OnClosing(CancelEventArgs e)
        {
        }

        /// <summary>
        /// Closes the document: runs <see cref="OnClosing"/> and, unless cancelled, removes
        /// this tab from the TabControl that holds it.
        /// </summary>
        public void Close()
        {
            var e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel)
            {
                return;
            }

            var owner = ItemsControl.ItemsControlFromItemContainer(this) ?? Parent as ItemsControl;
            if (owner != null && owner.Items.Contains(this))
            {
                owner.Items.Remove(this);
            }
        }
    }
}
