using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Shows one item of the full-text queue, opened from the queue list.
    /// </summary>
    public partial class UserControlFtsQueueItemDetail : UserControl, IClosableInPageControl
    {
        public UserControlFtsQueueItemDetail()
        {
            this.InitializeComponent();
        }

        public UserControlFtsQueueItemDetail(AldenoFtsQueueItemModel item)
            : this()
        {
            // The markup shows the whole item through a ContentControl bound to this context.
            this.DataContext = item;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction = (b) => { };

        public Window CurentWindow { get; set; }
        public string Title { get { return StringExt.GetStringFromResource("FtsQueueItemsDetailTitle"); } set { } }

        #endregion
    }
}
