/*
 * Writes the profile attributes of the drawers, folders and files in a set of cabinets to a CSV
 * file in the given directory. ExportProfileData pages through each cabinet's drawers and collects
 * one record per document: drawers directly, and folders and files through a depth-first walk of
 * each drawer's children. AddHeadersAndRecord grows the shared header and record lists.
 * WriteProfileDataToCSV appends each page's rows to one dated file, and then both lists are reset.
 * Failures come back as a list of messages, and an empty list means success.
 */
using CSVGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using Log4NetSingleton;

namespace weldeRel.Classes.Util
{
    public class ExportProfileDataToCsv
    {
        private static readonly string LoggerName = typeof (ExportProfileDataToCsv).FullName;
        /// <summary>
        /// The display name given to the inserted path attribute. The backtick is stripped from
        /// headers and keys, so the path column gets an empty header, and it never counts as a
        /// value that keeps a row.
        /// </summary>
        private static string PathName = "`";

        public static List<string> ExportProfileData(string path, string fileName, List<AldenoCabinet> cabinets, bool exportDrawers, bool exportFolders, bool exportFiles)
        {
            try
            {
                if (Log4NetSingleton.Log.IsDebugEnabled)
                {
                    Log4NetSingleton.Log.Debug(string.Format("Path: {0}, File Name {1}, Cabinet Count: {2}, Export =>> Drawers: {3}, Folders: {4}, Files: {5}", path, fileName, cabinets.Count, exportDrawers, exportFolders, exportFiles));
                }
                var exportProfileErrors = new List<string>();
                // With no document kind selected, nothing is read from the server and a single
                // message is returned.
                if (!exportDrawers && !exportFolders && !exportFiles)
                {
                    "No selection provided for profiles to export".Warn(LoggerName);
                    exportProfileErrors.Add("No export option selected. Please select at least one option and ");
                    return exportProfileErrors;
                }

                var headers = new List<string>();
                var records = new List<Dictionary<string, string>>();
                // One server client serves every cabinet and page, and it is disposed when all of
                // them are done.
                using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                {
                    foreach (var cabinet in cabinets)
                    {
                        // We added the paging because in some scenarios this was timing out and we wanted to reduce the stress for writing this file
                        var selectMore = true;
                        int pageIndex = 0, pageSize = 1000;
                        while (selectMore)
                        {
                            // Pages of 1000 drawers are requested until an empty page comes back; the server
                            // takes the position of the page's first drawer.
                            var drawers = serverClient.DocGetSetOfDrawersByCabinet(cabinet.CabinetID, null, true, pageIndex * pageSize, pageSize);

                            if (drawers.Count() != 0)
                            {
                                foreach (var aldenoDrawer in drawers)
                                {
                                    if (exportDrawers)
                                    {
                                        var drawerProfile = serverClient.DocGetProfileData(aldenoDrawer.DocID, 0);
                                        var drawerAttributes = drawerProfile.Attributes;
                                        // The document's display name is inserted first, so its
                                        // column comes first in the header list.
                                        drawerAttributes.Insert(0, new AldenoAttribute { DisplayName = PathName, Value = aldenoDrawer.DisplayName });

                                        AddHeadersAndRecord(headers, records, drawerAttributes);
                                    }
                                    if (exportFolders || exportFiles)
                                    {
                                        // The walk starts at the drawer itself, whose children are
                                        // its folders and files.
                                        RecursiveRetrieveAttributesFromDocs(serverClient, headers, records, aldenoDrawer.DocID, exportFolders, exportFiles);
                                    }
                                }
                                // Each page is written as soon as it is read, and then the lists
                                // are replaced so that only one page of records is held at a time;
                                // every page and cabinet is appended to the same file.
                                WriteProfileDataToCSV(headers, records, path);

                                headers = new List<string>();
                                records = new List<Dictionary<string, string>>();

                                pageIndex++;
                            }
                            else
                            {
                                selectMore = false;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ex.Error(LoggerName);
                // Any failure, including a locked output file, is logged and reported as one
                // message; pages written before it stay in the file.
                return new List<string> {"The export failed; sorry for the inconvenience."};
            }
            return new List<string>();
        } //public static List<string> ExportProfileData(string path, string fileName, List<AldenoCabinet> cabinets, bool exportDrawers, bool exportFolders, bool exportFiles)

        private static void WriteProfileDataToCSV(List<string> headers, List<Dictionary<string, string>> records, string path)
        {
            var csv = new DictionaryCSV(headers, records.ToArray());

            try
            {
                // In append mode, repeated exports on the same day add to one file; slashes in the
                // short date become dashes because '/' cannot appear in a file name.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(System.IO.Path.Combine(path, DateTime.Now.ToShortDateString().Replace('/', '-') + " Exported Profile Data.csv"), true))
                {
                    sw.WriteLine(csv.GetCsvString());
                }
            }
            catch (System.IO.IOException ex)
            {
                // A locked file is logged and the error is passed on, so the export reports failure.
                ex.Warn("File is being used by another process.");
                throw;
            }
        } //private static void WriteProfileDataToCSV(List<string> headers, List<Dictionary<string, string>> records, string path)

        private static void RecursiveRetrieveAttributesFromDocs(ServerTasksClient client, List<string> headers, List<Dictionary<string, string>> records, long docId, bool exportFolders, bool exportFiles)
        {
            // The children are fetched once and used for both the folder pass and the file pass.
            var directoriesAndfiles = client.DocGetChildrenByParent(docId, true);
            if (exportFolders || exportFiles)
                {
                    foreach (var directory in directoriesAndfiles.Directories)
                    {
                        if (exportFolders)
                        {
                            var drawerProfile = client.DocGetProfileData(directory.DocID, 0);
                            var drawerAttributes = drawerProfile.Attributes;
                            drawerAttributes.Insert(0, new AldenoAttribute { DisplayName = PathName, Value = directory.DisplayName });

                            AddHeadersAndRecord(headers, records, drawerAttributes);
                        }
                        // Recursion goes into every folder even when only files are exported, so
                        // files at any depth are reached; a folder's own row comes before the rows
                        // of its contents.
                        RecursiveRetrieveAttributesFromDocs(client, headers, records, directory.DocID, exportFolders, exportFiles);
                    }
                }

                // This folder's files are added after all of its subfolders have been walked.
                if (exportFiles)
                {
                    foreach (var file in directoriesAndfiles.Files)
                    {
                        var drawerProfile = client.DocGetProfileData(file.DocID, 0);
                        var drawerAttributes = drawerProfile.Attributes;
                        drawerAttributes.Insert(0, new AldenoAttribute() { DisplayName = PathName, Value = file.DisplayName });

                        AddHeadersAndRecord(headers, records, drawerAttributes);
                    }
                }
        }

        private static void AddHeader(List<string> headers, string header)
        {
            if (!headers.Contains(header))
            {
                headers.Add(header);
            }
        }

        private static void AddHeadersAndRecord(List<string> headers, List<Dictionary<string, string>> records, List<AldenoAttribute> attributes)
        {
            var record = new Dictionary<string, string>();
            // Headers are added in first-seen order with backticks stripped, and a header already
            // in the list is not added twice.
            attributes.Select(x => x.DisplayName).ToList().ForEach(header => AddHeader(headers, header.Replace("`", "")));
            bool keepRecord = false;
            attributes.ForEach(attr =>
                {
                    // A record is kept only when an attribute whose name does not start with a
                    // backtick has a value, so a row that holds only the path is dropped.
                    if (!string.IsNullOrEmpty(attr.Value) && attr.DisplayName[0] != '`')
                    {
                        keepRecord = true;
                    }
                    // Attributes whose names match once the backtick is stripped overwrite each
                    // other, and the last value wins.
                    record[attr.DisplayName.Replace("`", "")] = attr.Value;
                });
            if (keepRecord)
            {
                records.Add(record);
            }
        }
    } //public class ExportProfileDataToCsv
}
