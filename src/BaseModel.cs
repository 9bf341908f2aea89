using System.ComponentModel;

namespace Obbero.TFS.BranchIndicator
{
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value, then raises PropertyChanged with the given name, even when the value
        /// is unchanged.
        /// </summary>
        protected void SetValue<T>(string propertyName, ref T field, T value)
        {
            field = value;
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
