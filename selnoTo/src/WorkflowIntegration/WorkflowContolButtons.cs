/*
 * Builds one image-only button for closing automated workflows and shows or hides it in the area
 * after a XamTabControl's tab items. The same button instance is reused each time. Showing adds it
 * to the horizontal StackPanel already in PostTabItemContent, or to a new panel when that content
 * is absent or is not a StackPanel. Hiding removes it from that panel. Both public methods return
 * false and do nothing when the tab control is null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Ribbon;

namespace selnoTo.WorkflowIntegration
{
    class WorkflowContolButtons
    {
        private ButtonTool _closeWorkflowButton;

        public WorkflowContolButtons(XamRibbonWindow window, RoutedEventHandler closeWorkflowButtonCallback)
        {
            InitCloseWorkflowButton(window, closeWorkflowButtonCallback);
        }

        private void InitCloseWorkflowButton(XamRibbonWindow window, RoutedEventHandler closeWorkflowButtonCallback)
        {
            _closeWorkflowButton = new ButtonTool();
            // The pack URI loads close16x16.png, built as a resource into the selnoTo assembly.
            _closeWorkflowButton.SmallImage = (ImageSource)new ImageSourceConverter().ConvertFromString("pack://application:,,,/selnoTo;component/Resource/close16x16.png");
            _closeWorkflowButton.Cursor = Cursors.Hand;
            _closeWorkflowButton.Click += closeWorkflowButtonCallback;
            _closeWorkflowButton.CommandTarget = window;
            _closeWorkflowButton.BorderThickness = new Thickness(0);
            _closeWorkflowButton.Margin = new Thickness(8, 0, 0, 0);
            _closeWorkflowButton.ToolTip = "Close Automated Workflows";
            _closeWorkflowButton.Background = Brushes.Transparent;
            // Setting both the maximum and the minimum ribbon sizing to ImageOnly keeps the button
            // drawn as its icon alone at every ribbon size.
            _closeWorkflowButton.SetValue(RibbonGroup.MaximumSizeProperty, RibbonToolSizingMode.ImageOnly);
            _closeWorkflowButton.SetValue(RibbonGroup.MinimumSizeProperty, RibbonToolSizingMode.ImageOnly);
        }

        public bool ShowCloseWorkflowButton(XamTabControl tabControl)
        {
            return UpdateXamTabControl(tabControl, AddCloseWorkflowButtonToTabControl);
        }

        public bool HideCloseWorkflowButton(XamTabControl tabControl)
        {
            return UpdateXamTabControl(tabControl, RemoveCloseWorkflowButtonFromTabControl);
        }

        private bool UpdateXamTabControl(XamTabControl tabControl, Action<XamTabControl> updateXamTabControlMethod)
        {
            if (tabControl != null)
            {
                updateXamTabControlMethod(tabControl);
                return true;
            }
            return false;
        }

        private void AddCloseWorkflowButtonToTabControl(XamTabControl tabControl)
        {
            var stackPanel = GetActiveStackPanel(tabControl);
            // The Contains check prevents adding the button twice, which WPF would reject because
            // an element can have only one logical parent.
            if (!stackPanel.Children.Contains(_closeWorkflowButton))
                stackPanel.Children.Add(_closeWorkflowButton);

            // Assigning the panel back matters when GetActiveStackPanel has just created it;
            // otherwise this sets the same object again.
            tabControl.PostTabItemContent = stackPanel;
        }

        private void RemoveCloseWorkflowButtonFromTabControl(XamTabControl tabControl)
        {
            var stackPanel = GetActiveStackPanel(tabControl);
            // The panel stays in place as the content even when it becomes empty.
            if (stackPanel.Children.Contains(_closeWorkflowButton))
                stackPanel.Children.Remove(_closeWorkflowButton);

            tabControl.PostTabItemContent = stackPanel;
        }

        private StackPanel GetActiveStackPanel(XamTabControl tabControl)
        {
            StackPanel stackPanel;
            if (tabControl.PostTabItemContent != null && (tabControl.PostTabItemContent is StackPanel))
            {
                stackPanel = tabControl.PostTabItemContent as StackPanel;
            }
            else
            {
                // Content that is not a StackPanel is replaced once the caller assigns this new
                // panel to PostTabItemContent.
                stackPanel = new StackPanel();
                stackPanel.Orientation = Orientation.Horizontal;
            }
            return stackPanel;
        }
    }
}
