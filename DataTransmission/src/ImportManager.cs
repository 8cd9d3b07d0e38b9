/*
 * Reads a JSON array of form DTOs and converts each to an entity with its failures; ToList runs
 * every conversion, including profile creation and syncing, before returning.
 */
using DataAccess.EntityModel;
using DataTransmission.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DataTransmission
{
    public class ImportManager
    {
        public static IEnumerable<ImportFormResult> Import(string fileName)
        {
            string jsonData = System.IO.File.ReadAllText(fileName);
            var transferableForms = JsonConvert.DeserializeObject<IEnumerable<DTO.Form>>(jsonData);
            return transferableForms.Select(tf=>tf.ToEntityObject()).ToList();
        }
    }
}
