using System;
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
        static string RemoveIhrab(string text)
        {
            var type = typeof(LorraTec.Utilities.RemoveIhrab).Assembly.GetType("LorraTec.Database.DAO.NoteDAO", true);
            return (string)type.GetMethod("RemoveIhrab").Invoke(Activator.CreateInstance(type, true), new object[] { text });
        }

        [Fact]
        public void RemoveIhrabDropsVowelMarksAndCollapsesWhitespace()
        {
            // "كَتَبَ  \t\nعِلْمٌ" gives "كتب علم".
            var text = "\u0643\u064E\u062A\u064E\u0628\u064E  \t\n\u0639\u0650\u0644\u0652\u0645\u064C";

            Assert.Equal("\u0643\u062A\u0628 \u0639\u0644\u0645", RemoveIhrab(text));
        }
    }
}
