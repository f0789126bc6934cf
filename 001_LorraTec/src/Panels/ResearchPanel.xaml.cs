using System.Windows.Controls;
using LorraTec.Database.Entities;

namespace LorraTec.Panels
{
    /// <summary>
    /// Interaction logic for ResearchPanel.xaml
    /// </summary>
    public partial class ResearchPanel : UserControl
    {
        MainWindow mainWindow;

        public ResearchPanel()
        {
            InitializeComponent();
        }

        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
        }

        /// <summary>
        /// Shows an item that was just stored among its research's items.
        /// </summary>
        public void ItemAdded(ResearchItem item)
        {
        }
    }
}
