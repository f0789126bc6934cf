namespace LorraTec.Utilities
{
    using System.Data.SQLite;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents the extension functions class to remove vowel markings from text in SQLite
    /// </summary>
    [SQLiteFunction(Name="RemoveIhrab", Arguments = 1, FuncType = FunctionType.Scalar)]
    public class RemoveIhrab: SQLiteFunction
    {
        /// <summary>
        /// SQLite scalar function used from SQL. Besides removing the marks, it collapses every
        /// whitespace run into one space.
        /// </summary>
        public override object Invoke(object[] args)
        {
            string pattern = @"[ًٌٌٍََُِّْ]";
            string replace = "";
            Regex rgx = new Regex(pattern);
            string newStr = rgx.Replace(args[0].ToString(), replace);
            // Text compared against values from this function must get the same whitespace
            // folding, or equal words may not match.
            newStr = Regex.Replace(newStr, @"\s+", " ");
            return newStr;
        }
    }
}
