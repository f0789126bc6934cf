/*
 * Holds note text tied to a book by MJBN and a page number.
 */
namespace LorraTec.Database.Entities
{
	public class Note
	{
        public long NoteID { get; set; }

        public string Notes { get; set; }

        public string MJBN { get; set; }

        public int PageNo { get; set; }
	}
}
