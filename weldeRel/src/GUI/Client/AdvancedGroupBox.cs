/*
 * A GroupBox that wraps a string header in a Label carrying the box's DataContext and IsEnabled.
 * Afterwards it keeps that Label's IsEnabled in step with the box.
 */
using weldeRel.Ext;
using System.Windows;
using System.Windows.Controls;

namespace weldeRel.GUI.Client
{
    public class AdvancedGroupBox : GroupBox
    {
        private Label header = null;

        public AdvancedGroupBox()
        {
            IsEnabledChanged += new DependencyPropertyChangedEventHandler(AdvancedGroupBox_IsEnabledChanged);
        }

        void AdvancedGroupBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (header != null)
            {
                header.IsEnabled = IsEnabled;
            }
        }

        protected override void OnHeaderChanged(object oldHeader, object newHeader)
        {
            if (newHeader is string)
            {
                header = new Label() { Content = newHeader, DataContext = DataContext , IsEnabled = IsEnabled};
                // Assigning Header re-enters this method with the Label, which is not a string, so
                // that second call goes to the base handling.
                Header = header;
            }
            else
            {
                base.OnHeaderChanged(oldHeader, newHeader);
            }
        }
    }
}
