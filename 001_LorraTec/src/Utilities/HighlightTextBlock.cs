using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Enums;

namespace LorraTec.Utilities
{
    /// <summary>
    /// TextBlock that rebuilds its Inlines as a short search-result excerpt whenever Text,
    /// HighlightPhrase, HighlightBrush or IsCaseSensitive changes.
    /// </summary>
    public class HighlightTextBlock : TextBlock
    {
        #region Dependency property

        /// <summary>
        /// Define text property of the HighlightTextBlock control.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
                    DependencyProperty.Register(
                        "Text",
                        typeof(string),
                        typeof(HighlightTextBlock),
                        new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender,
                            UpdateHighlighting)
                    );

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Define highlighted text property of the HighlightTextBlock control.
        /// </summary>
        public static readonly DependencyProperty HighlightPhraseProperty =
                    DependencyProperty.Register(
                        "HighlightPhrase",
                        typeof(SearchOptions),
                        typeof(HighlightTextBlock),
                        new FrameworkPropertyMetadata(new SearchOptions(), FrameworkPropertyMetadataOptions.AffectsRender,
                            UpdateHighlighting)
                    );

        /// <summary>
        /// Define highlighted text property of the HighlightTextBlock control.
        /// </summary>
        public SearchOptions HighlightPhrase
        {
            get { return (SearchOptions)GetValue(HighlightPhraseProperty); }
            set { SetValue(HighlightPhraseProperty, value); }
        }

        /// <summary>
        /// Define highlight brush property of the HighlightTextBlock control.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register(
                "HighlightBrush",
                typeof(Brush),
                typeof(HighlightTextBlock),
                new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender,
                    UpdateHighlighting)
                );

        /// <summary>
        /// Define highlight brush property of the HighlightTextBlock control.
        /// </summary>
        public Brush HighlightBrush
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        /// <summary>
        /// Define case sensitive property of the HighlightTextBlock control.
        /// </summary>
        public static readonly DependencyProperty IsCaseSensitiveProperty =
            DependencyProperty.Register(
                "IsCaseSensitive",
                typeof(bool),
                typeof(HighlightTextBlock),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender,
                    UpdateHighlighting)
                );

        /// <summary>
        /// Define case sensitive property of the HighlightTextBlock control.
        /// </summary>
        public bool IsCaseSensitive
        {
            get { return (bool)GetValue(IsCaseSensitiveProperty); }
            set { SetValue(IsCaseSensitiveProperty, value); }
        }

        private static void UpdateHighlighting(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is only registered on HighlightTextBlock properties, so d is always
            // this type here.
            ApplyHighlight(d as HighlightTextBlock);
        }

        #endregion

        #region The core logical function which applies highlight

        /// <summary>
        /// Apply highlight.
        /// </summary>
        /// <param name="tb">The HighlightTextBlock to which to apply highlight.</param>
        private static void ApplyHighlight(HighlightTextBlock tb)
        {
            SearchOptions highlight = tb.HighlightPhrase;
            // With no options or no search text, the earlier Inlines are left as they were.
            if (highlight == null || highlight.SearchText == null)
                return;

            // Tags are stripped first so every index and word below refers to the plain text.
            string buffer = MaktabaUtil.StripTagsCharArray(tb.Text);
            StringComparison comparison = tb.IsCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            // The excerpt is built around the first occurrence only, with up to 30 characters
            // before it and 100 after.
            if (highlight.SearchMatch == SearchMatch.FullMatch)
            {

                tb.Inlines.Clear();
                int len = buffer.Length;
                int highlightLen = highlight.SearchText.Length;
                int foundIndex = buffer.IndexOf(highlight.SearchText, comparison);
                if (foundIndex >= 0)
                {
                    if (foundIndex > 0)
                    {
                        // For example, with foundIndex = 50, start = 20 and the prefix is
                        // Substring(20, 29): characters 20 to 48, so the character just before the
                        // match is left out. When foundIndex < 30 the excerpt starts at 0 with no
                        // leading "...".
                        int start = Math.Max(0, foundIndex - 30);
                        if (start > 0)
                        {
                            tb.Inlines.Add(new Run(string.Format("...{0} ", buffer.Substring(start, foundIndex - start - 1))));
                        }
                        else
                        {
                            tb.Inlines.Add(new Run(string.Format("{0} ", buffer.Substring(start, foundIndex - start - 1))));
                        }
                    }
                    // The highlighted run shows the matched text, followed by a space, on the
                    // SearchTextBackground color from ApplicationProperties.
                    tb.Inlines.Add(new Run(string.Format("{0} ", buffer.Substring(foundIndex, highlightLen))) { Background = new SolidColorBrush(ApplicationProperties.Instance.SearchTextBackground) });
                    // For example, len = 500, foundIndex = 50 and highlightLen = 5 leave 445
                    // characters, so this takes 100 and adds "...".
                    int after = Math.Min(100, len - foundIndex - highlightLen);
                    if (after == 100)
                    {
                        tb.Inlines.Add(new Run(string.Format("{0}...", buffer.Substring(foundIndex + highlightLen, after))));
                    }
                    else
                    {
                        tb.Inlines.Add(new Run(string.Format("{0} ", buffer.Substring(foundIndex + highlightLen, after))));
                    }
                }
                else
                {
                    // No occurrence: show the first 200 characters without highlight.
                    tb.Inlines.Add(new Run(string.Format("{0} ", buffer.Substring(0, Math.Min(200, len)))));
                }
            }
            else
            {
                // Empty entries are removed because Contains("") is true, and an empty word would
                // highlight every word.
                string[] words = highlight.SearchText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                tb.Inlines.Clear();

                string[] buffers = buffer.Split(' ');

                bool firstTry = true;
                int count = 1;
                // Walk words from the text and add them one by one to TextBlock.
                // If a word contains one of the searched words then we add
                // it as highlighted.
                for (int i = 0; i < buffers.Length; i++)
                {
                    bool foundMatch = false;
                    for (int j = 0; j < words.Length; j++)
                    {
                        // This is an ordinal substring test, so a search word also highlights
                        // longer words that contain it.
                        if (buffers[i].IndexOf(words[j], comparison) >= 0)
                        {
                            foundMatch = true;
                            firstTry = true;
                            break;
                        }
                    }
                    if (foundMatch)
                    {
                        tb.Inlines.Add(new Run(string.Format("{0} ", buffers[i])) { Background = new SolidColorBrush(ApplicationProperties.Instance.SearchTextBackground) });
                        count++;
                    }
                    else if (firstTry)
                    {
                        tb.Inlines.Add(new Run(string.Format("{0} ", buffers[i])));
                        count++;
                    }

                    // count starts at 1, so the loop stops after 100 words have been added.
                    if (count > 100)
                    {
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
