/*
 * One saved search string with its row ID; ToString returns the string itself for display.
 */
namespace LorraTec.Database.Entities
{
    public class SearchHistory
    {
        public long SearchHistoryID { get; set; }
        public string History { get; set; }

        public override string ToString()
        {
            return History;
        }
    }
}
