/*
 * Chooses whether a search covers only titles or the complete book.
 */
namespace LorraTec.Enums
{
    public enum SearchCriteria { OnlyTitles, CompleteBook }
}
