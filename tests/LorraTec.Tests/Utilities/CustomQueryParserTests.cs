/*
 * Indexes ten documents whose MJBN values run from 1 to 10 as Int64Field numbers, all with the
 * same text term, then searches them with a query parsed by CustomQueryParser. The text clause
 * matches every document, so the hits show only what the MJBN ranges select: 3 to 5 plus 9 to 9
 * must give exactly 3, 4, 5 and 9.
 */
using System.Linq;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using LorraTec.Utilities;
using Xunit;

namespace LorraTec.Tests.Utilities
{
    public class CustomQueryParserTests
    {
        // The shape GeneralSearch gives an indexed search scoped to books 3, 4, 5 and 9.
        const string ScopedQuery = "text:x AND (MJBN:[3 TO 5] OR MJBN:[9 TO 9])";

        /// <summary>
        /// The default field is empty because each clause of ScopedQuery names its own field, so
        /// none falls back to it.
        /// </summary>
        static Query Parse(string query)
        {
            var analyzer = new StandardAnalyzer(LuceneVersion.LUCENE_48);
            return new CustomQueryParser(LuceneVersion.LUCENE_48, "", analyzer).Parse(query);
        }

        [Fact]
        public void ScopedSearchFindsOnlyBooksInRange()
        {
            using (var directory = new RAMDirectory())
            {
                var config = new IndexWriterConfig(LuceneVersion.LUCENE_48, new StandardAnalyzer(LuceneVersion.LUCENE_48));
                using (var writer = new IndexWriter(directory, config))
                {
                    for (long mjbn = 1; mjbn <= 10; mjbn++)
                    {
                        var doc = new Document();
                        doc.Add(new Int64Field("MJBN", mjbn, Field.Store.YES));
                        doc.Add(new TextField("text", "x", Field.Store.NO));
                        writer.AddDocument(doc);
                    }
                }

                using (var reader = DirectoryReader.Open(directory))
                {
                    var searcher = new IndexSearcher(reader);
                    // Hits come back in score order, so the stored MJBN strings are sorted by
                    // numeric value before the comparison.
                    var found = searcher.Search(Parse(ScopedQuery), 100).ScoreDocs
                        .Select(d => searcher.Doc(d.Doc).Get("MJBN")).OrderBy(m => long.Parse(m));

                    Assert.Equal(new[] { "3", "4", "5", "9" }, found);
                }
            }
        }
    }
}
