/*
 * Picks between live searching and searching an index.
 */
namespace LorraTec.Enums
{
    public enum SearchType { LiveSearch, IndexedSearch }
}
