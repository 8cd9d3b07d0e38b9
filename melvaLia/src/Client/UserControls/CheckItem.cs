using System.ComponentModel;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// One line of a check-box list (cabinets, drawers): the item and whether it is ticked.
    /// </summary>
    public class CheckItem<T> : INotifyPropertyChanged
    {
        private bool _isChecked;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Item { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsChecked"));
            }
        }
    }
}
