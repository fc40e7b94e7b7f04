/*
 * Shows a small banner over a ListView once it has scrolled further than the large banner's
 * height, measured from the first scroll offset seen after construction or after a new items
 * source. Hook must run first: it stores the views, subscribes to PropertyChanged and Scrolled,
 * and hides the small banner. Scroll events feed ShowCorrectBannerAsync, whose busy flag makes
 * overlapping calls jump to the final state.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections;
using System.ComponentModel;

namespace ObreRo.Views {
	public class OpportunitiesListBannersManager
	{
		ListView list;
		View bannerLarge, bannerSmall;
		volatile bool isBusy = false;
		bool assignOrigin = true;

		public OpportunitiesListBannersManager () {
		}


		public void Hook (ListView list, View bannerLarge, View bannerSmall) {
			this.bannerLarge = bannerLarge;
			this.bannerSmall = bannerSmall;
			this.list = list;

			this.list.PropertyChanged += List_PropertyChanged;

			this.list.Scrolled += List_Scrolled;

			Reset ();
		}

		async void List_Scrolled (object sender, ScrolledEventArgs e) {
			if (assignOrigin) {
				origin = e.ScrollY;
				assignOrigin = false;
			}
			if (this.list.ItemsSource == null) {
				Reset ();
			}
			else {
				await ShowCorrectBannerAsync (true, e.ScrollY);
			}
		}


		/// <summary>
		/// While an animated call is running, another animated call re-enters with force set and
		/// applies its state at once; a non-animated call arriving then is dropped.
		/// </summary>
		async Task ShowCorrectBannerAsync (bool animate, double scrollY, bool force=false) {
			if (isBusy && !force) {
				if (animate) {
					await ShowCorrectBannerAsync (false, scrollY, true);
				}
				return;
			}
			isBusy = true;
			var y = scrollY - origin;
			// With a large banner 200 high and origin 0, scrolling to 250 gives y 250 and shows
			// the small banner, while 150 hides it.
			var shouldShow = y > bannerLarge.Height;
			// A banner that is still hiding (its input already off) counts as hidden, so a show
			// that comes in meanwhile brings it back.
			if (shouldShow && (!bannerSmall.IsVisible || bannerSmall.InputTransparent)) {
				bannerSmall.IsVisible = true;
				bannerSmall.CancelAnimations ();
				if (animate) {
					await Task.WhenAll (
					bannerSmall.FadeTo (1d, Vars.AnimationDuration),
					bannerSmall.TranslateTo (0, 0, Vars.AnimationDuration));
				}
				bannerSmall.TranslationY = 0;
				bannerSmall.Opacity = 1d;
				bannerSmall.InputTransparent = false;
			}
			else if (!shouldShow && bannerSmall.IsVisible) {
				bannerSmall.InputTransparent = true;
				bannerSmall.CancelAnimations ();
				if (animate) {
					await Task.WhenAll (
					bannerSmall.FadeTo (0d, Vars.AnimationDuration),
					bannerSmall.TranslateTo (0, -bannerSmall.Height, Vars.AnimationDuration));
				}
				// A show that came in during the animation turned input back on; the banner then
				// stays shown.
				if (bannerSmall.InputTransparent) {
					bannerSmall.Opacity = 0d;
					bannerSmall.IsVisible = false;
				}
			}
			// A forced call runs inside a busy one, which clears the flag when it ends.
			if (!force)
				isBusy = false;
		}

		object oldSource;
		double origin = 0d;

		void List_PropertyChanged (object sender, PropertyChangedEventArgs e) {
			// Comparing references keeps repeated notices for the same source from resetting the
			// origin.
			if (e.PropertyName == "ItemsSource" && oldSource != list.ItemsSource) {
				oldSource = list.ItemsSource;
				assignOrigin = true;
				Reset ();
			}
		}

		void Reset () {
			bannerSmall.Opacity = 0d;
			bannerSmall.InputTransparent = true;
			bannerSmall.TranslationY = -bannerSmall.Height;
			bannerSmall.IsVisible = false;
			// Scrolls back to the first item so the next origin is taken from the top; any
			// exception is ignored.
			try {
				var source = list.ItemsSource as IList;
				if (source != null && source.Count > 0)
					list.ScrollTo (source[0], ScrollToPosition.Start, false);
			} catch { }
		}
	}
}
