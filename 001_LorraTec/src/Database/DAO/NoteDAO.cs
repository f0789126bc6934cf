using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Data.SQLite;
using LorraTec.Database.Entities;
using LorraTec.Utilities;
using Dapper;
using LorraTec.Enums;

namespace LorraTec.Database.DAO
{
    /// <summary>
    /// Data access for per-page notes, run through Dapper on DBHelper.DBConnection.
    /// </summary>
    class NoteDAO
    {
        public void Add(Note note)
        {
            // The insert and last_insert_rowid run as one batch on the same connection, so the new
            // key is written back into note.NoteID.
            note.NoteID = DBHelper.DBConnection.Query<long>("insert into notes (notes, MJBN, pageno) values(@Notes, @MJBN, @PageNo); select last_insert_rowid()", note).First();
        }

        public void Update(Note note)
        {
            // Rows are matched by NoteID only, so the note must already have been added; its book
            // and page may be changed.
            DBHelper.DBConnection.Execute("update notes SET notes=@Notes, MJBN=@MJBN, pageno=@PageNo where noteid=@NoteID", note);
        }

        public void Delete(string MJBN, int page)
        {
            // Removes every note on that book page, not one note by its id.
            DBHelper.DBConnection.Execute("delete from notes where MJBN=@MJBN and pageno=@page", new { MJBN = MJBN, page = page });
        }

        public Note Read(Book book, int page)
        {
            // Returns null when the page has no note; if there are several, only the first is
            // returned.
            return DBHelper.DBConnection.Query<Note>("select noteid, notes, MJBN, pageno from notes where MJBN=@MJBN and pageno=@page", new { MJBN = book.MJBN, page = page }).FirstOrDefault();
        }

        public IList<Note> ReadAll(string MJBN)
        {
            // Gives an empty list when the book has no notes.
            return DBHelper.DBConnection.Query<Note>("select noteid, notes, pageno, MJBN from notes where MJBN=@MJBN", new { MJBN = MJBN }).ToList();
        }

        public IList<SearchResult> Search(SearchOptions searchOptions)
        {
            // Query text and parameters come from the same options, so the parameter names must
            // match the placeholders BuildQuery writes.
            // Each result carries the options, as book results do, so it can be shown highlighted.
            return DBHelper.DBConnection.Query<SearchResult>(BuildQuery(searchOptions), GetParameters(searchOptions))
                .Select(r =>
                            {
                                r.SearchOptions = searchOptions;
                                return r;
                            }).ToList();
        }

        // this function builds the parameters based upon the searchOptions
        private Dapper.DynamicParameters GetParameters(SearchOptions searchOptions)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            // Always bound, because the select returns it as searchtext.
            dynamicParameters.Add("SearchText", searchOptions.SearchText);

            // also note.search uses '%' to denote a match that might have anything before and after the search words

            if (searchOptions.SearchMatch == SearchMatch.FullMatch)
            {
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    // Any '%' or '_' the user types also acts as a LIKE wildcard.
                    dynamicParameters.Add("Text", "%" + searchOptions.SearchText + "%");
                }
                else
                {
                    dynamicParameters.Add("Text", "%" + RemoveIhrab(searchOptions.SearchText) + "%");
                }
            }
            else
            {
                // words are separated by ' ' ie space
                string[] words = searchOptions.SearchText.Split(' ');
                // Splits on single spaces exactly as BuildQuery does, so word i binds to @Text{i}.
                // Empty text or a double space gives an empty word, "%%", which matches every
                // note.
                for (int i = 0; i < words.Length; i++)
                {
                    if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    {
                        dynamicParameters.Add("Text" + i, "%" + words[i] + "%");

                    }
                    else
                    {
                        dynamicParameters.Add("Text" + i, "%" + RemoveIhrab(words[i]) + "%");
                    }
                }
            }
            return dynamicParameters;
        }

        // build query according to SearchMatch and IhrabMatch
        private string BuildQuery(SearchOptions searchOptions)
        {
            // get all the words
            string[] words = searchOptions.SearchText.Split(new char[] { ' ' });

            // create string builder to create query
            StringBuilder stringBuilder = new StringBuilder();

            // Notes are joined to books on MJBN, so a note whose book has no row in books is never
            // returned.
            stringBuilder.Append(string.Format("select n.notes as content, b.name as bookname, b.MJBN, n.pageno, @SearchText as searchtext from notes n, books b where b.MJBN = n.MJBN and ", Environment.NewLine));


            // if full match
            if (searchOptions.SearchMatch == SearchMatch.FullMatch)
            {
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    stringBuilder.Append(string.Format(" n.notes like @Text"
                                                        , searchOptions.SearchText));
                }
                else
                {
                    // Needs a SQL function named RemoveIhrab registered on the connection, or
                    // SQLite rejects the query. The pattern is stripped in GetParameters, so both
                    // sides are compared without marks.
                    stringBuilder.Append(string.Format(" RemoveIhrab(n.notes) like @Text"
                                                        , searchOptions.SearchText));
                }
            }
            else
            {

                // Every mode except AllWords, OrderMatch included, joins the words with OR.
                string logicOperator = searchOptions.SearchMatch == SearchMatch.AllWords ? "AND" : "OR";

                // Example: "a b c" with AllWords gives "(n.notes like @Text0 AND n.notes like
                // @Text1 AND n.notes like @Text2)". The brackets keep an OR from binding after the
                // join on MJBN.
                stringBuilder.Append(" (");
                for (int i = 0; i < words.Length - 1; i++)
                {
                    if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                    {
                        stringBuilder.Append(string.Format(" n.notes like @Text{0} {1}"
                                                            , i, logicOperator));
                    }
                    else
                    {
                        stringBuilder.Append(string.Format(" RemoveIhrab(n.notes) like @Text{0} {1}"
                                                            , i, logicOperator));
                    }
                }

                // add the final one separately because the logic operator (and/or) should not be added to last one
                if (searchOptions.IhrabMatch == IhrabMatch.WithIhrab)
                {
                    stringBuilder.Append(string.Format(" n.notes like @Text{0}"
                                                                , words.Length - 1));
                }
                else
                {
                    stringBuilder.Append(string.Format(" RemoveIhrab(n.notes) like @Text{0}"
                                                                , words.Length - 1));
                }
                stringBuilder.Append(")");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A null text throws from Regex.Replace.
        /// </summary>
        public string RemoveIhrab(string text)
        {
            // the following Unicode values representation is from
            // http://en.wikipedia.org/wiki/Arabic_script_in_Unicode#Arabic
            // 0610-061A --> Honorifics
            // 064B-065F --> Tashkeel i.e. fathah, kasrah etc
            string honorifics = "[ًٌٌٍََُِّْ]";
            string honorificsReplacement = "";
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(honorifics);
            string textWithoutHonorifics = r.Replace(text, honorificsReplacement);
            // Runs of whitespace collapse to one space, so a phrase typed with single spaces still
            // matches text that had several.
            string modifiedText = System.Text.RegularExpressions.Regex.Replace(textWithoutHonorifics, @"\s+", " ");
            return modifiedText;
        }
    }
}
