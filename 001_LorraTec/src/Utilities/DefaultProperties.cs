/*
 * Keeps one process-wide table of default settings as UserProperty name and value string pairs.
 * The static constructor fills the table once, before Instance, the indexer or Properties can be
 * used. Instance creates a single shared object on first use. The indexer finds a value by its
 * exact name, and Properties hands out the same list the indexer reads. Because the list is a
 * static field, every DefaultProperties object reads and changes the same entries.
 */
using System.Collections.Generic;
using System.Linq;
using LorraTec.Database.Entities;

namespace LorraTec.Utilities
{
    /// <summary>
    /// <code>DefaultProperties</code> class provides list of default <code>UserProperty</code> and
    /// an instance of <code>DefaultProperties</code> to provide values for <code>UserProperty</code>
    /// it encapsulates a list of <code>UserProperty</code> default values
    /// </summary>
    public class DefaultProperties
    {
        /// <summary>
        /// <code>instance</code> variable contains an instance of
        /// <code>defaultProperties</code> class
        /// </summary>
        private static DefaultProperties instance;

        /// <summary>
        /// <code>defaultProperties</code> variable contains a list of <code>UserProperty</code>
        /// of default values
        /// </summary>
        private static IList<UserProperty> defaultProperties;

        /// <summary>
        /// <code>instance</code> returns the instance of <code>DefaultProperties</code> class
        /// </summary>
        /// <example>
        /// <list type="bullet">
        /// <listheader>
        /// <term>Example</term>
        /// <description>
        /// <code>
        /// DefaultProperties.Instance;
        /// </code>
        /// </description>
        /// </listheader>
        /// </list>
        /// </example>
        /// <returns>A valid <code>DefaultProperties</code> object reference</returns>
        public static DefaultProperties Instance
        {
            get
            {
                // The object is only built on the first call, and each later call gets that same
                // reference back. It holds no data of its own, since the table lives in the static
                // field.
                if (instance == null)
                {
                    instance = new DefaultProperties();
                }

                return instance;
            }
        }

        /// <summary>
        /// Static initializer for the <code>DefaultProperties</code> class.
        /// It initializes the <code>IList</code> of <code>UserProperty</code> for default values
        /// </summary>
        static DefaultProperties()
        {
            // Entries stay in the order they are added. The indexer takes the first entry whose
            // name matches, so if a name were added twice, the earlier value would win and the
            // later one could only be reached through Properties. Every value is stored as a
            // string, including sizes and counts such as "24" or "1000", and the list keeps no
            // type for them.
            defaultProperties = new List<UserProperty>();
            defaultProperties.Add(new UserProperty("QuranTextFont", "Saleem Quran Font"));
            defaultProperties.Add(new UserProperty("QuranTextFontSize", "24"));
            // Colors go through MaktabaUtil.StringFromHexColor with a System.Windows.Media.Colors
            // value, so they fit the string-only table like every other entry.
            defaultProperties.Add(new UserProperty("QuranTextColor", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Black)));
            defaultProperties.Add(new UserProperty("HadithTextFont", "Traditional Arabic Bold"));
            defaultProperties.Add(new UserProperty("HadithTextFontSize", "18"));
            defaultProperties.Add(new UserProperty("HadithTextColor", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Black)));
            defaultProperties.Add(new UserProperty("UrduTextFont", "Jameel Noori Nastaleeq"));
            defaultProperties.Add(new UserProperty("UrduTextFontSize", "20"));
            defaultProperties.Add(new UserProperty("UrduHeading1FontSize", "28"));
            defaultProperties.Add(new UserProperty("UrduHeading2FontSize", "24"));
            defaultProperties.Add(new UserProperty("UrduHeading3FontSize", "22"));
            defaultProperties.Add(new UserProperty("UrduTextColor", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Black)));
            defaultProperties.Add(new UserProperty("UrduTextBackground", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.LightYellow)));
            defaultProperties.Add(new UserProperty("ArabicTextFont", "Traditional Arabic Bold"));
            defaultProperties.Add(new UserProperty("ArabicTextFontSize", "18"));
            defaultProperties.Add(new UserProperty("ArabicHeading1FontSize", "24"));
            defaultProperties.Add(new UserProperty("ArabicHeading2FontSize", "22"));
            defaultProperties.Add(new UserProperty("ArabicHeading3FontSize", "20"));
            defaultProperties.Add(new UserProperty("ArabicTextColor", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Black)));
            defaultProperties.Add(new UserProperty("ArabicTextBackground", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.LightYellow)));
            defaultProperties.Add(new UserProperty("EnglishTextFont", "Arial"));
            defaultProperties.Add(new UserProperty("EnglishTextFontSize", "14"));
            defaultProperties.Add(new UserProperty("EnglishHeading1FontSize", "22"));
            defaultProperties.Add(new UserProperty("EnglishHeading2FontSize", "20"));
            defaultProperties.Add(new UserProperty("EnglishHeading3FontSize", "18"));
            defaultProperties.Add(new UserProperty("EnglishTextColor", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Black)));
            defaultProperties.Add(new UserProperty("EnglishTextBackground", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.LightYellow)));
            defaultProperties.Add(new UserProperty("AppFont", "Jameel Noori Nastaleeq"));
            defaultProperties.Add(new UserProperty("AppFontSize", "16"));
            defaultProperties.Add(new UserProperty("Language", "\u0627\u0631\u062f\u0648"));
            defaultProperties.Add(new UserProperty("DefaultPDFViewer", "Internal Viewer"));
            defaultProperties.Add(new UserProperty("DefaultBookViewer", "PDF Viewer"));
            defaultProperties.Add(new UserProperty("SearchTextBackground", MaktabaUtil.StringFromHexColor(System.Windows.Media.Colors.Lime)));
            defaultProperties.Add(new UserProperty("MaxSearchResults", "1000"));
            defaultProperties.Add(new UserProperty("SearchType", "Live Search"));
            // The folder entries are bare single names with no drive or directory part.
            defaultProperties.Add(new UserProperty("PDFFolder", "PDF"));
            defaultProperties.Add(new UserProperty("TempFolder", "Temp"));
            defaultProperties.Add(new UserProperty("IndexFolder", "Index"));
            defaultProperties.Add(new UserProperty("BooksFolder", "Books"));
            defaultProperties.Add(new UserProperty("DownloadURL", ""));
            defaultProperties.Add(new UserProperty("LiveUpdate", "Enable"));
            defaultProperties.Add(new UserProperty("Proxy", "Disable"));
            defaultProperties.Add(new UserProperty("ProxyServer", ""));
            defaultProperties.Add(new UserProperty("ProxyPort", ""));
            defaultProperties.Add(new UserProperty("ProxyUser", ""));
            defaultProperties.Add(new UserProperty("ProxyPassword", ""));
            defaultProperties.Add(new UserProperty("LastSearchText", ""));
            defaultProperties.Add(new UserProperty("LastSearchMatch", "1"));
            defaultProperties.Add(new UserProperty("LastIhrabMatch", "1"));
            defaultProperties.Add(new UserProperty("LastSearchCriteria", "2"));
        }

        /// <summary>
        /// <code>this</code> returns the value of <code>UserProperty</code> based
        /// on provided name
        /// </summary>
        /// <example>
        ///     <list type="bullet">
        ///         <listheader>
        ///             <term>Example</term>
        ///             <description>
        ///                 <code>
        ///                     DefaultProperties.Instance["Language"];
        ///                 </code>
        ///             </description>
        ///         </listheader>
        ///     </list>
        /// </example>
        /// <returns>Value of <code>UserProperty</code> has on default, or <code>null</code></returns>
        public string this[string name]
        {
            get
            {
                // This is a linear scan over the whole list on every lookup. string.Equals(string)
                // compares ordinally and is case-sensitive, so this["AppFontSize"] gives "16"
                // while this["appfontsize"] finds nothing. A null name matches no entry, because
                // Equals(null) returns false for each non-null name, and every name added above is
                // a non-null literal.
                UserProperty property = (from p in defaultProperties
                        where p.Name.Equals(name)
                        select p)
                        .FirstOrDefault();
                // A name not in the table gives null rather than throwing, so callers must check
                // for null before using the value.
                return property == null ? null : property.Value;
            }
        }

        /// <summary>
        /// <value>Properties</value> returns the list of default <code>UserProperty</code>
        /// </summary>
        public IList<UserProperty> Properties
        {
            get
            {
                // This is the live static list itself, not a copy. Adding, removing or replacing
                // entries through it changes what the indexer returns for every caller for the
                // rest of the process.
                return defaultProperties;
            }
        }
    }
}
