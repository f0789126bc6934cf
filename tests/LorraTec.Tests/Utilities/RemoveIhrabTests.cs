using System.Data.SQLite;
using Xunit;

namespace LorraTec.Tests.Utilities
{
    public class RemoveIhrabTests
    {
        /// <summary>
        /// Note and book searches without ihrab call RemoveIhrab(column) in their SQL.
        /// </summary>
        [Fact]
        public void RegisteredFunctionStripsMarksInSql()
        {
            SQLiteFunction.RegisterFunction(typeof(LorraTec.Utilities.RemoveIhrab));
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                var command = new SQLiteCommand("select RemoveIhrab(@text)", connection);
                // "كَتَبَ  عِلْمٌ" gives "كتب علم".
                command.Parameters.AddWithValue("@text", "\u0643\u064E\u062A\u064E\u0628\u064E  \u0639\u0650\u0644\u0652\u0645\u064C");

                Assert.Equal("\u0643\u062A\u0628 \u0639\u0644\u0645", command.ExecuteScalar());
            }
        }
    }
}
