/*
 * Wraps each form in its DTO, turning profile and attribute ids into names, and writes them as one
 * JSON array, replacing any existing file.
 */
using DataTransmission.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DataTransmission
{
    public class ExportManager
    {
        public static void Export(IEnumerable<DataAccess.EntityModel.Form> forms, string fileName)
        {
            string jsonObj = JsonConvert.SerializeObject(forms.Select(f => new Form(f)));
            System.IO.File.WriteAllText(fileName, jsonObj);
        }
    }
}
