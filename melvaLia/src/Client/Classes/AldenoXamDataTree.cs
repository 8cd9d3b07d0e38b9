/*
 * Delays scrolling the active node into view until the next arrange pass, when layout has settled.
 * It then scrolls only if the node is not among the panel's visible nodes. SetActiveNode stores
 * the requested node, ArrangeOverride runs the check, and the stored node is cleared after one
 * attempt.
 */
using System.Windows;
using Infragistics.Controls.Menus;

namespace melvaLia.GUI.Client.Classes
{
    public class AldenoXamDataTree : XamDataTree
    {
        XamDataTreeNode _nodeToScroll;

        bool IsNodeVisible(XamDataTreeNode node)
        {
            if (Panel == null)
                return false;

            return Panel.VisibleNodes.Contains(node);
        }

        void ScrollNodeIntoViewIfNotVisible()
        {
            if (_nodeToScroll == null)
                return;

            if (!IsNodeVisible(_nodeToScroll))
                ScrollNodeIntoView(_nodeToScroll);

            _nodeToScroll = null;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            Size result = base.ArrangeOverride(arrangeBounds);
            ScrollNodeIntoViewIfNotVisible();
            return result;
        }

        protected override void SetActiveNode(XamDataTreeNode node, TreeInvokeAction action, bool scrollToView)
        {
            if (scrollToView)
                _nodeToScroll = node;
            // Passing false stops the base class from scrolling at once, so the deferred check in
            // ArrangeOverride does the only scroll.
            base.SetActiveNode(node, action, false);
        }
    }
}
