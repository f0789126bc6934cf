/*
 * Selects whether a search runs over books or over notes.
 */
namespace LorraTec.Enums
{
    public enum SearchIN { BookSearch, NoteSearch }
}
