/*
 * Backs a confirmation popup that uses the base class's sidebar state. On creation it registers a
 * back-button listener with the app's main view model. Cancel and back hide the sidebar, while
 * close and do-later raise their events. The delete-account command calls the client and reports
 * the outcome with an alert.
 */
using System;
using RedCorners.Forms;

using Xamarin.Forms;

namespace ObreRo.ViewModels
{
    public class ConfirmationPopupViewModel : BindableModel
    {
        private string _text;

        /// <summary>
        /// Fixed top offset of 115 with zero on the other sides.
        /// </summary>
        public Thickness Margin => new Thickness(0, 115, 0, 0);

        public event EventHandler Saved;
        public event EventHandler Close;
        public event EventHandler DoLater;

        public string Text
        {
            get => _text;
            set { _text = value; UpdateProperties(); }
        }

        public bool IsConfirmPopup { get; set; }
        public bool ShowHeader { get; set; }

        public ConfirmationPopupViewModel()
        {
            App.Instance.ViewModel.BackButtonListeners.Add(BackButtonListener);
        }

        bool BackButtonListener()
        {
            bool handled = false;

            if (IsSideBarOpen)
            {
                handled = OnBack();
            }

            if (IsSideBarOpen == false)
            {
                App.Instance.ViewModel.BackButtonListeners.Remove(BackButtonListener);
            }

            return handled;
        }

        public override bool OnBack()
        {
            HideSideBarCommand.Execute(null);
            return true;
        }

        [ManualUpdate]
        public Command CancelCommand => new Command(() =>
        {
            HideSideBarCommand.Execute(null);
        });

        [ManualUpdate]
        public Command DeleteAccountCommand => new Command(async () =>
        {
            if (IsBusy)
                return;
            IsBusy = true;
            try
            {
                if (await App.Instance.Client.DeleteAccount())
                {
                    await App.Instance.Client.LogoutAsync();
                    App.Instance.DisplayAlert("Delete profile", "You will be emailed when the process is completed.", "OK");
                }
                else
                {
                    App.Instance.DisplayAlert("Error", $"There was an issue with deleting your account!", "OK");
                }
                
            }
            catch (Exception e)
            {
                // Exceptions are logged and shown as the same error alert, and the busy flag is
                // still cleared.
                e.Log();
                App.Instance.DisplayAlert("Error", $"There was an issue with deleting your account!", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        });
        /// <summary>
        /// Each raiser checks for subscribers first, so with none attached it does nothing.
        /// </summary>
        protected virtual void OnSaved()
        {
            if (Saved != null)
            {
                Saved(this, EventArgs.Empty);
            }
        }

        protected virtual void OnClose()
        {
            if (Close != null)
            {
                Close(this, EventArgs.Empty);
            }
        }

        protected virtual void OnDoLater()
        {
            if (DoLater != null)
            {
                DoLater(this, EventArgs.Empty);
            }
        }

        [ManualUpdate]
        public Command CloseCommand => new Command(() =>
        {
            OnClose();
        });

        [ManualUpdate]
        public Command DoLaterCommand => new Command(() =>
        {
            OnDoLater();
        });
    }
}
