/*
 * Opens SQLite connections for the application database and for book files, and builds the
 * application database the first time it is needed. DBConnection lazily opens one shared
 * connection to the database file in MaktabaUtil.AppFolder. When that file does not exist yet, it
 * calls CreateDatabase first, so the password, schema, default properties and starting categories
 * are in place before that open. BookConnection and DBFileConnection return new, unopened
 * connections that the caller must open and dispose. Every connection string here passes
 * Version=3, New=False and Compress=True; the database and book connections also add a password,
 * and DBFileConnection does so only when one is given.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Dapper;
using LorraTec.Database.Entities;
using LorraTec.Utilities;

namespace LorraTec.Database
{
    /// <summary>
    /// All members are static, so the shared connection held here lives as long as the process
    /// does.
    /// </summary>
    class DBHelper
    {
        /// <summary>
        /// Appended straight onto MaktabaUtil.AppFolder with no separator, so AppFolder has to end
        /// with a path separator for the file to land inside that folder.
        /// </summary>
        private const string DBFile = "Garlator.db";
        /// <summary>
        /// Backing field for DBConnection; it stays null until an open succeeds, and the catch
        /// below resets it to null when opening fails.
        /// </summary>
        private static SQLiteConnection connection;
        /// <summary>
        /// One connection is shared by every caller and is never closed here; if a caller disposes
        /// it, later reads of this property return that disposed object, since the field is no
        /// longer null.
        /// </summary>
        public static SQLiteConnection DBConnection
        {
            get
            {
                if (connection == null)
                {
                    // CreateDatabase sets the password and creates every table, so it has to run
                    // before the password-bearing connection below opens the file.
                    if(!File.Exists(MaktabaUtil.AppFolder + DBFile))
                    {
                        CreateDatabase();
                    }
                    // Same file path that CreateDatabase builds, now opened with the password that
                    // CreateDatabase set through ChangePassword.
                    connection = new SQLiteConnection(string.Format("Data Source={0}{1};Version=3;New=False;Compress=True;Password=<db-password>", MaktabaUtil.AppFolder, DBFile));
                    try
                    {
                        connection.Open();
                    }
                    catch
                    {
                        // Left unset, so the next access tries to open the file again.
                        connection.Dispose();
                        connection = null;
                        throw;
                    }
                }
                return connection;
            }
        }

        /// <summary>
        /// Builds a connection to the file MJBN plus .mjb in the configured books folder. When that
        /// file is missing it throws instead, with the localized bookNotFound text followed by the
        /// full path. The returned connection is not opened, so the caller opens and disposes it.
        /// </summary>
        public static SQLiteConnection BookConnection(string MJBN)
        {
            string path = ApplicationProperties.Instance.BooksFolder + MJBN + ".mjb";
            if (!File.Exists(path))
            {
                throw new Exception(MaktabaUtil.GetString("bookNotFound") +path);
            }
            return new SQLiteConnection(string.Format("Data Source={0};Version=3;New=False;Compress=True;Password=<book-password>", path));
        }

        /// <summary>
        /// Connects to any file path, encrypted or not: only a null password leaves the Password
        /// key out of the connection string. The connection is returned unopened.
        /// </summary>
        public static SQLiteConnection DBFileConnection(string file, string password=null)
        {
            if (password != null)
            {
                return new SQLiteConnection(string.Format("Data Source={0};Version=3;New=False;Compress=True;Password={1}", file, password));
            }
            else
            {
                return new SQLiteConnection(string.Format("Data Source={0};Version=3;New=False;Compress=True;", file));
            }
        }

        #region Create Database
        /// <summary>
        /// Top-level category names inserted under the root category when the database is created.
        /// Their order here becomes their CategoryID order and, through the insert trigger, their
        /// SortKey order.
        /// </summary>
        static string[] categories = new string[]
        {
            "قرآن کریم",
            "کتب حدیث اور شروحات",
            "علوم حدیث",
            "سیرت النبی صلی اللہ علیہ وسلم",
            "سیرت الصحابہ رضی اللہ عنھم",
            "سیرت اکابر رحمھم اللہ",
            "فقہ اور اصول فقہ",
            "فتاوی",
            "اصلاحی کتب",
            "دعائیں، وظائف و عملیات",
            "تاریخ ،جغرافیہ وممالک",
            "گروہ اور افراد",
            "رسائل،جرائد،مجلات،اخبارات",
            "فنون عصریہ"
        };
        /// <summary>
        /// Creates the database file, sets its password, and writes the whole schema and its seed
        /// rows in one transaction.
        /// </summary>
        private static void CreateDatabase()
        {
            // Opened without a password, since the file has none yet.
            using (var conn = new SQLiteConnection(string.Format("Data Source={0}{1};Version=3;New=False;Compress=True;", MaktabaUtil.AppFolder, DBFile)))
            {
                conn.Open();
                // Sets the password that DBConnection supplies when it opens this file later.
                conn.ChangePassword("<db-password>");
                // Every statement below shares this transaction, and only the Commit at the end
                // makes them durable; if any statement throws, the using block disposes the
                // connection without committing.
                var trans = conn.BeginTransaction();
                conn.Execute(@"create table Categories
                                  (
                                        CategoryID      integer primary key autoincrement,
                                        Name            string,
                                        ParentID        integer,
                                        SortKey         integer
                                  );", transaction: trans);
                // After each insert into Categories, the trigger copies the new CategoryID into
                // SortKey, so new rows sort in insertion order until SortKey is changed. For
                // example, the root inserted below gets SortKey 1, and the 14 categories from the
                // array get 2 through 15.
                conn.Execute(@"create trigger update_categories AFTER INSERT on Categories
                                  BEGIN
                                    update Categories SET SortKey = CategoryID WHERE CategoryID = new.CategoryID;
                                  END;", transaction: trans);
                conn.Execute(@"create table Authors
                                  (
                                        AuthorID        integer primary key autoincrement,
                                        Name            string
                                  );", transaction: trans);
                // Books has no primary key; MJBN is the column the other tables point at through
                // their foreign keys.
                conn.Execute(@"create table Books
                                  (
                                        MJBN            string,
                                        Name            string,
                                        Version         integer,
                                        PDF             string,
                                        Language        string,
                                        SortKey         integer,
                                        CategoryID      integer,
                                        AuthorID        integer,
                                        Info            string,
                                        FOREIGN KEY(CategoryID) REFERENCES Categories(CategoryID),
                                        FOREIGN KEY(AuthorID) REFERENCES Authors(AuthorID)
                                  );", transaction: trans);
                conn.Execute(@"create table Researches
                                  (
                                        ResearchID      integer primary key autoincrement,
                                        Name     string
                                  );", transaction: trans);
                // StartPage and EndPage mark a page range in the book MJBN. ExportMJ and ExportPDF
                // hold 0 or 1 flags, which ResearchItem reads as booleans.
                conn.Execute(@"create table ResearchItems
                                  (
                                        ResearchItemID      integer primary key autoincrement,
                                        ResearchID          integer,
                                        MJBN                string,
                                        StartPage           integer,
                                        EndPage             integer,
                                        ExportMJ            integer,
                                        ExportPDF           integer,
                                        Title               string,
                                        SortKey             integer,
                                        FOREIGN KEY(MJBN) REFERENCES Books(MJBN),
                                        FOREIGN KEY(ResearchID) REFERENCES Researches(ResearchID)
                                  );", transaction: trans);
                // Same SortKey-from-ID trigger as on Categories, so research items keep their
                // insertion order until SortKey is changed.
                conn.Execute(@"create trigger update_researchitems AFTER INSERT on ResearchItems
                                  BEGIN
                                    update ResearchItems SET SortKey = ResearchItemID WHERE ResearchItemID = new.ResearchItemID;
                                  END;", transaction: trans);
                conn.Execute(@"create table Notes
                                  (
                                        NoteID      integer primary key autoincrement,
                                        PageNo      integer,
                                        MJBN        string,
                                        Notes       string,
                                        FOREIGN KEY(MJBN) REFERENCES Books(MJBN)
                                  );", transaction: trans);
                conn.Execute(@"create table SearchSets
                                  (
                                        SearchSetID      integer primary key autoincrement,
                                        Name             string
                                  );", transaction: trans);
                conn.Execute(@"create table SearchSetItems
                                  (
                                        SearchSetItemID      integer primary key autoincrement,
                                        SearchSetID          integer,
                                        MJBN                 string,
                                        FOREIGN KEY(MJBN) REFERENCES Books(MJBN),
                                        FOREIGN KEY(SearchSetID) REFERENCES SearchSets(SearchSetID)
                                  );", transaction: trans);
                conn.Execute(@"create table RecentBooks
                                  (
                                        RecentBookID      integer primary key autoincrement,
                                        MJBN              string,
                                        PageNo            integer,
                                        FOREIGN KEY(MJBN) REFERENCES Books(MJBN)
                                  );", transaction: trans);
                conn.Execute(@"create table SearchHistory
                                  (
                                        SearchHistoryID    integer primary key autoincrement,
                                        History            string
                                  );", transaction: trans);
                // Holds queued downloads. Status stores the DownloadStatus as an integer, and
                // CurrentBytes and TotalBytes hold progress, matching the Download entity's
                // properties of the same names.
                conn.Execute(@"create table Downloads
                                  (
                                        DownloadID      integer primary key autoincrement,
                                        MJBN            string,
                                        Version         integer,
                                        Name            string,
                                        Category        string,
                                        Action          integer,
                                        PDF             string,
                                        Status          integer,
                                        SortKey         integer,
                                        BookType        integer,
                                        CurrentBytes    integer,
                                        TotalBytes      integer
                                  );", transaction: trans);
                // The same insert trigger again, giving queued downloads their insertion order as
                // the default SortKey.
                conn.Execute(@"create trigger update_downloads AFTER INSERT on Downloads
                                  BEGIN
                                    update Downloads SET SortKey = DownloadID WHERE DownloadID = new.DownloadID;
                                  END;", transaction: trans);
                // Same columns as Downloads from MJBN through PDF, without the ID, status,
                // progress or sort columns.
                conn.Execute(@"create table TempDownloads
                                  (
                                        MJBN            string,
                                        Version         integer,
                                        Name            string,
                                        Category        string,
                                        Action          integer,
                                        PDF             string
                                  );", transaction: trans);
                conn.Execute(@"create table BookUpdates
                                  (
                                        UpdateText string
                                  );", transaction: trans);
                // Name/value store whose three columns match UserProperty's three properties.
                conn.Execute(@"create table Properties
                                  (
                                        PropertyID      integer primary key autoincrement,
                                        Name    string,
                                        Value   string
                                  );", transaction: trans);
                
                // This is the first insert into the new table, so this root category gets
                // CategoryID 1, the ID that the ParentID of each category inserted below refers
                // to.
                conn.Execute(string.Format("insert into Categories (Name) values('{0}')", "کتب خانہ"), transaction: trans);
                // Seeds one search set, named LastSearchSet.
                conn.Execute(string.Format("insert into SearchSets (Name) values('{0}')", "LastSearchSet"), transaction: trans);

                // Copies each default property into Properties, so the table starts out holding
                // the default values.
                foreach (var p in DefaultProperties.Instance.Properties)
                {
                    conn.Execute("insert into Properties (Name, Value) Values(@Name, @Value)", new { Name = p.Name, Value = p.Value }, trans);
                }

                foreach (var item in categories)
                {
                    // ParentID is the literal 1, relying on the root inserted above having
                    // CategoryID 1.
                    conn.Execute("insert into Categories (Name, ParentID) values(@Name, 1)", new { Name = item }, trans);
                }
                // Only at this point do the schema and seed rows become permanent.
                trans.Commit();
            }
        }
        #endregion
    }
}
