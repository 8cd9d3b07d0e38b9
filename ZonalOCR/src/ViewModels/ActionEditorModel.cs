using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// One step of an automated route (cabinet, drawer or folder) as the ActionEditor shows it. The
    /// account, cabinet and drawer above it are kept so the step can tell where it lies; folders are
    /// chained through Previous and Next by the RelatedCollection that holds them.
    /// </summary>
    public class ActionEditorModel : ViewModelBase, IRelatedItem<ActionEditorModel>
    {
        public ActionEditorModel(RouteView routeView, RouteView account)
            : this(routeView, account, null, null)
        {
        }

        public ActionEditorModel(RouteView routeView, RouteView account, ActionEditorModel cabinetEditor)
            : this(routeView, account, cabinetEditor, null)
        {
        }

        public ActionEditorModel(RouteView routeView, RouteView account, ActionEditorModel cabinetEditor, ActionEditorModel drawerEditor)
        {
            RouteView = routeView;
            Account = account;
            CabinetEditor = cabinetEditor;
            DrawerEditor = drawerEditor;
            SelectPath = new RelayCommand(SelectPathCommand);
        }

        public RouteView RouteView { get; private set; }

        public RouteView Account { get; private set; }

        public ActionEditorModel CabinetEditor { get; private set; }

        public ActionEditorModel DrawerEditor { get; private set; }

        public ActionEditorModel Previous { get; set; }

        public ActionEditorModel Next { get; set; }

        /// <summary>Picks an existing folder (exact location) in the document store.</summary>
        public ICommand SelectPath { get; set; }

        /// <summary>
        /// The location the folder is chosen under: the previous folder's path, else the drawer's
        /// name under the cabinet's.
        /// </summary>
        public string ParentPath
        {
            get
            {
                if (Previous != null && !string.IsNullOrEmpty(Previous.RouteView.Path))
                {
                    return Previous.RouteView.Path;
                }

                var cabinet = CabinetEditor != null ? CabinetEditor.RouteView.Name : null;
                var drawer = DrawerEditor != null ? DrawerEditor.RouteView.Name : null;
                return string.IsNullOrEmpty(drawer) ? cabinet : cabinet + "\\" + drawer;
            }
        }

        private void SelectPathCommand()
        {
            try
            {
                var path = string.IsNullOrEmpty(RouteView.Path) ? ParentPath : RouteView.Path;
                var dialog = new SelectLocationDialog(path, true, string.IsNullOrEmpty(RouteView.Path));
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    RouteView.Path = dialog.GetSelectedPath();
                    RouteView.AldenoRouteId = dialog.GetSelectedNodeId();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }
    }
}
