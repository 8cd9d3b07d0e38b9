/*
 * A WPF control for editing which templates a cabinet has active. The constructor stores the
 * cabinet, fills AviableLibs from the template libraries and binds the control to itself. Choosing
 * a library in the combo box rebinds the template list to that library. The center buttons remove
 * templates from the cabinet's active collection, or copy selected or all library templates into
 * it while skipping ids already there. The bottom buttons save the active list, raise
 * CloseOutAction, or do both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using weldeRel.GUI;
using weldeRel.Ext;
using melvaLia.GUI.Client;


namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlActivateTemplates.xaml
    /// </summary>
    public partial class UserControlActivateTemplates : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Add and Remove act directly on this cabinet's ActiveTemplates, so the edits remain in
        /// that collection even when the control closes without saving.
        /// </summary>
        AldenoCabinetModel _dCab;
        AldenoTemplateLibraryDecorator _selectedLib = null;
        public string CabName
        {
            get
            {
                return _dCab.DisplayName;
            }
        }

        /// <summary>
        /// Two public properties used for data binding
        /// </summary>
        public ObservableCollection<AldenoTemplateModel> ActiveTemplates
        {
            get { return _dCab.ActiveTemplates; }
        }

        public List<AldenoTemplateModel> Templates
        {
            get 
            {
                // With no library selected, a new empty list is returned, so "move all" then adds
                // nothing.
                return _selectedLib  == null ? new List<AldenoTemplateModel>() : _selectedLib.Templates; 
            }
        }

        public ObservableCollection<AldenoTemplateLibraryDecorator> AviableLibs { get; set; }

        /// <summary>
        /// Main constructor. Aquires cabinet to aply template for
        /// </summary>
        /// <param name="cab"></param>
        public UserControlActivateTemplates(AldenoCabinetModel cab)
        {
            _dCab = cab;
            InitializeComponent();
            // AviableLibs is filled before DataContext is set, so the first binding pass already
            // sees the libraries.
            LoadTemplateLibs();

            //FInal preparation for binding
            this.DataContext = this;
        }

        private void LoadTemplateLibs()
        {
            AviableLibs = new ObservableCollection<AldenoTemplateLibraryDecorator>(AldenoTemplateLibraryDecorator.TemplateLibraries);
        }

        #region Event handlers

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox _cb = sender as ComboBox;
            object item = _cb.SelectedItem;

            // If the selected item is not a library, this gives null, which empties Templates and
            // the template list box.
            _selectedLib = item as AldenoTemplateLibraryDecorator;

            lbxTemplates.DataContext = _selectedLib;
        }
        #endregion

        #region IClosableInPageControl Members

        public event Action<bool>  CloseOutAction;
        void CallClosing()
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        public System.Windows.Window CurentWindow
        {
            get;
            set;
        }

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("ActivateTemplatesTitle");
            }
            // Assigned values are ignored, and the title always comes from the resource string.
            set
            {

            }
        }
        #endregion

        private void BottomRowBUttonHandler(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            // The action depends on the button name. Any button except btnCancel saves, and any
            // except btnApply closes. So btnApply only saves, btnCancel only closes, and any other
            // button saves and then closes.
            if ((sender as Button).Name != "btnCancel")
               SetCabinetTemplateRelation();

            if (btn.Name != "btnApply")
              CallClosing();
        }

        private void SetCabinetTemplateRelation()
        {
            _dCab.SaveActiveTemplateList();
        }

        private void CenterRowButtonHandler(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn.Name == "btnRemove") //Remove Template
            {
                // The selection is copied first, because removing items from ActiveTemplates while
                // enumerating SelectedItems would change that selection in the middle of the loop.
                List<AldenoTemplateModel> localActiveTemplates = new List<AldenoTemplateModel>();
                foreach (object o in lbxActiveTemplates.SelectedItems)
                    localActiveTemplates.Add(o as AldenoTemplateModel);

                foreach (AldenoTemplateModel item in localActiveTemplates)
                    _dCab.ActiveTemplates.Remove(item);
            }
            else //Move template/s to Aviable
            {
                List<AldenoTemplateModel> localTemplaetList;
                if (btn.Name == "btnMoveLeft") //Mvoe one template to Active list
                {
                    localTemplaetList = new List<AldenoTemplateModel>();
                    foreach (object o in lbxTemplates.SelectedItems)
                        localTemplaetList.Add(o as AldenoTemplateModel);
                }
                else
                    localTemplaetList = Templates.ToList();  // Move all templates to Active list


                // Ids are checked against a snapshot taken before this click. For example, active
                // {1,2} plus chosen {2,3} adds only 3.
                List<AldenoTemplateModel> lst = _dCab.ActiveTemplates.ToList();
                localTemplaetList.ForEach(i =>
                {
                    if (!(lst.Exists(c => c.TemplateId == i.TemplateId))) // Prevent duplicats in Active templates
                        _dCab.ActiveTemplates.Add(i);
                });
            }
        }
    }
}
