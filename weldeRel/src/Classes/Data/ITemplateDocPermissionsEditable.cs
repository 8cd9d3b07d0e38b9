/*
 * A smaller permission-editing contract: display name, permission list, load and save, with no
 * document, cabinet or change event.
 */
using System.Collections.Generic;
using weldeRel.GUI.Client;
namespace weldeRel.Classes.Data {
    public interface ITemplateDocPermissionsEditable {
        string DisplayName { get; set; }
        List<AldenoDocPermissionsModel> Permissions { get; set; }
        void LoadPermissions();
        void SavePermissions();
    }
}
