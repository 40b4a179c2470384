/*
 * Gives derived types one Set helper that stores a value and raises PropertyChanged named after
 * the calling property, doing neither when the value is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OPC.AutoWeighingSystem.Business.PropertyUI
{
    /// <summary>
    /// Raises PropertyChanged for the bound notify types.
    /// </summary>
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            // Raised after the store, so handlers read the new value.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
