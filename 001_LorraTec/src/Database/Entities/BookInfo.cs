/*
 * Plain holder for a book's descriptive fields, with no behavior; Author here is a name string,
 * not an Author entity.
 */
using System;

namespace LorraTec.Database.Entities
{
    class BookInfo
    {
        public string Name { get; set; }
        public string Author { get; set; }
        public string Info { get; set; }
        public string PDF { get; set; }
        public string Language { get; set; }
        public long Version { get; set; }
        public string MJBN { get; set; }
        public int SortKey { get; set; }
    }
}
