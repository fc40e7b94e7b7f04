// Stand-in for the RedCorners.Forms library: the page and view classes the app's screens are built from.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using RedCorners.Forms.Systems;
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public enum UIStatusBarStyles { Default, DarkContent, BlackOpaque }

    /// <summary>The space FixTopPadding/FixBottomPadding reserve: the notch area (NotchSystem.ExtraPadding, this phone has no notch of its own).</summary>
    static class Insets
    {
        public static double Top(bool fix) => fix ? NotchSystem.Instance.ExtraPadding.Top : 0;
        public static double Bottom(bool fix) => fix ? NotchSystem.Instance.ExtraPadding.Bottom : 0;
        public static BindableProperty Flag(string name, Type owner) =>
            BindableProperty.Create(name, typeof(bool), owner, false, propertyChanged: (b, o, n) => ((IVisualElementController)b).InvalidateMeasure(Xamarin.Forms.Internals.InvalidationTrigger.MeasureChanged));
    }

    /// <summary>
    /// A ContentView that can be a tab of a TabGroup (Title, Icon, SelectedIcon, IsVisibleAsTab,
    /// ShowTabCommand), keeps clear of the notch (FixTopPadding/FixBottomPadding), and gets
    /// OnStart/OnStop when the ContentPage2 holding it appears and disappears.
    /// </summary>
    public class ContentView2 : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ContentView2));
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(ContentView2));
        public static readonly BindableProperty SelectedIconProperty = BindableProperty.Create(nameof(SelectedIcon), typeof(ImageSource), typeof(ContentView2));
        public static readonly BindableProperty IsVisibleAsTabProperty = BindableProperty.Create(nameof(IsVisibleAsTab), typeof(bool), typeof(ContentView2), true);
        public static readonly BindableProperty ShowTabCommandProperty = BindableProperty.Create(nameof(ShowTabCommand), typeof(ICommand), typeof(ContentView2));
        public static readonly BindableProperty FixTopPaddingProperty = Insets.Flag(nameof(FixTopPadding), typeof(ContentView2));
        public static readonly BindableProperty FixBottomPaddingProperty = Insets.Flag(nameof(FixBottomPadding), typeof(ContentView2));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public ImageSource SelectedIcon { get => (ImageSource)GetValue(SelectedIconProperty); set => SetValue(SelectedIconProperty, value); }
        /// <summary>False keeps the view out of the tab bar; it can still be selected.</summary>
        public bool IsVisibleAsTab { get => (bool)GetValue(IsVisibleAsTabProperty); set => SetValue(IsVisibleAsTabProperty, value); }
        /// <summary>Run when the user picks this tab in the tab bar; when it cannot execute, the tab is not switched to.</summary>
        public ICommand ShowTabCommand { get => (ICommand)GetValue(ShowTabCommandProperty); set => SetValue(ShowTabCommandProperty, value); }
        public bool FixTopPadding { get => (bool)GetValue(FixTopPaddingProperty); set => SetValue(FixTopPaddingProperty, value); }
        public bool FixBottomPadding { get => (bool)GetValue(FixBottomPaddingProperty); set => SetValue(FixBottomPaddingProperty, value); }

        public virtual void OnStart() { }
        public virtual void OnStop() { }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            double extra = Insets.Top(FixTopPadding) + Insets.Bottom(FixBottomPadding);
            var size = base.OnMeasure(widthConstraint, heightConstraint - extra);
            return new SizeRequest(new Size(size.Request.Width, size.Request.Height + extra), new Size(size.Minimum.Width, size.Minimum.Height + extra));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double top = Insets.Top(FixTopPadding);
            base.LayoutChildren(x, y + top, width, Math.Max(0, height - top - Insets.Bottom(FixBottomPadding)));
        }
    }

    /// <summary>
    /// A ContentPage that keeps clear of the notch, starts and stops the views and models it shows
    /// as it appears and disappears, and routes the hardware back button to its model's OnBack.
    /// </summary>
    public class ContentPage2 : ContentPage
    {
        public static readonly BindableProperty UIStatusBarStyleProperty = BindableProperty.Create(nameof(UIStatusBarStyle), typeof(UIStatusBarStyles), typeof(ContentPage2), UIStatusBarStyles.Default);
        public static readonly BindableProperty FixTopPaddingProperty = Insets.Flag(nameof(FixTopPadding), typeof(ContentPage2));
        public static readonly BindableProperty FixBottomPaddingProperty = Insets.Flag(nameof(FixBottomPadding), typeof(ContentPage2));

        readonly List<ContentView2> startedViews = new List<ContentView2>();
        readonly List<BindableModel> startedModels = new List<BindableModel>();

        public UIStatusBarStyles UIStatusBarStyle { get => (UIStatusBarStyles)GetValue(UIStatusBarStyleProperty); set => SetValue(UIStatusBarStyleProperty, value); }
        public bool FixTopPadding { get => (bool)GetValue(FixTopPaddingProperty); set => SetValue(FixTopPaddingProperty, value); }
        public bool FixBottomPadding { get => (bool)GetValue(FixBottomPaddingProperty); set => SetValue(FixBottomPaddingProperty, value); }

        /// <summary>The page's model: its BindingContext, else its content's.</summary>
        BindableModel Model => BindingContext as BindableModel ?? Content?.BindingContext as BindableModel;

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double top = Insets.Top(FixTopPadding);
            base.LayoutChildren(x, y + top, width, Math.Max(0, height - top - Insets.Bottom(FixBottomPadding)));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Stop();
            Collect(this);
            foreach (var model in startedModels.ToArray())
                Run(model.OnStart);
            foreach (var view in startedViews.ToArray())
                Run(view.OnStart);
        }

        protected override void OnDisappearing()
        {
            Stop();
            base.OnDisappearing();
        }

        void Stop()
        {
            foreach (var view in startedViews)
                Run(view.OnStop);
            foreach (var model in startedModels)
                Run(model.OnStop);
            startedViews.Clear();
            startedModels.Clear();
        }

        void Collect(Element element)
        {
            if ((element == this || element is ContentView2) && element.BindingContext is BindableModel model && !startedModels.Contains(model))
                startedModels.Add(model);
            if (element is ContentView2 view)
                startedViews.Add(view);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Collect(child);
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception ex) { ex.Log(); }
        }

        /// <summary>Back goes to the model's OnBack (true = handled; the default closes the page); without a model, Xamarin.Forms' own handling.</summary>
        protected override bool OnBackButtonPressed() =>
            Model?.OnBack() == true || base.OnBackButtonPressed();
    }

    public class Frame2 : Frame
    {
        public static readonly BindableProperty ShadowRadiusProperty = BindableProperty.Create(nameof(ShadowRadius), typeof(float), typeof(Frame2), 4f);
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(Frame2), Color.Black);

        public float ShadowRadius { get => (float)GetValue(ShadowRadiusProperty); set => SetValue(ShadowRadiusProperty, value); }
        public Color ShadowColor { get => (Color)GetValue(ShadowColorProperty); set => SetValue(ShadowColorProperty, value); }
    }

    /// <summary>An image that runs Command (with CommandParameter) when tapped; SendClicked is the tap.</summary>
    public class ImageButton2 : ContentView
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton2),
            propertyChanged: (b, o, n) => ((ImageButton2)b).image.Source = (ImageSource)n);
        public static readonly BindableProperty ImageMarginProperty = BindableProperty.Create(nameof(ImageMargin), typeof(Thickness), typeof(ImageButton2), default(Thickness),
            propertyChanged: (b, o, n) => ((ImageButton2)b).image.Margin = (Thickness)n);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton2));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ImageButton2));

        readonly Image image = new Image { Aspect = Aspect.AspectFit };

        public ImageButton2() => Content = image;

        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Thickness ImageMargin { get => (Thickness)GetValue(ImageMarginProperty); set => SetValue(ImageMarginProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>The tap: runs Command with CommandParameter when the button is enabled and the command can execute.</summary>
        public void SendClicked()
        {
            var command = Command;
            if (IsEnabled && command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }

    /// <summary>A 1-unit-high line in its Color.</summary>
    public class HorizontalLine : BoxView
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 1));
    }

    /// <summary>A 1-unit-wide line in its Color.</summary>
    public class VerticalLine : BoxView
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(1, 0));
    }

    /// <summary>A shadow strip fading downwards, under a header.</summary>
    public class HorizontalShadow : BoxView
    {
        public HorizontalShadow() =>
            Background = new LinearGradientBrush(new GradientStopCollection
            {
                new GradientStop(Color.FromRgba(0, 0, 0, 0.15), 0),
                new GradientStop(Color.Transparent, 1),
            }, new Point(0, 0), new Point(0, 1));

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 4));
    }

    /// <summary>An entry for a numeric code of Length digits.</summary>
    public class CodeEntry : Entry
    {
        public static readonly BindableProperty LengthProperty = BindableProperty.Create(nameof(Length), typeof(int), typeof(CodeEntry), 6,
            propertyChanged: (b, o, n) => ((CodeEntry)b).MaxLength = (int)n);

        public CodeEntry()
        {
            Keyboard = Keyboard.Numeric;
            MaxLength = Length;
        }

        public int Length { get => (int)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
    }

    /// <summary>A plain multi-line editor.</summary>
    public class SimpleEditor : Editor { }
}
