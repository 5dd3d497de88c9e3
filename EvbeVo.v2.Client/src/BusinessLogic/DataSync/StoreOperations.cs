/*
 * Static helpers for local data files on the device: deleting a database file, zipping files and
 * uploading them to the backoffice, exporting SQLite tables to XML backups, wiping the local
 * database and user session, and mailing an attachment to the helpdesk. Paths are resolved through
 * the IFileHelper from IoC, and uploads go through RemoteService.UploadLargeFiles with the sync
 * service's auth token. Both backup exports share one pattern: query rows, turn them into
 * DataTables in a DataSet, write the DataSet as XML into a single zip entry, then write that zip
 * to a local file. BackupDbToServerAsync relies on BackupDb writing Backup.zip before
 * SendBackupToBackoffice reads it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Domain.Entities;
using EvbeVo.v2.Client.Localization;
using Caliburn.Micro;
using Mailjet.Client;
using Mailjet.Client.TransactionalEmails;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace EvbeVo.v2.Client.BusinessLogic.DataSync
{

    public static class StoreOperations
    {
        /// <summary>
        /// Returns false only when resolving the path or deleting throws; the exception is logged
        /// first.
        /// </summary>
        public static async Task<bool> DeleteDb(string DbName)
        {
            try
            {
                var fileHelper = IoC.Get<IFileHelper>();
                var localFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath(DbName);
                fileHelper.Delete(localFilePath);
                return await Task.FromResult(true);
            }
            catch (Exception exception)
            {
                IoC.Get<IAPKLogger>().Error(exception);
                return await Task.FromResult(false);
            }
        }

        /// <summary>
        /// Uploads an existing zip unchanged into a fresh Docstemp/&lt;guid&gt; folder and returns
        /// the upload result, pZipFile and that folder.
        /// </summary>
        public static async Task<Tuple<bool, string, string>> ApplicationFileToBackofficeAsync(ISyncService syncService, Medewerker currentServiceman, string pZipFile)
        {
            // The zip is made already (OperationsTableToXml), so it is uploaded as it is.
            var tempfolder = "Docstemp/" + Guid.NewGuid();
            return new Tuple<bool, string, string>(await RemoteService.UploadLargeFiles(syncService.AuthToken, pZipFile, "", tempfolder, File.ReadAllBytes(await IoC.Get<IFileHelper>().GetLocalFilePath(pZipFile))), pZipFile, tempfolder);
        }

        /// <summary>
        /// Passing a string[] binds to the params overload, so a single file takes the same
        /// zip-and-upload path; a null pFile becomes an array holding null, which that overload
        /// skips.
        /// </summary>
        public static Task<Tuple<bool, string, string>> ApplicationFileToBackofficeAsync(ISyncService syncService, Medewerker currentServiceman, string pZipFile, string pFile)
        {

            try
            {
                // Wraps the single name in an array so the params overload zips it.
                return ApplicationFileToBackofficeAsync(syncService, currentServiceman, pZipFile, new string[] { pFile });
            }
            catch (Exception exception)
            {
                IoC.Get<IAPKLogger>().Error(exception);
            }
            return Task.FromResult(new Tuple<bool, string, string>(false, "", ""));
        }

        /// <summary>
        /// Deletes any old zip first because ZipArchiveMode.Create needs a new file, then adds each
        /// non-empty name as an entry named exactly as given, read from its local path. A null or
        /// empty list still yields an empty zip that is uploaded; on failure the result is (false,
        /// "", "").
        /// </summary>
        public static async Task<Tuple<bool, string, string>> ApplicationFileToBackofficeAsync(ISyncService syncService, Medewerker currentServiceman, string pZipFile, params string[] pFile)
        {
            try
            {

                var zipFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath(pZipFile);
                if (File.Exists(zipFilePath))
                    File.Delete(zipFilePath);
                using (var archive = ZipFile.Open(zipFilePath, ZipArchiveMode.Create))
                {
                    if (pFile != null && pFile.Length > 0)
                    {
                        foreach (var file in pFile)
                        {
                            if (!string.IsNullOrEmpty(file))
                            {
                                var localFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath(file);
                                archive.CreateEntryFromFile(localFilePath, file);
                            }
                        }
                    }
                }
                string dir = currentServiceman.VolledigeNaam;
                var tempfolder = "Docstemp/" + Guid.NewGuid();
                // Uploads under the zip's file name into a fresh Docstemp/<guid> folder; the tuple
                // carries the upload result, the name passed in and that folder.
                return new Tuple<bool, string, string>(await RemoteService.UploadLargeFiles(syncService.AuthToken, Path.GetFileName(zipFilePath), "", tempfolder, File.ReadAllBytes(zipFilePath)), pZipFile, tempfolder);

            }
            catch (Exception exception)
            {
                IoC.Get<IAPKLogger>().Error(exception);
            }
            return await Task.FromResult(new Tuple<bool, string, string>(false, "", ""));
        }

        /// <summary>
        /// Returns the upload result; exceptions from BackupDb or the upload are not caught here
        /// and reach the caller.
        /// </summary>
        public static async Task<bool> BackupDbToServerAsync(ISyncService syncService, IDataService dataService)
        {
            // HideLoading runs in finally, so the loading dialog closes even if BackupDb or the
            // upload throws.
            UserDialogs.Instance.ShowLoading(AppResources.BackupToServer);
            try
            {
                //backup db naar backup zip.
                await BackupDb(syncService, dataService);

                //kopieer naar backoffice.
                var orderFile = await SendBackupToBackoffice(syncService, dataService);

                return orderFile;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Exports every table listed in sqlite_master, in name order, into one DataSet named
        /// Backup; empty tables are left out because BackupTable returns null for them.
        /// </summary>
        private static async Task BackupDb(ISyncService syncService, IDataService dataService)
        {
            var rows = dataService.ExecuteQuery(@"SELECT name FROM sqlite_master WHERE type='table' ORDER BY name;").ToList();

            var dataSet = new DataSet("Backup");
            foreach (var row in rows)
            {
                var table = BackupTable(row.Value<string>("name"));
                if (table != null) dataSet.Tables.Add(table);
            }

            var sw = new System.IO.StringWriter();

            // The whole XML is built in memory before zipping.
            dataSet.WriteXml(sw);

            var zipFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath("Backup.zip");
            using (var compressedFileStream = new MemoryStream())
            {
                //Create an archive and store the stream in memory.
                using (var zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Create, true))
                {
                    // writer.Write(sw) takes the StringWriter as an object and writes its
                    // ToString(), which is the XML text.
                    using (var zipStream = zipArchive.CreateEntry("backup.xml").Open())
                    using (var writer = new StreamWriter(zipStream))
                        writer.Write(sw);
                }
                // Runs after the archive is disposed, which is when the zip's central directory is
                // written; leaveOpen true keeps the MemoryStream usable, and the Seek rewinds it
                // from the end. FileMode.Create overwrites any earlier Backup.zip.
                using (var fileStream = new FileStream(zipFilePath, FileMode.Create))
                {
                    //Copy the compressed archive to the file.
                    compressedFileStream.Seek(0, SeekOrigin.Begin);
                    compressedFileStream.CopyTo(fileStream);
                }
            }

        }

        /// <summary>
        /// Asks for three confirmations and returns false on any No. It then copies the database
        /// file to localstore.backup.db in the same folder, deletes it, disposes the data service,
        /// store and client, clears the stored user credentials and saves the config.
        /// </summary>
        public static async Task<bool> DatabaseDelete()
        {
            try
            {
                var fh = IoC.Get<IFileHelper>();
                var ss = IoC.Get<ISyncService>();
                var dbFile = ss.DbName;
                var response = await UserDialogs.Instance.ConfirmAsync("Weet u zeker dat u de database wilt verwijderen?",

                    okText: AppResources.Yes, cancelText: AppResources.No);
                if (!response)
                    return false;

                var response2 = await UserDialogs.Instance.ConfirmAsync("Is alle data correct ontvangen in de backoffice?",

                   okText: AppResources.Yes, cancelText: AppResources.No);

                if (!response2)
                    return false;

                response2 = await UserDialogs.Instance.ConfirmAsync("Alle gegevens zullen verwijderd worden?\r\n\r\n Doorgaan?",

                   okText: AppResources.Yes, cancelText: AppResources.No);

                if (!response2)
                    return false;

                //kopier de backup db naar een backup
                var localFilePath = await fh.GetLocalFilePath(dbFile);

                // Builds the copy path by replacing the file name inside the full path, so
                // /data/store.db becomes /data/localstore.backup.db; every occurrence of dbFile in
                // the path is replaced.
                var newpath = localFilePath.Replace(dbFile, "localstore.backup.db");

                // If the file is missing, nothing is copied or deleted, but the reset below still
                // runs.
                if (fh.Exists(localFilePath))
                {
                    fh.Copy(localFilePath, newpath);

                    //delete the actual database.

                    fh.Delete(localFilePath);
                }
                //Reset internal state of SyncService
                ss.IsInitialized = false;

                //Dispose Local store database.
                IoC.Get<IDataService>().Dispose();
                // Store and Client are set to null after disposal, so later readers of the sync
                // service see null instead of a disposed object.
                ss.Store.Dispose();
                ss.Store = null;

                //Dispose MobileClient
                ss.Client.Dispose();
                ss.Client = null;

                ss.UserConfig.Password = null;
                ss.UserConfig.UserId = null;
                ss.UserConfig.User = null;
                ss.UserConfig.MedewerkerGuid = Guid.Empty;
                ss.UserConfig.Token = null;
                // LastSyncDateTime is reset to the Unix epoch rather than left with the old value.
                ss.UserConfig.LastSyncDateTime = new DateTime(1970, 1, 1);

                // The config is saved before PreloadConfigAsync(true) is started; that call is not
                // awaited, so the method returns without waiting for it.
                await ConfigMethods.Save(ss.UserConfig, "User.config.json");
                ss.PreloadConfigAsync(true);

                // Just to make sure (not necessary)
                GC.Collect();

                return true;
            }
            catch (Exception exception)
            {
                // A failure at any step, even after part of the reset has run, is logged and
                // reported as false.
                IoC.Get<IAPKLogger>().Error(exception);
            }
            return false;
        }

        /// <summary>
        /// Reads the Backup.zip that BackupDb writes, so it must run after it; unlike the Docstemp
        /// uploads, the target folder is a bare GUID.
        /// </summary>
        private static async Task<bool> SendBackupToBackoffice(ISyncService syncService, IDataService dataService)
        {

            var zipFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath("Backup.zip");

            string tempfolder = Guid.NewGuid().ToString();
            return await RemoteService.UploadLargeFiles(syncService.AuthToken, Path.GetFileName(zipFilePath), "", tempfolder, File.ReadAllBytes(zipFilePath));

        }

        private static DataTable BackupTable(string tableName)
        {
            return BackupTable(tableName, string.Empty);
        }
        /// <summary>
        /// Returns null for a blank name or when the query yields no rows, so callers add only
        /// tables that have data.
        /// </summary>
        private static DataTable BackupTable(string tableName, string sqlWhere)
        {
            if (string.IsNullOrWhiteSpace(tableName)) return null;

            // Double quotes in the name are doubled so it stays one quoted SQLite identifier;
            // sqlWhere is appended as given.
            var rows = IoC.Get<IDataService>().ExecuteQuery($"SELECT * FROM \"{tableName.Replace("\"", "\"\"")}\" {sqlWhere};");

            if (rows.FirstOrDefault()?.Properties() == null) return null;

            var arr = rows.ToArray();

            // The rows are serialized as a JSON array and read back by Newtonsoft's DataTable
            // converter, which builds one column per property.
            var dataTable = JsonConvert.DeserializeObject<DataTable>(new JArray(arr).ToString());
            dataTable.TableName = tableName;
            return dataTable;
        }

        /// <summary>
        /// Exports only the rows referenced by __operations: for each distinct tableName, the rows
        /// whose id appears as an itemId logged for that table. For example, entries (Orders, 5)
        /// and (Orders, 7) give an Orders table holding rows 5 and 7. The XML goes into
        /// &lt;fileOperations&gt;.xml inside &lt;fileOperations&gt;.zip (Backup.Operations.zip by
        /// default). Returns true or throws.
        /// </summary>
        public static async Task<bool> OperationsTableToXml(string fileOperations = "Backup.Operations")
        {
            var sql = @"
            
SELECT DISTINCT tableName
FROM  __operations
WHERE 1=1 
ORDER BY tableName; ";
            var rows = IoC.Get<IDataService>().ExecuteQuery(sql).ToList();
            var dataSet = new DataSet("Backup");

            foreach (var row in rows)
            {
                var tablename = row.Value<string>("tableName");
                // Single quotes in the name are doubled so the string literal stays intact.
                var filtersql = $" WHERE id IN (SELECT itemId FROM __operations WHERE tableName = '{tablename?.Replace("'", "''")}')";
                var table = BackupTable(tablename, filtersql);
                if (table != null) dataSet.Tables.Add(table);
            }

            var sw = new System.IO.StringWriter();

            dataSet.WriteXml(sw);

            var zipFilePath = await IoC.Get<IFileHelper>().GetLocalFilePath(fileOperations + ".zip");
            using (var compressedFileStream = new MemoryStream())
            {
                //Create an archive and store the stream in memory.
                using (var zipArchive = new ZipArchive(compressedFileStream, ZipArchiveMode.Create, true))
                {
                    using (var zipStream = zipArchive.CreateEntry(fileOperations + ".xml").Open())
                    using (var writer = new StreamWriter(zipStream))
                        writer.Write(sw);
                }
                using (var fileStream = new FileStream(zipFilePath, FileMode.Create))
                {
                    //Copy the compressed archive to the file.
                    compressedFileStream.Seek(0, SeekOrigin.Begin);
                    compressedFileStream.CopyTo(fileStream);
                }
            }

            return true;
        }

        /// <summary>
        /// Mails the local file named by attachement as a zip attachment. The subject adds the
        /// licence name (UNKWN if none), the engineer's name and the app version; the body starts
        /// with the licence, name and device name, followed by the text.
        /// </summary>
        public static async Task<bool> SendEmailToHelpdesk(IDataService dataService, string attachement, string subject, string body)
        {
            try
            {
                var volledigeNaam = dataService.CurrentEngineer.VolledigeNaam;
                var lic = (dataService.Licentie?.Naam ?? "UNKWN");
                var deviceName = IoC.Get<IDevice>().DeviceName();
                var mailClient = new MailjetClient("YOUR_MAILJET_API_KEY", "YOUR_MAILJET_API_SECRET");
                string zipFileName = await IoC.Get<IFileHelper>().GetLocalFilePath(attachement);
                string base64Zip = Convert.ToBase64String(File.ReadAllBytes(zipFileName));

                var email = new TransactionalEmailBuilder()
      .WithFrom(new SendContact("support@helpdesk.example"))
      .WithTo(new SendContact("support@helpdesk.example"))
      .WithSubject(subject + " " + lic + " " + volledigeNaam + $" - {VersionTracking.CurrentVersion}")
      .WithHtmlPart( lic + " " + volledigeNaam + " " + deviceName + "\r\n" + body)
      .WithAttachment(new Attachment(new FileInfo(zipFileName).Name, "application/zip", base64Zip))
      .Build();

                // invoke API to send email
                var response = await mailClient.SendTransactionalEmailAsync(email);
                // Success means no returned message lists an error, and a null Errors counts as
                // none; any exception gives false.
                return !response.Messages.Any(m => m.Errors?.Any() ?? false);
            }
            catch (Exception exception)
            {
                IoC.Get<IAPKLogger>().Error(exception);
            }
            return false;
        }
    }
}
