/*
 * Bindable menu item holding an icon, a caption, a selected-state icon and a changed flag; Caption
 * and IsChanged can be overridden.
 */
using System.Windows;
using GalaSoft.MvvmLight;

namespace ZonalOCR.ViewModels
{
    public class MenuItemViewModel : ViewModelBase, IMenuItem
    {
        public string Icon { get; set; }
        public virtual string Caption { get; set; }
        public string SelectedStateIcon { get; set; }
        public virtual bool IsChanged { get; set; }
    }
}
