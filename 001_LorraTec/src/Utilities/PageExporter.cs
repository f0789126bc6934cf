using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;

namespace LorraTec.Utilities
{
    /// <summary>
    /// Writes pages of books out of the program: their text into one RTF document (saved as .doc)
    /// and their PDF pages as JPG images into one zip. The export of a book's pages and the export
    /// of a research both go through it.
    /// </summary>
    public static class PageExporter
    {
        /// <summary>
        /// Writes the text of every page of the ranges, without tags, into one RTF document: each
        /// page's note after it when exportNotes, and a page break between pages when startNewPage.
        /// </summary>
        public static void ExportRTF(string file, IEnumerable<(Book Book, int StartPage, int EndPage)> ranges, bool exportNotes, bool startNewPage)
        {
            NoteDAO noteDAO = new NoteDAO();
            StringBuilder rtf = new StringBuilder();
            // f0 Urdu, f1 Arabic, f2 English, as the book's language picks.
            rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl");
            rtf.Append(@"{\f0\fnil\fcharset178 ").Append(ToRtf(ApplicationProperties.Instance.UrduFamilyFont.Source)).Append(";}");
            rtf.Append(@"{\f1\fnil\fcharset178 ").Append(ToRtf(ApplicationProperties.Instance.ArabicFamilyFont.Source)).Append(";}");
            rtf.Append(@"{\f2\fnil\fcharset0 ").Append(ToRtf(ApplicationProperties.Instance.EnglishFamilyFont.Source)).Append(";}}");

            bool firstPage = true;
            foreach (var range in ranges)
            {
                string language = string.IsNullOrEmpty(range.Book.Language) ? "" : range.Book.Language.ToUpper();
                string paragraph;
                switch (language)
                {
                    case "EN":
                        paragraph = string.Format(@"\pard\ltrpar\ql\f2\fs{0} ", ApplicationProperties.Instance.EnglishTextFontSize * 2);
                        break;
                    case "AR":
                        paragraph = string.Format(@"\pard\rtlpar\qr\f1\fs{0} ", ApplicationProperties.Instance.ArabicTextFontSize * 2);
                        break;
                    default:
                        paragraph = string.Format(@"\pard\rtlpar\qr\f0\fs{0} ", ApplicationProperties.Instance.UrduTextFontSize * 2);
                        break;
                }

                for (int page = range.StartPage; page <= range.EndPage; page++)
                {
                    string content = range.Book[page];
                    if (content == null)
                        continue;

                    if (!firstPage)
                        rtf.Append(startNewPage ? @"\page" : @"\par");
                    firstPage = false;

                    rtf.Append("{").Append(paragraph).Append(ToRtf(MaktabaUtil.StripTagsCharArray(content))).Append(@"\par}");
                    if (exportNotes)
                    {
                        Note note = noteDAO.Read(range.Book, page);
                        if (note != null && !string.IsNullOrEmpty(note.Notes))
                            rtf.Append("{").Append(paragraph).Append(@"\i ").Append(ToRtf(note.Notes)).Append(@"\par}");
                    }
                }
            }
            rtf.Append("}");
            File.WriteAllText(file, rtf.ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// Puts the image of every PDF page of the ranges (MaktabaUtil.ExportPage) into one zip. A
        /// book without its PDF adds nothing.
        /// </summary>
        public static void ExportPDFPages(string file, IEnumerable<(Book Book, int StartPage, int EndPage)> ranges)
        {
            using (ZipFile zip = new ZipFile())
            {
                foreach (var range in ranges)
                {
                    for (int page = range.StartPage; page <= range.EndPage; page++)
                    {
                        string image = MaktabaUtil.ExportPage(range.Book, page);
                        if (!string.IsNullOrEmpty(image) && !zip.ContainsEntry(Path.GetFileName(image)))
                            zip.AddFile(image, "");
                    }
                }
                zip.Save(file);
            }
        }

        /// <summary>
        /// Escapes text for RTF: the control characters \ { } are escaped, a line break becomes
        /// \par, and every character beyond ASCII becomes \uN? with N its signed 16-bit code.
        /// </summary>
        public static string ToRtf(string text)
        {
            StringBuilder rtf = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append(@"\par ");
                else if (c == '\r')
                    continue;
                else if (c > 127)
                    rtf.Append(@"\u").Append((short)c).Append('?');
                else
                    rtf.Append(c);
            }
            return rtf.ToString();
        }
    }
}
