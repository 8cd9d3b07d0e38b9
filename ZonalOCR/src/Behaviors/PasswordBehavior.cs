/*
 * Keeps a bindable Password property and the attached PasswordBox's password in step, because
 * PasswordBox.Password cannot be bound directly. Changes flow both ways, and the _skipUpdate flag
 * stops each direction from echoing the value back to the other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZonalOCR.Behaviors
{
    public class PasswordBehavior : Behavior<PasswordBox>
    {
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string),
            typeof(PasswordBehavior), new PropertyMetadata(null));

        private bool _skipUpdate = false;

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.AssociatedObject.PasswordChanged += PasswordBox_PasswordChanged;
        }

        protected override void OnDetaching()
        {
            base.AssociatedObject.PasswordChanged -= PasswordBox_PasswordChanged;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Before attachment there is no box to write to, so a value set then is stored but
            // never pushed; OnAttached does not push it later either.
            if (base.AssociatedObject == null) { return; }
            base.OnPropertyChanged(e);

            if (e.Property == PasswordProperty && !this._skipUpdate)
            {
                this._skipUpdate = true;
                base.AssociatedObject.Password = e.NewValue as string;
                this._skipUpdate = false;
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The flag is set so that the OnPropertyChanged this assignment raises does not write
            // the same string back into the box.
            this._skipUpdate = true;
            this.Password = base.AssociatedObject.Password;
            this._skipUpdate = false;
        }
    }
}
