/*
 * A Button whose static constructor makes WPF look up a default style keyed to CrossButton instead
 * of Button.
 */
using System.Windows.Controls;
using System.Windows;

namespace LorraTec.Utilities
{
    public class CrossButton : Button
    {
        static CrossButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CrossButton), new FrameworkPropertyMetadata(typeof(CrossButton)));
        }

        public CrossButton()
            : base()
        {

        }
    }
}
