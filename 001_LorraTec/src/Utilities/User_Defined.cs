/*
 * Indexes book pages in Lucene and searches them. LuceneIndexer.CreateIndex uses a writer from
 * CreateIndexWriter to replace a book's pages, keyed by the numeric MJBN field, with documents
 * read from that book's own database. GeneralSearch turns SearchOptions into a classic query
 * string, adds an MJBN range scope from the search set, and passes it to ExecuteSearch.
 * CustomQueryParser turns those MJBN ranges into numeric ranges. The rest are small holders, a
 * static clipboard, and an upward WPF tree walk.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data;
using System.Windows.Media;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Lucene.Net.Index;
using Lucene.Net.Util;
using Lucene.Net.Search;
using Lucene.Net.Documents;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Store;
using Lucene.Net.QueryParsers.Classic;
using Dapper;
using LorraTec.Database;
using LorraTec.Database.Entities;

namespace LorraTec.Utilities
{
    public class LuceneIndexer
    {       
        /// <summary>
        /// Changes go only through the caller's writer and nothing is committed here. A non-numeric
        /// MJBN makes long.Parse throw before any delete is queued.
        /// </summary>
        public void CreateIndex(LorraTec.Database.Entities.Book book, IndexWriter indexWriter)
        {
            //
            // Remove book's pages from the index. MJBN is indexed as a numeric long, so a term
            // query on its text would match nothing; a one-value numeric range matches it.
            //
            var mjbn = long.Parse(book.MJBN);
            var query = NumericRangeQuery.NewInt64Range("MJBN", mjbn, mjbn, true, true);
            indexWriter.DeleteDocuments(query);

            //
            // Index the book
            //
            using (var connection = DBHelper.BookConnection(book.MJBN))
            {
                connection.Open();
                // MJBN and BookName come in as parameters selected as constant columns, so every
                // BookPage row carries its book's identity next to the content and pageno read
                // from the contents table.
                var bookPages = connection.Query<BookPage>("select content, pageno, @MJBN as MJBN, @BookName as BookName from contents", new { MJBN = book.MJBN, BookName = book.Name }).ToList();

                foreach (var bookPage in bookPages)
                {
                    var doc = new Document();
                    // These field instances are shared by the page's document and by its filtered
                    // copy below.
                    var pageField = new Int32Field("page", bookPage.PageNo, Field.Store.YES);
                    // MJBN is indexed as a numeric long so the NumericRangeQuery.NewInt64Range
                    // built in CustomQueryParser matches it. Changing its type breaks book-scoped
                    // searches.
                    var mjbnField = new Int64Field("MJBN", bookPage.MJBN, Field.Store.YES);
                    doc.Add(pageField);
                    doc.Add(mjbnField);
                    var pageContent = bookPage.Content;
                    doc.Add(new Field("text", pageContent, Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                    doc.Add(new Field("bookname", bookPage.BookName, Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                    indexWriter.AddDocument(doc);

                    // create document without ihrab
                    var filtered = MaktabaUtil.RemoveIhrab(pageContent);
                    // A page gets a second document only when RemoveIhrab changes its text. If
                    // both versions match a query, the same page and book can appear twice in the
                    // results.
                    if (!pageContent.Equals(filtered))
                    {
                        var filteredDoc = new Document();
                        filteredDoc.Add(pageField);
                        filteredDoc.Add(mjbnField);
                        filteredDoc.Add(new Field("text", filtered, Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                        filteredDoc.Add(new Field("bookname", bookPage.BookName, Field.Store.YES, Field.Index.ANALYZED, Field.TermVector.YES));
                        indexWriter.AddDocument(filteredDoc);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a query string for the classic parser. For example, AllWords with "a  b c" splits
        /// to three words, because empty entries are dropped, and gives "text:a AND text:b AND
        /// text:c". Empty or all-space text leaves no words, and reading the last word then throws.
        /// The search text is not escaped, so parser syntax in it is read as syntax.
        /// </summary>
        public List<SearchResult> GeneralSearch(SearchOptions searchOptions)
        {
            var q = new StringBuilder();

            if (searchOptions.SearchMatch == LorraTec.Enums.SearchMatch.AnyWord)
            {
                // The brackets search every word in text, e.g. "text:(a b)".
                q.Append("text:(" + searchOptions.SearchText + ")");
            }
            // Words in order are searched as all words: the query has no clause for their order.
            else if (searchOptions.SearchMatch == LorraTec.Enums.SearchMatch.AllWords ||
                     searchOptions.SearchMatch == LorraTec.Enums.SearchMatch.OrderMatch)
            {
                var splittedWords = searchOptions.SearchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splittedWords.Length - 1; i++)
                {
                    q.Append("text:" + splittedWords[i] + " AND ");
                }
                q.Append("text:" + splittedWords[splittedWords.Length - 1]);
            }
            else if (searchOptions.SearchMatch == LorraTec.Enums.SearchMatch.FullMatch)
            {
                q.Append("text:\"" + searchOptions.SearchText + "\"");
            }

            // An empty search set adds nothing, so every book is searched. Otherwise the scope
            // joins by AND, e.g. "text:(a b) AND (MJBN:[3 TO 5])".
            q.Append(GetSearchScope(searchOptions.SearchSet));

            return ExecuteSearch(q.ToString(), searchOptions, ApplicationProperties.Instance.MaxSearchResults);
        }

        /// <summary>
        /// MJBNs are sorted as strings, then merged into runs. With 3, 4, 5 and 9 the result is "
        /// AND (MJBN:[3 TO 5] OR MJBN:[9 TO 9])".
        /// </summary>
        string GetSearchScope(LorraTec.Database.Entities.SearchSet searchSet)
        {
            var searchSetBooks = searchSet.Items.OrderBy(b => b.MJBN).ToList();
            var searchMJBNs = GetRangesForSortedList(searchSetBooks).ToList();

            if (searchMJBNs.Count > 0)
            {
                var searchScope = new StringBuilder();
                searchScope.Append(" AND (");

                for (int i = 0; i < searchMJBNs.Count; i++)
                {
                    var item = searchMJBNs[i];
                    searchScope.Append(string.Format("MJBN:[{0} TO {1}]", item.Begin, item.End));
                    if (i < searchMJBNs.Count - 1)
                        searchScope.Append(" OR ");
                }

                searchScope.Append(")");
                return searchScope.ToString();
            }

            return "";
        }

        /// <summary>
        /// Checking the folder first means FSDirectory is opened only on a folder that exists. The
        /// answer then rests on whether Lucene finds an index there.
        /// </summary>
        public static bool IndexExists()
        {
            if (!System.IO.Directory.Exists(ApplicationProperties.Instance.IndexFolder))
                return false;
            using (Lucene.Net.Store.Directory directory = FSDirectory.Open(ApplicationProperties.Instance.IndexFolder))
                return DirectoryReader.IndexExists(directory);
        }

        /// <summary>
        /// The parser's default field is empty, so only field-qualified terms, as GeneralSearch
        /// builds them, aim at indexed fields. The collector keeps at most numberOfResults hits
        /// with the best scores first. The reader and directory are opened per call and disposed at
        /// the end.
        /// </summary>
        public List<SearchResult> ExecuteSearch(string searchQuery, SearchOptions searchOptions, int numberOfResults)
        {
            Lucene.Net.Store.Directory directory = FSDirectory.Open(ApplicationProperties.Instance.IndexFolder);
            StandardAnalyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);

            var parser = new CustomQueryParser(LuceneVersion.LUCENE_48, "", analyzer);

            var q = parser.Parse(searchQuery);

            IndexReader reader = DirectoryReader.Open(directory);
            IndexSearcher searcher = new IndexSearcher(reader);
            TopScoreDocCollector collector = TopScoreDocCollector.Create(numberOfResults, false);
            
            searcher.Search(q, collector);
            ScoreDoc[] docs = collector.GetTopDocs().ScoreDocs;

            var searchResults = new List<SearchResult>();

            for (int i = 0; i < docs.Length; ++i)
            {
                int docId = docs[i].Doc;
                Document d = searcher.Doc(docId);
                SearchResult result = new SearchResult();
                // Only the exact Environment.NewLine sequence becomes a space, so page text is
                // shown on one line where it uses that sequence.
                result.Content = d.Get("text").Replace(System.Environment.NewLine, " ");
                result.PageNo = Convert.ToInt32(d.Get("page"));
                result.BookName = d.Get("bookname");
                // MJBN is returned as its stored value, read as text.
                result.MJBN = d.Get("MJBN");
                result.SearchOptions = searchOptions;
                searchResults.Add(result);
            }

            reader.Dispose();
            directory.Dispose();
            return searchResults;
        }

        /// <summary>
        /// Creates the index folder if needed, so the first indexing run can start with no folder.
        /// </summary>
        public IndexWriter CreateIndexWriter()
        {
            if (!System.IO.Directory.Exists(ApplicationProperties.Instance.IndexFolder))
            {
                System.IO.Directory.CreateDirectory(ApplicationProperties.Instance.IndexFolder);
            }

            Lucene.Net.Store.Directory directory = FSDirectory.Open(ApplicationProperties.Instance.IndexFolder);

            StandardAnalyzer analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            // The config sets no token cap on a field, so long pages are indexed in full, and its
            // CREATE_OR_APPEND mode adds to an existing index or creates a new one. The caller owns
            // the writer and must dispose it.
            return new IndexWriter(directory, new IndexWriterConfig(LuceneVersion.LUCENE_48, analyzer));
        }

        /// <summary>
        /// Lazily yields runs of consecutive MJBNs, comparing the next MJBN as text with End + 1.
        /// With the string-sorted list "10", "9", the items do not merge, giving [10..10] and
        /// [9..9]. A duplicate or non-numeric value also starts a new run. Each value still falls
        /// in exactly one run, so the scope covers the same books.
        /// </summary>
        private IEnumerable<Range> GetRangesForSortedList(IList<Book> sortedList)
        {
            if (sortedList.Count < 1) yield break;
            var firstElement = sortedList.First();
            var range = new Range { Begin = firstElement.MJBN, End = firstElement.MJBN };
            // The first element already seeded the range, so only the rest are compared.
            foreach (var item in sortedList.Skip(1))
            {
                long end;
                if (long.TryParse(range.End, out end) && item.MJBN == (end + 1).ToString())
                {
                    range.End = item.MJBN;
                }
                else
                {
                    // The finished range is yielded before range points to a new object, so later
                    // edits never change a range already returned.
                    yield return range;
                    range = new Range { Begin = item.MJBN, End = item.MJBN };
                }
            }
            yield return range;
        }
    }

    public class CustomQueryParser : QueryParser
    {
        public CustomQueryParser(LuceneVersion matchVersion, string f, Analyzer a)
            : base(matchVersion, f, a)
        {
        }

        /// <summary>
        /// A plain text range over MJBN would not match the numeric terms, so MJBN ranges become
        /// numeric long ranges. Both ends are always inclusive, whatever startInclusive and
        /// endInclusive the parser passes, and long.Parse throws on a non-numeric bound. Other
        /// fields get the parser's own term range.
        /// </summary>
        protected override Query GetRangeQuery(string field, string part1, string part2, bool startInclusive, bool endInclusive)
        {
            if ("MJBN".Equals(field))
            {
                return NumericRangeQuery.NewInt64Range(field, long.Parse(part1), long.Parse(part2), true, true);
            }

            return base.GetRangeQuery(field, part1, part2, startInclusive, endInclusive);
        }
    }

    /// <summary>
    /// Inclusive MJBN bounds, kept as text because they are written straight into the query string.
    /// </summary>
    public class Range
    {
        public string Begin { get; set; }

        public string End { get; set; }
    }

    /// <summary>
    /// A font's Name paired with its Face.
    /// </summary>
    public class MaktabaFont
    {
        public string Name { get; set; }
        public string Face { get; set; }
    }

    /// <summary>
    /// Process-wide static state, not the system clipboard: every caller reads and overwrites the
    /// same Action and Data.
    /// </summary>
    public class MyClipboard
    {
        public static LorraTec.Enums.ClipboardAction Action { get; set; }
        public static Object Data { get; set; }
    }

    public static class MyVisualTreeHelper
    {
        /// <summary>
        /// Default predicate, so the one-argument FindParent returns the nearest ancestor of type
        /// T.
        /// </summary>
        private static bool AlwaysTrue<T>(T obj) { return true; }

        /// <summary>
        /// The walk starts at the child's parent, so the child itself is never returned even if it
        /// is a T.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            return FindParent<T>(child, AlwaysTrue<T>);
        }
        /// <summary>
        /// Recursive: each step moves one level up and stops at the first matching ancestor, or
        /// returns null once no parent is left.
        /// </summary>
        public static T FindParent<T>(DependencyObject child, Predicate<T> predicate) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);

            if (parent == null) return null;
            if (parent is T && predicate((T)parent)) return parent as T;

            return FindParent<T>(parent, predicate);
        }

        /// <summary>
        /// Visual and Visual3D objects use their visual parent. Other objects, or a visual with no
        /// visual parent, fall back to the logical parent, so the walk can go on from elements such
        /// as a Run inside a FlowDocument.
        /// </summary>
        private static DependencyObject GetParent(DependencyObject child)
        {
            DependencyObject parent = null;
            if (child is Visual || child is System.Windows.Media.Media3D.Visual3D) parent = VisualTreeHelper.GetParent(child);
            return parent ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
