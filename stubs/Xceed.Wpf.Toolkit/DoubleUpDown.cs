// Stand-in for the Xceed.Wpf.Toolkit library, written for LorraTec: only the members LorraTec calls.
// A numeric text box with up/down buttons, built in code.

using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Edits a nullable double with a text box and up/down buttons, kept within
    /// <see cref="Minimum"/> and <see cref="Maximum"/>.
    /// </summary>
    public class DoubleUpDown : UserControl
    {
        /// <summary>Identifies the <see cref="Value"/> dependency property (binds two-way by default).</summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double?), typeof(DoubleUpDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((DoubleUpDown)d).ShowValue(), CoerceToRange));

        /// <summary>Identifies the <see cref="Minimum"/> dependency property.</summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(DoubleUpDown),
                new PropertyMetadata(double.MinValue, OnRangeChanged));

        /// <summary>Identifies the <see cref="Maximum"/> dependency property.</summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(DoubleUpDown),
                new PropertyMetadata(double.MaxValue, OnRangeChanged));

        /// <summary>Identifies the <see cref="Increment"/> dependency property.</summary>
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(1.0));

        /// <summary>Identifies the <see cref="FormatString"/> dependency property.</summary>
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(DoubleUpDown),
                new PropertyMetadata(null, (d, e) => ((DoubleUpDown)d).ShowValue()));

        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        /// <summary>Creates the control.</summary>
        public DoubleUpDown()
        {
            var up = new RepeatButton { Content = "\u25B2", FontSize = 7, Width = 16, Padding = new Thickness(0) };
            var down = new RepeatButton { Content = "\u25BC", FontSize = 7, Width = 16, Padding = new Thickness(0) };
            up.Click += (s, e) => Step(Increment);
            down.Click += (s, e) => Step(-Increment);
            _text.LostFocus += (s, e) => Commit();
            _text.KeyDown += (s, e) => { if (e.Key == Key.Enter) Commit(); };

            var buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);

            var layout = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Right);
            layout.Children.Add(buttons);
            layout.Children.Add(_text);
            Content = layout;
        }

        /// <summary>The current value, or null when empty.</summary>
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>The smallest allowed value.</summary>
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>The largest allowed value.</summary>
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>The amount the up and down buttons add or subtract (default 1).</summary>
        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>The .NET numeric format used to show the value, e.g. "F0".</summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        private static object CoerceToRange(DependencyObject d, object baseValue)
        {
            var control = (DoubleUpDown)d;
            var value = (double?)baseValue;
            if (value == null) return null;
            if (value.Value > control.Maximum) return control.Maximum;
            if (value.Value < control.Minimum) return control.Minimum;
            return value;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private void Step(double amount)
        {
            // An empty box starts from the lowest sensible value; coercion keeps it in range.
            Value = Value.HasValue ? Value.Value + amount : (Minimum > 0 ? Minimum : 0);
        }

        private void Commit()
        {
            double parsed;
            if (string.IsNullOrWhiteSpace(_text.Text))
            {
                Value = null;
            }
            else if (double.TryParse(_text.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out parsed))
            {
                Value = parsed;
            }
            // Show the stored value again: formats good input and undoes bad input.
            ShowValue();
        }

        private void ShowValue()
        {
            double? value = Value;
            _text.Text = value.HasValue ? value.Value.ToString(FormatString, CultureInfo.CurrentCulture) : string.Empty;
        }
    }
}
