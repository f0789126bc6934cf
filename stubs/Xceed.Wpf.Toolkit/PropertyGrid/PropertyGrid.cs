// Stand-in for the Xceed.Wpf.Toolkit library, written for LorraTec: only the members LorraTec calls.
// A small property editor built in code: one row per browsable property, grouped by category.

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// Lists the public browsable properties of <see cref="SelectedObject"/> grouped by category,
    /// each with an editor bound to the property.
    /// </summary>
    public class PropertyGrid : UserControl
    {
        /// <summary>Identifies the <see cref="SelectedObject"/> dependency property.</summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Rebuild()));

        /// <summary>Identifies the <see cref="ShowSearchBox"/> dependency property.</summary>
        public static readonly DependencyProperty ShowSearchBoxProperty =
            DependencyProperty.Register("ShowSearchBox", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));

        /// <summary>Identifies the <see cref="ShowSortOptions"/> dependency property.</summary>
        public static readonly DependencyProperty ShowSortOptionsProperty =
            DependencyProperty.Register("ShowSortOptions", typeof(bool), typeof(PropertyGrid), new PropertyMetadata(true));

        /// <summary>Creates an empty grid.</summary>
        public PropertyGrid()
        {
            Rebuild();
        }

        /// <summary>The object whose properties are shown and edited.</summary>
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>Accepted for compatibility; this grid has no search box.</summary>
        public bool ShowSearchBox
        {
            get { return (bool)GetValue(ShowSearchBoxProperty); }
            set { SetValue(ShowSearchBoxProperty, value); }
        }

        /// <summary>Accepted for compatibility; this grid has no sort options.</summary>
        public bool ShowSortOptions
        {
            get { return (bool)GetValue(ShowSortOptionsProperty); }
            set { SetValue(ShowSortOptionsProperty, value); }
        }

        private void Rebuild()
        {
            var panel = new StackPanel();
            object target = SelectedObject;
            if (target != null)
            {
                var properties = TypeDescriptor.GetProperties(target).Cast<PropertyDescriptor>()
                    .Where(p => p.IsBrowsable);

                // GroupBy keeps categories in the order they first appear; OrderBy is stable.
                foreach (var category in properties.GroupBy(p => p.Category))
                {
                    panel.Children.Add(new TextBlock
                    {
                        Text = category.Key,
                        FontWeight = FontWeights.Bold,
                        Background = Brushes.Gainsboro,
                        Padding = new Thickness(4, 2, 4, 2),
                    });
                    foreach (var property in category.OrderBy(OrderOf))
                    {
                        panel.Children.Add(CreateRow(target, property));
                    }
                }
            }

            Content = new ScrollViewer
            {
                Content = panel,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            };
        }

        private static int OrderOf(PropertyDescriptor property)
        {
            var order = property.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute;
            return order == null ? int.MaxValue : order.Order;
        }

        private static UIElement CreateRow(object target, PropertyDescriptor property)
        {
            string description = property.Description;
            var row = new Grid { Margin = new Thickness(4, 2, 4, 4) };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            row.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            row.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var name = new TextBlock { Text = property.DisplayName, VerticalAlignment = VerticalAlignment.Center };
            row.Children.Add(name);

            FrameworkElement editor = CreateEditor(target, property);
            Grid.SetColumn(editor, 1);
            row.Children.Add(editor);

            // Each description appears as a gray note under its own row and as a tooltip, whereas
            // Xceed's PropertyGrid shows the selected property's description in one pane below the
            // grid.
            if (!string.IsNullOrEmpty(description))
            {
                name.ToolTip = description;
                editor.ToolTip = description;
                var note = new TextBlock
                {
                    Text = description,
                    Foreground = Brushes.Gray,
                    FontSize = 10,
                    TextWrapping = TextWrapping.Wrap,
                };
                Grid.SetRow(note, 1);
                Grid.SetColumnSpan(note, 2);
                row.Children.Add(note);
            }
            return row;
        }

        private static FrameworkElement CreateEditor(object target, PropertyDescriptor property)
        {
            var binding = new Binding(property.Name)
            {
                Source = target,
                Mode = property.IsReadOnly ? BindingMode.OneWay : BindingMode.TwoWay,
                ValidatesOnExceptions = true,
            };

            var source = property.Attributes[typeof(ItemsSourceAttribute)] as ItemsSourceAttribute;
            if (source != null)
            {
                var items = (IItemsSource)Activator.CreateInstance(source.Type);
                var combo = new ComboBox
                {
                    ItemsSource = items.GetValues(),
                    SelectedValuePath = "Value",
                    DisplayMemberPath = "DisplayName",
                    IsEnabled = !property.IsReadOnly,
                };
                combo.SetBinding(Selector.SelectedValueProperty, binding);
                return combo;
            }

            // The binding converts typed text through the property type's TypeConverter.
            binding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
            // Every property without an ItemsSourceAttribute gets a plain TextBox whatever its
            // type, whereas Xceed's PropertyGrid picks an editor by type, such as a check box for
            // bool and a combo box for enums.
            var text = new TextBox { IsReadOnly = property.IsReadOnly };
            text.SetBinding(TextBox.TextProperty, binding);
            return text;
        }
    }
}
