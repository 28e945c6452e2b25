// Shared parts of the Syncfusion stand-ins: tappable labels and colour properties.
using System;
using Xamarin.Forms;

namespace Syncfusion
{
    internal static class Ui
    {
        public static Label Tappable(string text, Action tapped)
        {
            var label = new Label { Text = text };
            if (tapped != null)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => tapped();
                label.GestureRecognizers.Add(tap);
            }
            return label;
        }

        public static BindableProperty Color(string name, Type owner)
        {
            return BindableProperty.Create(name, typeof(Color), owner, Xamarin.Forms.Color.Default);
        }

        public static string Display(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path) || item is string)
            {
                return item?.ToString();
            }
            var property = item.GetType().GetProperty(path);
            if (property != null)
            {
                return property.GetValue(item)?.ToString();
            }
            var field = item.GetType().GetField(path);
            return field != null ? field.GetValue(item)?.ToString() : item.ToString();
        }
    }
}
