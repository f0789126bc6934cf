using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorraTec.Database.DAO;
using LorraTec.Database.Entities;
using LorraTec.Dialogs;
using LorraTec.Enums;
using LorraTec.Utilities;
using Microsoft.Win32;

namespace LorraTec.Panels
{
    /// <summary>
    /// Interaction logic for ResearchPanel.xaml: the researches with their items; new, rename,
    /// delete and export a research; open, edit, copy, cut, paste and delete its items.
    /// </summary>
    public partial class ResearchPanel : UserControl
    {
        #region Variables
        MainWindow mainWindow;
        ResearchDAO researchDAO = new ResearchDAO();
        ResearchItemDAO researchItemDAO = new ResearchItemDAO();

        /// <summary>
        /// The researches shown, read again whenever ResearchListProvider reports a change.
        /// </summary>
        IList<Research> researches = new List<Research>();
        #endregion Variables

        #region Constructors
        public ResearchPanel()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Methods
        public void Initialize(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            LoadResearches();
            ResearchListProvider.Instance.PropertyChanged += ResearchListProvider_PropertyChanged;
        }

        /// <summary>
        /// Shows an item that was just stored among its research's items.
        /// </summary>
        public void ItemAdded(ResearchItem item)
        {
            Research research = FindResearch(item.ResearchID);
            // Items loads from the database on its first read, which may already hold the item.
            if (research != null && !research.Items.Any(i => i.ResearchItemID == item.ResearchItemID))
                research.Items.Add(item);
        }

        /// <summary>
        /// Reads the researches again and keeps the selected research selected.
        /// </summary>
        private void LoadResearches()
        {
            Research selected = lbResearches.SelectedItem as Research;
            researches = ResearchListProvider.Instance.ResearchList;
            lbResearches.ItemsSource = researches;
            if (selected != null)
                lbResearches.SelectedItem = FindResearch(selected.ResearchID);
        }

        private Research FindResearch(long researchID)
        {
            return researches.FirstOrDefault(r => r.ResearchID == researchID);
        }

        private Research SelectedResearch
        {
            get { return lbResearches.SelectedItem as Research; }
        }

        private ResearchItem SelectedItem
        {
            get { return lbItems.SelectedItem as ResearchItem; }
        }

        /// <summary>
        /// Deletes the item and removes it from the items of its research.
        /// </summary>
        private void DeleteItem(ResearchItem item)
        {
            researchItemDAO.Delete(item);
            Research research = FindResearch(item.ResearchID);
            if (research != null)
            {
                ResearchItem shown = research.Items.FirstOrDefault(i => i.ResearchItemID == item.ResearchItemID);
                if (shown != null)
                    research.Items.Remove(shown);
            }
        }
        #endregion Methods

        #region Event Handlers
        private void ResearchListProvider_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LoadResearches();
        }

        private void NewResearch_Click(object sender, RoutedEventArgs e)
        {
            InputDialog dialog = new InputDialog(MaktabaUtil.GetString("newResearch"), MaktabaUtil.GetString("researchName"), "");
            dialog.Owner = Window.GetWindow(this);
            if (dialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(dialog.InputText))
            {
                Research research = new Research { Name = dialog.InputText };
                // Add raises PropertyChanged, which reloads the list; the new research is then selected.
                researchDAO.Add(research);
                lbResearches.SelectedItem = FindResearch(research.ResearchID);
            }
        }

        private void RenameResearch_Click(object sender, RoutedEventArgs e)
        {
            Research research = SelectedResearch;
            if (research == null)
                return;
            InputDialog dialog = new InputDialog(MaktabaUtil.GetString("rename"), MaktabaUtil.GetString("researchName"), research.Name);
            dialog.Owner = Window.GetWindow(this);
            if (dialog.ShowDialog() == true && !string.IsNullOrWhiteSpace(dialog.InputText))
            {
                research.Name = dialog.InputText;
                researchDAO.Update(research);
            }
        }

        private void DeleteResearch_Click(object sender, RoutedEventArgs e)
        {
            Research research = SelectedResearch;
            if (research != null &&
                MessageBox.Show(string.Format(MaktabaUtil.GetString("deleteResearchMsg"), research.Name), MaktabaUtil.GetString("researches"),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                researchDAO.Delete(research);
            }
        }

        /// <summary>
        /// Writes the MJ pages of the items flagged ExportMJPages into the chosen .doc (with their
        /// notes, no page breaks), and the PDF pages of the items flagged ExportPDFPages into a .zip
        /// of the same name beside it.
        /// </summary>
        private void ExportResearch_Click(object sender, RoutedEventArgs e)
        {
            Research research = SelectedResearch;
            if (research == null)
                return;
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Document file (*.doc)|*.doc";
            if (dlg.ShowDialog(Window.GetWindow(this)) != true)
                return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                string written = dlg.FileName;
                PageExporter.ExportRTF(dlg.FileName,
                    research.Items.Where(i => i.ExportMJPages).Select(i => (i.Book, i.StartPage, i.EndPage)).ToList(), true, false);

                var pdfRanges = research.Items.Where(i => i.ExportPDFPages).Select(i => (i.Book, i.StartPage, i.EndPage)).ToList();
                if (pdfRanges.Count > 0)
                {
                    string zip = Path.ChangeExtension(dlg.FileName, ".zip");
                    PageExporter.ExportPDFPages(zip, pdfRanges);
                    written += Environment.NewLine + zip;
                }
                Mouse.OverrideCursor = null;
                MessageBox.Show(string.Format(MaktabaUtil.GetString("researchExported"), written), MaktabaUtil.GetString("information"),
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                MessageBox.Show(ex.Message, MaktabaUtil.GetString("error"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void lbResearches_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lbItems_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Fills the edit area with the selected item, or empties and disables it.
        /// </summary>
        private void lbItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ResearchItem item = SelectedItem;
            editArea.IsEnabled = item != null;
            txtTitle.Text = item == null ? "" : item.Title;
            txtStartPage.Text = item == null ? "" : item.StartPage.ToString();
            txtEndPage.Text = item == null ? "" : item.EndPage.ToString();
            chkExportMJ.IsChecked = item != null && item.ExportMJPages;
            chkExportPDF.IsChecked = item != null && item.ExportPDFPages;
        }

        /// <summary>
        /// Stores the edit area into the selected item when its pages are numbers.
        /// </summary>
        private void SaveItem_Click(object sender, RoutedEventArgs e)
        {
            ResearchItem item = SelectedItem;
            if (item == null)
                return;
            int start, end;
            if (!int.TryParse(txtStartPage.Text, out start) || !int.TryParse(txtEndPage.Text, out end))
                return;
            item.StartPage = start;
            item.EndPage = end;
            item.ExportMJPages = chkExportMJ.IsChecked == true;
            item.ExportPDFPages = chkExportPDF.IsChecked == true;
            // The Title setter stores the item as well.
            if (item.Title != txtTitle.Text)
                item.Title = txtTitle.Text;
            researchItemDAO.Update(item);
        }

        private void lbItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OpenItem_Click(sender, e);
        }

        private void OpenItem_Click(object sender, RoutedEventArgs e)
        {
            ResearchItem item = SelectedItem;
            if (item != null)
                mainWindow.OpenBook(item.Book, item.StartPage, null);
        }

        private void CopyItem_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null)
                return;
            MyClipboard.Data = SelectedItem;
            MyClipboard.Action = ClipboardAction.Copy;
        }

        private void CutItem_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedItem == null)
                return;
            MyClipboard.Data = SelectedItem;
            MyClipboard.Action = ClipboardAction.Cut;
        }

        /// <summary>
        /// Adds a copy of the clipboard's item to the selected research; a cut item is then
        /// deleted from its own research.
        /// </summary>
        private void PasteItem_Click(object sender, RoutedEventArgs e)
        {
            ResearchItem item = MyClipboard.Data as ResearchItem;
            Research target = SelectedResearch;
            if (item == null || target == null)
                return;
            mainWindow.AddNewResearchItem((ResearchItem)item.Clone(), target);
            if (MyClipboard.Action == ClipboardAction.Cut)
            {
                DeleteItem(item);
                MyClipboard.Data = null;
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            ResearchItem item = SelectedItem;
            if (item != null &&
                MessageBox.Show(string.Format(MaktabaUtil.GetString("deleteResearchItemMsg"), item.Title), MaktabaUtil.GetString("researches"),
                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                DeleteItem(item);
            }
        }
        #endregion Event Handlers
    }
}
