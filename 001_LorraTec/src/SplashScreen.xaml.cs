using System.Windows;
using System.Windows.Controls;

namespace LorraTec
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            // Builds the window from SplashScreen.xaml, its only source of content.
            InitializeComponent();
        }
    }
}
