using System.ComponentModel;

namespace LorraTec.Utilities
{
    /// <summary>
    /// A display name given as a string resource key; the text is the key's localized string.
    /// </summary>
    public class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(string key)
            : base(key)
        {
        }

        public override string DisplayName
        {
            get { return MaktabaUtil.GetString(DisplayNameValue); }
        }
    }

    /// <summary>
    /// A category given as a string resource key; the text is the key's localized string.
    /// </summary>
    public class LocalizedCategory : CategoryAttribute
    {
        public LocalizedCategory(string key)
            : base(key)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return MaktabaUtil.GetString(value);
        }
    }

    /// <summary>
    /// A description given as a string resource key; the text is the key's localized string.
    /// </summary>
    public class LocalizedDescriptionName : DescriptionAttribute
    {
        public LocalizedDescriptionName(string key)
            : base(key)
        {
        }

        public override string Description
        {
            get { return MaktabaUtil.GetString(DescriptionValue); }
        }
    }
}
