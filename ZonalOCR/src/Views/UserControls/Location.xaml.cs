/*
 * Validates the location view from its cabinet, its drawer and every ActionEditor found in its
 * visual tree, treating any control that does not implement IValidatableView as valid.
 */
using System.Windows.Controls;
using ZonalOCR.Helpers;

namespace ZonalOCR.Views.UserControls
{
    public partial class Location : UserControl, IValidatableView
    {
        public Location()
        {
            InitializeComponent();
        }

        private bool DrawerIsValid()
        {
            var validatableDrawer = ctrlDrawer as IValidatableView;
            return validatableDrawer == null || validatableDrawer.IsValid();
        }

        private bool CabinetIsValid()
        {
            var validatableCabinet = ctrlCabinet as IValidatableView;
            return validatableCabinet == null || validatableCabinet.IsValid();
        }

        public bool IsValid()
        {
            // The non-short-circuit & runs all three checks, so each child can flag its errors
            // even after an earlier check fails.
            return CabinetIsValid() & DrawerIsValid() & FoldersIsValid();
        }

        private bool FoldersIsValid()
        {
            var isValid = true;

            foreach (var actionEditor in VisualHelper.FindVisualChildren<ActionEditor>(this))
            {
                // The drawer is skipped here because DrawerIsValid already validates it.
                if (actionEditor != ctrlDrawer)
                {
                    var validatableActionEditor = actionEditor as IValidatableView;
                    if (validatableActionEditor != null)
                    {
                        var actionEditorIsValid = validatableActionEditor.IsValid();
                        // The &= keeps the loop going after a failure, so every editor still gets
                        // validated.
                        isValid &= actionEditorIsValid;
                    }
                }
            }
            return isValid;
        }
    }
}
