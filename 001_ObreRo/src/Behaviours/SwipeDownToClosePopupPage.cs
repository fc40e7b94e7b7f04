using System.Windows.Input;
using Xamarin.Forms;

namespace ObreRo.Behaviours
{
    /// <summary>
    /// A downward pan on the view moves ParentView with the finger; let go past a third of its
    /// height and CloseCommand runs, otherwise ParentView springs back.
    /// </summary>
    public class SwipeDownToClosePopupPage : Behavior<View>
    {
        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(SwipeDownToClosePopupPage));
        public static readonly BindableProperty ParentViewProperty = BindableProperty.Create(nameof(ParentView), typeof(View), typeof(SwipeDownToClosePopupPage));

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public View ParentView
        {
            get => (View)GetValue(ParentViewProperty);
            set => SetValue(ParentViewProperty, value);
        }

        readonly PanGestureRecognizer pan = new PanGestureRecognizer();

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            pan.PanUpdated += OnPanUpdated;
            bindable.GestureRecognizers.Add(pan);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.GestureRecognizers.Remove(pan);
            pan.PanUpdated -= OnPanUpdated;
            base.OnDetachingFrom(bindable);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            var view = ParentView;
            if (view == null)
                return;

            if (e.StatusType == GestureStatus.Running)
            {
                // Only downward moves follow the finger.
                view.TranslationY = e.TotalY > 0 ? e.TotalY : 0;
                return;
            }

            if (e.StatusType != GestureStatus.Completed && e.StatusType != GestureStatus.Canceled)
                return;

            // The popup may be shown again, so the view is put back in place either way.
            if (e.StatusType == GestureStatus.Completed && view.TranslationY > view.Height / 3)
                CloseCommand?.Execute(null);
            view.TranslationY = 0;
        }
    }
}
