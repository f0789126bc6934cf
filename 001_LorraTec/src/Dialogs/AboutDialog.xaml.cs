/*
 * Backs an about window that binds to its own Credits and Version properties and opens clicked
 * hyperlinks outside the app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace LorraTec.Dialogs
{
	public partial class AboutDialog : Window
	{
		private IList<Credit> _Credits;

		public AboutDialog() : base()
		{
			InitializeComponent();

			LorraTec.Utilities.MaktabaUtil.InitLanguage(this.Resources);

			_Credits = new List<Credit>();
			_Credits.Add(new Credit() { Name = "Alex Morgan", Email = "contact@contributor.example , www.contributor.example", Title = "Analysis and Testing" });
			_Credits.Add(new Credit() { Name = "Sam Turner", Title = "Software Developer" });
			// Set after the list is filled, because a List does not tell bindings about items
			// added later.
			DataContext = this;
		}

		private void CloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
		{
			System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.AbsoluteUri));
			// Stops the window from also trying to navigate to the link itself.
			e.Handled = true;
		}

		public IList<Credit> Credits { get { return _Credits; } }

		public string Version
		{
			get
			{
				System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
				return "Version: " + assembly.GetName().Version;
			}
		}
	}
}
