namespace LorraTec.Dialogs
{
    /// <summary>
    /// One person named in the about dialog.
    /// </summary>
    public class Credit
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Title { get; set; }
    }
}
