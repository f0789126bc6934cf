using System;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using Dapper;
using LorraTec.Enums;
using LorraTec.Utilities;
using Xunit;

namespace LorraTec.Tests.Database.DAO
{
    public class NoteDAOTests
    {
        /// <summary>
        /// NoteDAO is internal. Code that names it directly makes Mono read every assembly
        /// attribute of LorraTec.exe to check InternalsVisibleTo, and the WPF ones (PresentationCore)
        /// cannot load there, which aborts the test host; reflection skips that check.
        /// </summary>
        static object Call(string method, object argument)
        {
            var type = typeof(LorraTec.Utilities.RemoveIhrab).Assembly.GetType("LorraTec.Database.DAO.NoteDAO", true);
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return type.GetMethod(method, flags).Invoke(Activator.CreateInstance(type, true), new[] { argument });
        }

        [Fact]
        public void RemoveIhrabDropsVowelMarksAndCollapsesWhitespace()
        {
            // "كَتَبَ  \t\nعِلْمٌ" gives "كتب علم".
            var text = "\u0643\u064E\u062A\u064E\u0628\u064E  \t\n\u0639\u0650\u0644\u0652\u0645\u064C";

            Assert.Equal("\u0643\u062A\u0628 \u0639\u0644\u0645", Call("RemoveIhrab", text));
        }

        /// <summary>
        /// The note search's own query and parameters: a note that matches only the second word
        /// of an any-word search is listed once, under its own book.
        /// </summary>
        [Fact]
        public void AnyWordSearchListsANoteOnceUnderItsBook()
        {
            var options = new SearchOptions { SearchText = "alpha beta", SearchMatch = SearchMatch.AnyWord, IhrabMatch = IhrabMatch.WithIhrab };
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                connection.Execute("create table books (MJBN text, name text); create table notes (MJBN text, notes text, pageno int);" +
                    "insert into books values ('1', 'One'), ('2', 'Two'); insert into notes values ('2', 'only beta here', 5);");

                var rows = connection.Query((string)Call("BuildQuery", options), (DynamicParameters)Call("GetParameters", options)).ToList();

                Assert.Single(rows);
                Assert.Equal("Two", (string)rows[0].bookname);
            }
        }
    }
}
