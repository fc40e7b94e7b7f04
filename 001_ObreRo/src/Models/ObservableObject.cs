/*
 * Base for bindable models: SetProperty stores a new value only when it differs from the old one
 * and passes the optional validator. It then runs the optional callback and raises PropertyChanged
 * with the calling property's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ObreRo.Models
{
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true only when the value was stored; setting the same value returns false and
        /// raises nothing.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null,
            Func<T, T, bool> validateValue = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            // The validator receives the old and new values, and returning false rejects the
            // change without notifying.
            if (validateValue != null && !validateValue(backingStore, value))
                return false;

            backingStore = value;
            // The callback runs after the store and before listeners are notified.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
