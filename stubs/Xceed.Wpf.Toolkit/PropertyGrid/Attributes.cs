// Stand-in for the Xceed.Wpf.Toolkit library, written for LorraTec: only the members LorraTec calls.
// Attributes and item lists that steer how the PropertyGrid shows a property.

using System;
using System.Collections.Generic;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// Sets where a property appears within its category; lower numbers come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PropertyOrderAttribute : Attribute
    {
        /// <summary>Creates the attribute with the given position.</summary>
        /// <param name="order">Position within the category.</param>
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        /// <summary>Position within the category.</summary>
        public int Order { get; private set; }
    }

    /// <summary>
    /// Makes the PropertyGrid edit a property with a drop-down of the values listed by
    /// an <see cref="IItemsSource"/> type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ItemsSourceAttribute : Attribute
    {
        /// <summary>Creates the attribute for the given item source type.</summary>
        /// <param name="type">A type implementing <see cref="IItemsSource"/> with a public parameterless constructor.</param>
        public ItemsSourceAttribute(Type type)
        {
            Type = type;
        }

        /// <summary>The type implementing <see cref="IItemsSource"/>.</summary>
        public Type Type { get; private set; }
    }

    /// <summary>
    /// Lists the values a property may take.
    /// </summary>
    public interface IItemsSource
    {
        /// <summary>Returns the values to offer.</summary>
        ItemCollection GetValues();
    }

    /// <summary>
    /// One choice offered by an <see cref="IItemsSource"/>.
    /// </summary>
    public class Item
    {
        /// <summary>The value stored in the property.</summary>
        public object Value { get; set; }

        /// <summary>The text shown for the value.</summary>
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// The list of choices returned by <see cref="IItemsSource.GetValues"/>.
    /// </summary>
    public class ItemCollection : List<Item>
    {
        /// <summary>Adds a value shown as its own text.</summary>
        /// <param name="value">The value.</param>
        public void Add(object value)
        {
            // base.Add: a plain Add here would pick Add(object) and call itself.
            base.Add(new Item { Value = value, DisplayName = value == null ? string.Empty : value.ToString() });
        }
    }
}
