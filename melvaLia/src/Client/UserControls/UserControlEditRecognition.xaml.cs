using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Edits a recognition: its name, the drawer and file profiles it fills, and per field the
    /// attribute it writes, the regular expressions that find the value in the OCR text and the
    /// strings deleted from what was found. The edit works on a copy; OK writes it into the model
    /// and saves it on the server (DocSaveRecognition), Cancel leaves the model as it was.
    /// </summary>
    public partial class UserControlEditRecognition : UserControl, IClosableInPageControl
    {
        private readonly AldenoRecognitionModel _model;
        private readonly List<AldenoRecognitionModel> _existing;
        private readonly ObservableCollection<AldenoRecognitionField> _fields = new ObservableCollection<AldenoRecognitionField>();
        private readonly Dictionary<long, List<AldenoAttribute>> _attributesByProfile = new Dictionary<long, List<AldenoAttribute>>();
        private AldenoRecognitionField _currentField;
        private bool _loading;

        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlEditRecognition(AldenoRecognitionModel recognition, List<AldenoRecognitionModel> existingRecognitions)
        {
            InitializeComponent();

            _model = recognition;
            _existing = existingRecognitions ?? new List<AldenoRecognitionModel>();

            txtName.Text = _model.Recognition.DisplayName;
            foreach (AldenoRecognitionField field in _model.Recognition.Fields ?? new List<AldenoRecognitionField>())
                _fields.Add(CopyField(field));
            lstFields.ItemsSource = _fields;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            Task.Factory.StartNew(() =>
            {
                List<AldenoProfile> profiles = null;
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    if (client != null)
                    {
                        try
                        {
                            profiles = client.DocGetAllProfiles();
                        }
                        catch (EndpointNotFoundException ex)
                        {
                            DebugLogger.WriteLine("UserControlEditRecognition", "Failed to talk to server in UserControl_Loaded");
                            DebugLogger.WriteException(ex);
                        }
                        catch (FaultException<AldenoServerError> ex)
                        {
                            AldenoUtil.RunServerErrorHandler(ex.Detail);
                        }
                    }
                }
                Dispatcher.BeginInvoke((Action)(() => ShowProfiles(profiles ?? new List<AldenoProfile>())));
            });
        }

        private void ShowProfiles(List<AldenoProfile> profiles)
        {
            _loading = true;
            cmbProfileDrawer.ItemsSource = profiles;
            cmbProfileFile.ItemsSource = profiles;
            cmbProfileDrawer.SelectedItem = profiles.FirstOrDefault(p => p.ProfileID == _model.Recognition.ProfileIdDrawer);
            cmbProfileFile.SelectedItem = profiles.FirstOrDefault(p => p.ProfileID == _model.Recognition.ProfileIdFile);
            _loading = false;

            IsEnabled = true;
            if (_fields.Count > 0)
                lstFields.SelectedIndex = 0;
        }

        #region Fields

        private static AldenoRecognitionField CopyField(AldenoRecognitionField field)
        {
            return new AldenoRecognitionField
            {
                Id = field.Id,
                DisplayName = field.DisplayName,
                RecognitionId = field.RecognitionId,
                AttributeIdDrawer = field.AttributeIdDrawer,
                AttributeIdFile = field.AttributeIdFile,
                RegularExpressions = (field.RegularExpressions ?? new List<AldenoRecognitionFieldExpression>())
                    .Select(x => new AldenoRecognitionFieldExpression { RegularExpression = x.RegularExpression }).ToList(),
                DeleteStrings = (field.DeleteStrings ?? new List<AldenoRecognitionFieldDeleteString>())
                    .Select(x => new AldenoRecognitionFieldDeleteString { DeleteString = x.DeleteString, Count = x.Count }).ToList(),
            };
        }

        private void btnAddField_Click(object sender, RoutedEventArgs e)
        {
            var field = new AldenoRecognitionField
            {
                DisplayName = string.Format("Field {0}", _fields.Count + 1),
                RecognitionId = _model.Recognition.Id,
            };
            _fields.Add(field);
            lstFields.SelectedItem = field;
            txtFieldName.Focus();
            txtFieldName.SelectAll();
        }

        private void btnRemoveField_Click(object sender, RoutedEventArgs e)
        {
            var field = lstFields.SelectedItem as AldenoRecognitionField;
            if (field != null)
                _fields.Remove(field);
        }

        private void lstFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CommitFieldName();
            _currentField = lstFields.SelectedItem as AldenoRecognitionField;
            ShowCurrentField();
        }

        private void ShowCurrentField()
        {
            _loading = true;
            grdField.IsEnabled = _currentField != null;
            txtFieldName.Text = _currentField != null ? _currentField.DisplayName : string.Empty;
            lstExpressions.ItemsSource = _currentField != null ? _currentField.RegularExpressions : null;
            lstDeleteStrings.ItemsSource = _currentField != null ? _currentField.DeleteStrings : null;
            ShowAttributes(cmbAttributeDrawer, cmbProfileDrawer.SelectedItem as AldenoProfile, _currentField != null ? _currentField.AttributeIdDrawer : -1);
            ShowAttributes(cmbAttributeFile, cmbProfileFile.SelectedItem as AldenoProfile, _currentField != null ? _currentField.AttributeIdFile : -1);
            _loading = false;
        }

        private void CommitFieldName()
        {
            if (_currentField != null && _currentField.DisplayName != txtFieldName.Text)
            {
                _currentField.DisplayName = txtFieldName.Text;
                lstFields.Items.Refresh();
            }
        }

        private void txtFieldName_LostFocus(object sender, RoutedEventArgs e)
        {
            CommitFieldName();
        }

        #endregion

        #region Profiles and attributes

        private List<AldenoAttribute> GetAttributes(AldenoProfile profile)
        {
            if (profile == null)
                return new List<AldenoAttribute>();

            List<AldenoAttribute> attributes;
            if (!_attributesByProfile.TryGetValue(profile.ProfileID, out attributes))
            {
                attributes = new List<AldenoAttribute>();
                using (ServerTasksClient client = this.GetServerTaskClient())
                {
                    if (client != null)
                    {
                        try
                        {
                            attributes = client.GetProfileAttributesByID(profile.ProfileID) ?? new List<AldenoAttribute>();
                        }
                        catch (EndpointNotFoundException ex)
                        {
                            DebugLogger.WriteLine("UserControlEditRecognition", "Failed to talk to server in GetAttributes");
                            DebugLogger.WriteException(ex);
                        }
                        catch (FaultException<AldenoServerError> ex)
                        {
                            AldenoUtil.RunServerErrorHandler(ex.Detail);
                        }
                    }
                }
                _attributesByProfile[profile.ProfileID] = attributes;
            }
            return attributes;
        }

        private void ShowAttributes(ComboBox combo, AldenoProfile profile, long selectedAttributeId)
        {
            List<AldenoAttribute> attributes = GetAttributes(profile);
            combo.ItemsSource = attributes;
            combo.SelectedItem = attributes.FirstOrDefault(a => a.AttributeID == selectedAttributeId);
        }

        private void cmbProfileDrawer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loading)
                return;
            // Another profile has other attributes: the fields' drawer attributes no longer apply.
            foreach (AldenoRecognitionField field in _fields)
                field.AttributeIdDrawer = -1;
            ShowCurrentField();
        }

        private void cmbProfileFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_loading)
                return;
            foreach (AldenoRecognitionField field in _fields)
                field.AttributeIdFile = -1;
            ShowCurrentField();
        }

        private void cmbAttributeDrawer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var attribute = cmbAttributeDrawer.SelectedItem as AldenoAttribute;
            if (!_loading && _currentField != null)
                _currentField.AttributeIdDrawer = attribute != null ? attribute.AttributeID : -1;
        }

        private void cmbAttributeFile_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var attribute = cmbAttributeFile.SelectedItem as AldenoAttribute;
            if (!_loading && _currentField != null)
                _currentField.AttributeIdFile = attribute != null ? attribute.AttributeID : -1;
        }

        #endregion

        #region Expressions and delete strings

        private void btnAddExpression_Click(object sender, RoutedEventArgs e)
        {
            string expression = txtExpression.Text;
            if (_currentField == null || string.IsNullOrEmpty(expression))
                return;

            try
            {
                new Regex(expression);
            }
            catch (ArgumentException ex)
            {
                txtError.ShowText("The regular expression is not valid: " + ex.Message);
                return;
            }

            HideError();
            _currentField.RegularExpressions.Add(new AldenoRecognitionFieldExpression { RegularExpression = expression });
            lstExpressions.Items.Refresh();
            txtExpression.Clear();
        }

        private void btnRemoveExpression_Click(object sender, RoutedEventArgs e)
        {
            var expression = lstExpressions.SelectedItem as AldenoRecognitionFieldExpression;
            if (_currentField != null && expression != null)
            {
                _currentField.RegularExpressions.Remove(expression);
                lstExpressions.Items.Refresh();
            }
        }

        private void btnAddDeleteString_Click(object sender, RoutedEventArgs e)
        {
            if (_currentField == null || string.IsNullOrEmpty(txtDeleteString.Text))
                return;

            int count;
            if (!int.TryParse(txtDeleteCount.Text, out count) || count < 0)
            {
                txtError.ShowText("The count must be a whole number, 0 or more.");
                return;
            }

            HideError();
            _currentField.DeleteStrings.Add(new AldenoRecognitionFieldDeleteString { DeleteString = txtDeleteString.Text, Count = count });
            lstDeleteStrings.Items.Refresh();
            txtDeleteString.Clear();
            txtDeleteCount.Text = "0";
        }

        private void btnRemoveDeleteString_Click(object sender, RoutedEventArgs e)
        {
            var deleteString = lstDeleteStrings.SelectedItem as AldenoRecognitionFieldDeleteString;
            if (_currentField != null && deleteString != null)
            {
                _currentField.DeleteStrings.Remove(deleteString);
                lstDeleteStrings.Items.Refresh();
            }
        }

        #endregion

        #region OK / Cancel

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CommitFieldName();

            string name = (txtName.Text ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                txtError.ShowText("Please enter a name for the recognition.");
                return;
            }
            // Another recognition (not this one) may not have the same name.
            if (_existing.Any(r => r != _model && r.Recognition.Id != _model.Recognition.Id
                && string.Equals(r.Recognition.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
            {
                txtError.ShowText("A recognition with this name already exists.");
                return;
            }
            if (_fields.Any(f => string.IsNullOrWhiteSpace(f.DisplayName)))
            {
                txtError.ShowText("Every field needs a name.");
                return;
            }
            if (_fields.Any(f => f.RegularExpressions.Count == 0))
            {
                txtError.ShowText("Every field needs at least one regular expression.");
                return;
            }

            var drawerProfile = cmbProfileDrawer.SelectedItem as AldenoProfile;
            var fileProfile = cmbProfileFile.SelectedItem as AldenoProfile;

            _model.Recognition.DisplayName = name;
            _model.Recognition.ProfileIdDrawer = drawerProfile != null ? drawerProfile.ProfileID : -1;
            _model.Recognition.ProfileIdFile = fileProfile != null ? fileProfile.ProfileID : -1;
            _model.Recognition.Fields = _fields.ToList();
            _model.Save();

            CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        private void HideError()
        {
            txtError.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Recognition"; }
            set { }
        }

        #endregion
    }
}
