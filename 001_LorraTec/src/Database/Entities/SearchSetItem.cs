/*
 * One search-set membership row: its own ID, the owning set's ID and MJBN, all typed int.
 */
namespace LorraTec.Database.Entities
{
    class SearchSetItem
    {
        public int SearchSetItemID { get; set; }
        public int SearchSetID { get; set; }
        public int MJBN { get; set; }
    }
}
