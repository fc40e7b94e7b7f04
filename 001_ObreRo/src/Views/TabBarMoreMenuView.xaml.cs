/*
 * Builds a popup listing tab-bar items as tappable rows in the moreMenu grid and reports the
 * choice through the SelectItem event, while OnDismissCommand raises Dismiss. The constructor
 * reads font size and colours from application resources once, and ShowMoreMenu then rebuilds the
 * rows from a given list. Each row's tap runs OnSelectItemCommand with that item's list index.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObreRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TabBarMoreMenuView : PopupPage
	{
		double _fontSize;
		Color _textColor;
		Color _selectedTextColor;

		public event EventHandler<int> SelectItem;
		public event EventHandler Dismiss;

		public TabBarMoreMenuView()
		{
			InitializeComponent();

			// A missing resource key leaves the field at its default, so the font size stays 0 and
			// the colours stay the default Color.
			object fontSize;
			Application.Current.Resources.TryGetValue("FontSizeL", out fontSize);
			if (fontSize != null)
			{
				_fontSize = (double)fontSize;
			}

			object textColor;
			Application.Current.Resources.TryGetValue("Accent24", out textColor);
			if (textColor != null)
			{
				_textColor = (Color)textColor;
			}

			object selectedTextColor;
			Application.Current.Resources.TryGetValue("Accent1", out selectedTextColor);
			if (selectedTextColor != null)
			{
				_selectedTextColor = (Color)selectedTextColor;
			}
		}

		public void ShowMoreMenu(List<CustomTabBarItem> moreMenuItems, int selectedIndex)
		{
			// Clearing both children and row definitions lets the popup be reshown without stale
			// rows piling up.
			moreMenu.Children.Clear();
			moreMenu.RowDefinitions.Clear();
			var row = 0;

			foreach (var moreMenuItem in moreMenuItems)
			{
				// A per-iteration copy, so each tap recognizer carries its own index, which is the
				// item's position in moreMenuItems rather than its grid row.
				var buttonIndex = row;

				var stack = new StackLayout
				{
					Padding = new Thickness(15, 10),
					Margin = 0,
					Spacing = 15,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Orientation = StackOrientation.Horizontal,
					GestureRecognizers =
					{
						new TapGestureRecognizer()
						{
							Command = this.OnSelectItemCommand,
							CommandParameter = buttonIndex,
						}
					}
				};

				var image = new Image
				{
					Source = moreMenuItem.MenuImage,
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 28,
					WidthRequest = 28
				};

				var title = new Label()
				{
					FontSize = _fontSize,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(0, 2, 0, 0),
					Text = moreMenuItem.Text,
					TextColor = selectedIndex == buttonIndex ? _selectedTextColor : _textColor,
					FontAttributes = selectedIndex == buttonIndex ? FontAttributes.Bold : FontAttributes.None
				};

				stack.Children.Add(image);
				stack.Children.Add(title);

				moreMenu.Children.Add(stack);
				moreMenu.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
				// Rows are placed bottom-up: with 3 items, item 0 goes to row 2, item 1 to row 1
				// and item 2 to row 0, so the first item is drawn lowest.
				stack.SetValue(Grid.RowProperty, moreMenuItems.Count - row++ - 1);
				stack.SetValue(Grid.ColumnProperty, 0);
			}
		}


		protected virtual void OnSelectItem(int selectedIndex)
		{
			SelectItem?.Invoke(this, selectedIndex);
		}

		protected virtual void OnDismiss()
		{
			Dismiss?.Invoke(this, EventArgs.Empty);
		}

		public Command OnDismissCommand
		{
			get
			{
				return new Command(() => OnDismiss());
			}
		}

		public Command<int> OnSelectItemCommand
		{
			// Each get builds a new Command instance.
			get
			{
				return new Command<int>((i) => OnSelectItem(i));
			}
		}
	}
}
