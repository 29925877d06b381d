using System.ComponentModel;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// Base class for all ViewModel classes in the application. It provides support for 
    /// property change notifications. This class is 
    /// abstract.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Wraps the name so derived view models can raise notices with a string.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copies the handler first so a subscriber leaving between the check and the call
            // cannot cause a null call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion // INotifyPropertyChanged Members
    }
}
