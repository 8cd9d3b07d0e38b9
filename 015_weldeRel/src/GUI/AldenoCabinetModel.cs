namespace weldeRel.GUI
{
    using System.Collections.Generic;
    using System.ServiceModel;

    using Classes;

    using Commands;

    using Data;

    using Ext;

    using Util;

    /// <summary>
    /// View model of a cabinet. Its drawers are read from the server on first use (narrowed by
    /// SearchFilter) and again after Refresh; "Drawers" and "FilesAndDirectorys" are raised when
    /// they change.
    /// </summary>
    public class AldenoCabinetModel : DocModelBase
    {
        private readonly bool _isInStoreDialog;

        private List<AldenoDrawerTreeViewView> _drawers;

        private string _searchFilter = string.Empty;

        public AldenoCabinetModel(AldenoCabinet cabinet, bool isInStoreDialog = false)
        {
            Cabinet = cabinet;
            _isInStoreDialog = isInStoreDialog;
            HasChildren = cabinet.HasChildren;
        }

        public AldenoCabinet Cabinet { get; set; }

        public override long CabID => Cabinet.CabinetID;

        public override long DocID => -1;

        public override DocType DocType => DocType.Cabinet;

        public override string DisplayName
        {
            get { return Cabinet.Name; }
            set
            {
                if (Cabinet.Name != value)
                {
                    Cabinet.Name = value;
                    Changed("DisplayName");
                }
            }
        }

        private bool _hasChildren;

        public bool HasChildren
        {
            get { return _hasChildren; }
            set
            {
                if (_hasChildren != value)
                {
                    _hasChildren = value;
                    Changed("HasChildren");
                }
            }
        }

        public string SearchFilter
        {
            get { return _searchFilter; }
            set { _searchFilter = value ?? string.Empty; }
        }

        /// <summary>
        /// The cabinet's drawers as tree nodes, read from the server on first use.
        /// </summary>
        public List<AldenoDrawerTreeViewView> Drawers
        {
            get
            {
                if (_drawers == null)
                    _drawers = LoadDrawers();
                return _drawers;
            }
        }

        /// <summary>
        /// What the content grid shows for a cabinet: its drawers.
        /// </summary>
        public List<AldenoDocModel> FilesAndDirectories
        {
            get { return Drawers.ConvertAll(d => (AldenoDocModel)d.Doc); }
        }

        private List<AldenoDrawerTreeViewView> LoadDrawers()
        {
            var ret = new List<AldenoDrawerTreeViewView>();
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoDrawer> drawers = client.DocGetAllDrawersByCabinet(CabID, SearchFilter, true, true);
                    if (drawers != null)
                        drawers.ForEach(d => ret.Add(new AldenoDrawerTreeViewView(new AldenoDrawerModel(d), _isInStoreDialog)));
                    // A filter may hide every drawer, which does not mean the cabinet is empty.
                    if (string.IsNullOrWhiteSpace(SearchFilter))
                        HasChildren = ret.Count > 0;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoCabinetModel", "Failed to talk to server in LoadDrawers");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Drops the loaded drawers; the views read them again.
        /// </summary>
        public void Refresh()
        {
            _drawers = null;
            Changed("Drawers");
            Changed("FilesAndDirectorys");
        }

        /// <summary>
        /// Back to the state before the first load: nothing loaded, children as the server said.
        /// </summary>
        public void InitializeToEmptyLoading()
        {
            _drawers = null;
            SearchFilter = string.Empty;
            HasChildren = Cabinet.HasChildren;
        }

        public void AldenoDrawerCreate(AldenoDrawer theDrawer)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    theDrawer.CabinetID = CabID;
                    client.DocSaveDrawerToDB(theDrawer);
                    HasChildren = true;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoCabinetModel", "Failed to talk to server in AldenoDrawerCreate");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            Refresh();
        }

        public void Delete()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.CabinetDelete(Cabinet);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoCabinetModel", "Failed to talk to server in Delete");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        /// <summary>
        /// Reads the current user's permissions on the cabinet again.
        /// </summary>
        public void RefreshEffectivePermissions()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoCabinet cab = client.CabinetRetrieve(CabID);
                    if (cab != null)
                        Cabinet.Permissions = cab.Permissions;
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("AldenoCabinetModel", "Failed to talk to server in RefreshEffectivePermissions");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
