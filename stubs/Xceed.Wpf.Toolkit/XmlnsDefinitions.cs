// Stand-in for the Xceed.Wpf.Toolkit library, written for LorraTec: only the members LorraTec calls.
// Maps the toolkit's XAML namespace onto this assembly's CLR namespaces.

using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit.PropertyGrid")]
