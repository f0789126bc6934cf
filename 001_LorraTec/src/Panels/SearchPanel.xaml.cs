using System.Windows.Controls;

namespace LorraTec.Panels
{
    /// <summary>
    /// Interaction logic for SearchPanel.xaml
    /// </summary>
    public partial class SearchPanel : UserControl
    {
        MainWindow mainWindow;

        public SearchPanel()
        {
            InitializeComponent();
        }

        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Builds the search index over every book.
        /// </summary>
        public void BuildIndex()
        {
        }
    }
}
