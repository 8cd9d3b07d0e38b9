/*
 * Shows the details of one OCR queue item by making the given model the DataContext for the
 * markup's bindings, and the Close button reports true through CloseOutAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlOcrQueueItemDetail.xaml
    /// </summary>
    public partial class UserControlOcrQueueItemDetail : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Leaves DataContext unset, so bindings use whatever context the control inherits from its
        /// parent.
        /// </summary>
        public UserControlOcrQueueItemDetail()
        {
            this.InitializeComponent();
        }

        public UserControlOcrQueueItemDetail(weldeRel.GUI.Client.AldenoOcrQueueItemModel item)
            : this()
        {
            this.DataContext = item;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        /// <summary>
        /// The empty default handler lets btnClose_Click raise the event without a null check.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

        public Window CurentWindow { get; set; }
        public string Title { get { return StringExt.GetStringFromResource("OcrQueueItemsDetailTitle"); } set { } }

        #endregion
    }
}
