/*
 * Tells the search set dialog whether it saves a set or selects one.
 */
namespace LorraTec.Enums
{
    public enum SearchSetDialogMode { Save, Selection }
}
