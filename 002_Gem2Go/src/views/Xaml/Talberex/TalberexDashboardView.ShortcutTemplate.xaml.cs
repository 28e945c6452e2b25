/*
 * Builds, in code, the template for one dashboard shortcut tile: a tappable StackLayout holding a
 * rounded Frame with an icon label above a text label. Tile size and tap command bind to the
 * view's own BindingContext through source: this. Icon, text and command parameter bind to each
 * tile's item context. LookupResource supplies the frame colours, checking this view's resources
 * before the application's.
 */
using gem2go.data.sql;
using MvvmHelpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex
{
	public partial class TalberexDashboardView : ViewContainer
	{
		private object LoadShortcutTemplate()
		{
			var shortcutLayout = new StackLayout();
			// Height and width bind to the same ShortcutSize, so the tile stays square.
			shortcutLayout.SetBinding(VisualElement.HeightRequestProperty, new Binding("BindingContext.ShortcutSize", source: this));
			shortcutLayout.SetBinding(VisualElement.WidthRequestProperty, new Binding("BindingContext.ShortcutSize", source: this));

			var tapGesture = new TapGestureRecognizer();
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShortcutCommand", source: this));
			// The "." path passes the tile's own BindingContext, so the command receives the
			// tapped item.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			shortcutLayout.GestureRecognizers.Add(tapGesture);

			var frame = new Frame
			{
				HasShadow = false,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BorderColor = (Color)LookupResource("TalberexLightBlue"),
				BackgroundColor = (Color)LookupResource("TalberexLightBlue"),
				CornerRadius = 10f,
				Margin = new Thickness(5),
				Padding = new Thickness(10)
			};

			var contentLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.Center
			};

			var iconLabel = new FontAwesomeIconTextLabel();
			iconLabel.SetDynamicResource(Label.TextColorProperty, "White");
			// nameof yields only "FontChar", so the path resolves against each item's context, not
			// against menuItem.
			iconLabel.SetBinding(Label.TextProperty, new Binding(nameof(menuItem.FontChar)));
			// The icon hides when the item has none, leaving only the text centred.
			iconLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(menuItem.HasFontAwesomeIcon)));
			iconLabel.SetValue(TextLabel.CustomFontProperty, TextLabel.FontStyle.FontAwesomeRegular);
			iconLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 40d);
			iconLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			iconLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			contentLayout.Children.Add(iconLabel);

			var textLabel = new TextLabel();
			textLabel.SetBinding(Label.TextProperty, new Binding(nameof(menuItem.Text)));
			textLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
			textLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
			// Long names are cut at the end so they stay on the fixed-size tile.
			textLabel.SetValue(Label.LineBreakModeProperty, LineBreakMode.TailTruncation);
			textLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
			textLabel.SetDynamicResource(Label.TextColorProperty, "White");
			contentLayout.Children.Add(textLabel);

			frame.Content = contentLayout;
			shortcutLayout.Children.Add(frame);

			return shortcutLayout;
		}

		private object LookupResource(string key)
		{
			// A key in this view's resources overrides one of the same name app-wide; a key in
			// neither makes the indexer throw.
			if (Resources.TryGetValue(key, out var value))
				return value;
			return Application.Current.Resources[key];
		}
	}
}
