using System.Windows.Controls;

using weldeRel.Classes;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Shows the retention of the selected document as text; the Edit Retention button raises
    /// aldenoCommands.EditRetention, which the host window handles.
    /// </summary>
    public partial class UserControlViewDocRetention : UserControl
    {
        private IDocumentRetention _doc;

        public UserControlViewDocRetention()
        {
            InitializeComponent();
        }

        public IDocumentRetention Doc
        {
            get
            {
                return _doc;
            }
            set
            {
                _doc = value;
                // Rebinds even for the same item, so a changed retention is shown again.
                grdRetention.DataContext = null;
                grdRetention.DataContext = value;
            }
        }
    }
}
