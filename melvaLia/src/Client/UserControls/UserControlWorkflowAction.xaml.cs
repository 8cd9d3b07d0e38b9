/*
 * A WPF user control that shows one workflow action model and raises change notifications when
 * that model is replaced. It sets its data context to itself, so XAML bindings resolve against
 * Action and its other properties; the constructor that takes an action chains to the
 * parameterless one, so the component and connection list exist before the model is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlWorkflowAction.xaml
    /// </summary>
    public partial class UserControlWorkflowAction : UserControl, INotifyPropertyChanged
    {
        #region "Accessors / Modifiers"

        private weldeRel.GUI.WorkflowActionModel _action;
        public weldeRel.GUI.WorkflowActionModel Action
        {
            get { return _action; }
            set
            {
                // A reference-equal assignment raises no notification, so bindings are not
                // refreshed for nothing.
                if (_action != value)
                {
                    _action = value;
                    Changed("Action");
                }
            }
        }

        /// <summary>
        /// These auto-properties raise no PropertyChanged, so bindings to them do not update on
        /// change.
        /// </summary>
        public List<UserControlWorkflowConnection> Connections { get; set; }
        public Point CenterPosition { get; set; }
        public bool IsNew { get; set; }

        #endregion

        #region "Constructors"

        public UserControlWorkflowAction()
        {
            InitializeComponent();

            this.Connections = new List<UserControlWorkflowConnection>();
            this.DataContext = this;
        }

        public UserControlWorkflowAction(weldeRel.GUI.WorkflowActionModel action): this()
        {
            this.Action = action;
        }

        #endregion

        #region "INotifyPropertyChanged"

        protected virtual void Changed(string propertyName)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
