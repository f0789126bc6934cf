namespace LorraTec.Utilities
{
    using LorraTec.Database;
    using LorraTec.Database.Entities;
    using LorraTec.Enums;

    /// <summary>
    /// Stores the search criteria
    /// </summary>
    public class SearchOptions
    {
        /// <summary>
        /// Plain holder for one search request. It does no validation.
        /// </summary>
        private SearchSet searchSet;
        private SearchMatch searchMatch;
        private IhrabMatch ihrabMatch;
        private SearchIN searchIN;
        private SearchType searchType;
        private SearchCriteria searchCriteria;
        private string searchText;

        /// <summary>
        /// Gets or sets the search criteria
        /// </summary>
        public SearchCriteria SearchCriteria
        {
            get { return searchCriteria; }
            set { searchCriteria = value; }
        }

        /// <summary>
        /// Gets or sets the vowel marking match type
        /// </summary>
        public IhrabMatch IhrabMatch
        {
            get { return ihrabMatch; }
            set { ihrabMatch = value; }
        }

        /// <summary>
        /// Gets or sets the search text
        /// </summary>
        public string SearchText
        {
            get { return searchText; }
            set { searchText = value; }
        }
        /// <summary>
        /// Gets or sets the search set
        /// </summary>
        public SearchSet SearchSet
        {
            get { return searchSet; }
            set { searchSet = value; }
        }

        /// <summary>
        /// Gets or sets the search options
        /// </summary>
        public SearchMatch SearchMatch
        {
            get { return searchMatch; }
            set { searchMatch = value; }
        }

        /// <summary>
        /// Gets or sets the search type
        /// </summary>
        public SearchType SearchType
        {
            get { return searchType; }
            set { searchType = value; }
        }

        /// <summary>
        /// Gets or sets the search for title
        /// </summary>
        public SearchIN SearchIN
        {
            get { return searchIN; }
            set { searchIN = value; }
        }
    }
}
