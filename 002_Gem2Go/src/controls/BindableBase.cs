/*
 * Base for objects bound to views: SetProperty stores a new value and raises PropertyChanged under
 * the name of the calling property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Gem2Go
{
    /// <summary>
    /// Object whose property setters tell bindings about their changes.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A value equal by the default comparer changes nothing and raises no event. It returns
        /// true only on a real change, so a setter can run follow-up work conditionally.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
