/*
 * Keeps one ReceiptPrinterData object as XML in a folder under the common application-data
 * directory, loads it lazily on the first read of Current and caches it in memory. If the main
 * file cannot be deserialized, loading falls back to current.bak.xml. If that also fails, the
 * broken file is copied aside under a timestamped name, deleted and replaced by a fresh default
 * object. Write saves the cached object over the main file and then copies it over the backup, so
 * the backup always matches the last successful save. Clear archives the file, resets the period
 * data and saves.
 */
using DeviceIntegrator.Devices.RdlcPrinting;
using DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter.Dto;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace DeviceIntegrator.Devices.ReceiptPrinter.EpsonPrinter
{
    [DependencyAttribute]
    public class PrinterStore : IPrinterStore
    {
        #region ** EpsonPrinter

        /// <summary>
        /// Null until the first read of Current; afterwards every caller shares and mutates this
        /// one instance.
        /// </summary>
        private ReceiptPrinterData _Current;
        /// <summary>
        /// Built once in the constructor together with its known types, and used for every read and
        /// write.
        /// </summary>
        private readonly DataContractSerializer _Serializer;

        public ReceiptPrinterData Current
        {
            get
            {
                // Fast path: once data is loaded, reads take no lock and touch no file.
                if (_Current != null) return _Current;

                lock (this)
                {
                    // Checked again inside the lock because another thread may have finished
                    // loading while this one waited.
                    if (_Current != null) return _Current;

                    // OpenOrCreate turns a missing file into an empty stream, so the first run
                    // takes the CreateNew branch.
                    using (var fs = OpenStore())
                    {
                        if (fs.Length > 0)
                        {
                            try
                            {
                                _Current = (ReceiptPrinterData)_Serializer.ReadObject(fs);
                            }
                            catch (Exception)
                            {
                                try
                                {
                                    // Selhala kontrola na null & nepodarilo se ponec nacist data. Zkusime nacist zaloho
                                    LoadBackup();
                                }
                                catch (Exception)
                                {
                                    // Closed first because this handle shares only reading, which
                                    // would block the copy and delete in RecreateStore; disposing
                                    // it again at the end of the using block does no harm.
                                    fs.Close();
                                    RecreateStore();
                                }
                            }
                        }
                        else
                        {
                            // A zero-length file is seeded with a default object and written at
                            // once.
                            CreateNew(fs);
                        }
                    }
                }
                return _Current;
            }
        }

        /// <summary>
        /// The copy runs before the delete so the unreadable XML is kept; after the delete,
        /// OpenStore creates an empty file for CreateNew to fill.
        /// </summary>
        private void RecreateStore()
        {
            // Pokud se nepodarilo nacist ani zaloho tak se vytvori novy data storage
            MakeBackup();
            File.Delete(GetFilePath());
            using (var fs = OpenStore())
            {
                CreateNew(fs);
            }
        }

        private void MakeBackup()
        {
            // Udelame backup chybneho xml
            var backupFileName =
                Path.Combine(
                    GetStorePath(),
                    string.Format("Error_ReceiptData_{0}_{1:D2}_{2:D2}_{3:D2}{4:D2}_{5:D2}s.xml", DateTime.Now.Year,
                        DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute,
                        DateTime.Now.Second));
            // Without the overwrite flag, this copy throws if a second failure happens within the
            // same second and produces the same name.
            File.Copy(GetFilePath(), backupFileName);
        }

        /// <summary>
        /// Sets _Current before serializing so the getter returns the new object; this writer does
        /// not indent, unlike Write.
        /// </summary>
        private void CreateNew(Stream fs)
        {
            _Current = new ReceiptPrinterData();
            using (XmlWriter writer = new XmlTextWriter(fs, Encoding.Default))
            {
                _Serializer.WriteObject(writer, _Current);
            }
        }

        /// <summary>
        /// Reads the copy that Write refreshes after each save. A deserialization error here also
        /// reaches the getter's inner catch, the same as a missing file.
        /// </summary>
        private void LoadBackup()
        {
            var backupFileName =
                Path.Combine(GetStorePath(), "current.bak.xml");
            // With no backup file, a FileNotFoundException is raised so that the getter recreates
            // the store.
            if (File.Exists(backupFileName))
            {
                // Nacteme zaloho
                using (var fs = File.OpenRead(backupFileName))
                {
                    _Current = (ReceiptPrinterData)_Serializer.ReadObject(fs);
                }
            }
            else
            {
                throw new FileNotFoundException("Backup file not found.", backupFileName);
            }
        }

        private Stream OpenStore()
        {
            // Other handles may read while this one is open, but no one else can write.
            return new FileStream(GetFilePath(), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
        }

        private string GetFilePath()
        {
            return Path.Combine(GetStorePath(), "current.xml");
        }

        /// <summary>
        /// Rebuilt on every call and creates the directory on demand, so each path helper can be
        /// called before anything exists on disk.
        /// </summary>
        private string GetStorePath()
        {
            var configStorePath =
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    @"Quaratro",
                    @"VelvoLix",
                    @"ReceiptPrinter"
                    );

            if (!Directory.Exists(configStorePath))
            {
                // Jestlize adresai neexistuje, vytvorime si ho pro vsechny
                FileSystemTools.CreateDirectoryForEveryone(configStorePath, true);
            }
            return configStorePath;
        }

        public PrinterStore()
        {
            var dInfo = typeof(ReceiptInfo);
            var dDay = typeof(DayReport);
            var dState = typeof(StateReport);
            var dShift = typeof(ShiftReport);
            var dTrans = typeof(CashRegisterTransaction);
            // The known types let the serializer handle the receipt, report and transaction
            // objects added to Documents; a new document class must be listed here or writing it
            // fails.
            _Serializer = new DataContractSerializer(typeof(ReceiptPrinterData), new[] { dInfo, dDay, dState, dShift, dTrans });
        }

        public void Clear()
        {
            // Uses the same timestamp pattern as MakeBackup but without the Error_ prefix, so
            // archives of cleared periods can be told apart from broken files.
            var backupFileName =
                Path.Combine(GetStorePath(),
                string.Format("ReceiptData_{0}_{1:D2}_{2:D2}_{3:D2}{4:D2}_{5:D2}s.xml", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second));

            File.Copy(GetFilePath(), backupFileName);

            // Total and LastReceipt are left alone, so running totals survive a clear.
            Current.Day = new ReceiptStat();
            Current.Shift = new ReceiptStat();
            Current.Documents.Clear();
            // Only the per-period number restarts; TotalNumber keeps counting.
            Current.LastDocument.Number = 0;
            Current.VatGroups.Clear();
            Write();
        }

        /// <summary>
        /// Serializes the cached _Current without reading Current first, then refreshes
        /// current.bak.xml with overwrite.
        /// </summary>
        public void Write()
        {
            using (var fs = OpenStore())
            {
                // Truncating first keeps bytes of a longer earlier XML from trailing after the new
                // document.
                fs.SetLength(0);
                var settings = new XmlWriterSettings { Indent = true };
                using (var writer = XmlWriter.Create(fs, settings))
                {
                    _Serializer.WriteObject(writer, _Current);
                }
            }

            //Udelame si vzdy backup
            File.Copy(GetFilePath(), Path.Combine(GetStorePath(), "current.bak.xml"), true);
        }

        #endregion ** EpsonPrinter
    }
}
