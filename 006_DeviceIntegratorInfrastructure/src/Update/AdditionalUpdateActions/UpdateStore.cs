/*
 * Persists which update actions have run as a JSON list of Id and name entries, in a file under
 * the station context folder. The constructor loads the file once if it exists. Save and Remove
 * change the in-memory list and then rewrite the whole file, reporting write failures as an error
 * Result instead of throwing. UpdateStoreFactory builds a store on the real file system, taking
 * the file name from configuration.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using DeviceIntegrator.Infrastructure.BaseTypes;
using DeviceIntegrator.Infrastructure.Configuration.AppConfigFile;
using DeviceIntegrator.Infrastructure.DependencyInjection.Attributes;
using DeviceIntegrator.Infrastructure.Extension;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace DeviceIntegrator.Infrastructure.Update.AdditionalUpdateActions
{
    [Dependency]
    public class UpdateStore : IUpdateStore
    {
        private readonly string _updateStoreFileName;
        private readonly IFileSystem _fileSystem;
        private readonly IList<UpdateEntry> _entries;
        private readonly IStationContextDataFilesProvider _contextDataFilesProvider;

        public UpdateStore(string updateStoreFileName, IFileSystem fileSystem, IStationContextDataFilesProvider contextDataFilesProvider)
        {
            _updateStoreFileName = updateStoreFileName;
            _fileSystem = fileSystem;
            _contextDataFilesProvider = contextDataFilesProvider;
            _entries = new List<UpdateEntry>();

            // A missing file means no action has run yet, so the store starts empty; a read or
            // parse failure here is not caught and escapes the constructor.
            if (_fileSystem.File.Exists(_contextDataFilesProvider.GetStationContextFilePath(_updateStoreFileName)))
            {
                var data = _fileSystem.File.ReadAllText(_contextDataFilesProvider.GetStationContextFilePath(_updateStoreFileName), System.Text.Encoding.UTF8);
                _entries = JsonConvert.DeserializeObject<List<UpdateEntry>>(data);
            }
        }


        public bool Exist(int id)
        {
            return _entries.Any(x => x.Id == id);
        }

        public Result Save(int id, string name)
        {
            try
            {
                // The entry is added before the write and is not checked for duplicates. If the
                // write fails, Exist still returns true for this instance, and saving Id 5 twice
                // stores two entries.
                _entries.Add(new UpdateEntry(id, name));
                var data = JsonConvert.SerializeObject(_entries);
                _fileSystem.File.WriteAllText(_contextDataFilesProvider.GetStationContextFilePath(_updateStoreFileName), data, System.Text.Encoding.UTF8);
                return new Result();
            }
            catch (Exception ex)
            {
                return new Result(new ErrorMessage(ex.Message));
            }

        }

        public Result Remove(int id)
        {
            try
            {
                // Only the first matching entry is removed, so with Id 5 stored twice Exist still
                // returns true afterwards. An unknown Id removes nothing, but the file is still
                // rewritten.
                var entry = _entries.FirstOrDefault(x => x.Id == id);
                _entries.Remove(entry);
                var data = JsonConvert.SerializeObject(_entries);
                _fileSystem.File.WriteAllText(_contextDataFilesProvider.GetStationContextFilePath(_updateStoreFileName), data, System.Text.Encoding.UTF8);
                return new Result();
            }
            catch (Exception ex)
            {
                return new Result(new ErrorMessage(ex.Message));
            }

        }


        private class UpdateEntry
        {
            public int Id { get; private set; }
            public string Name { get; private set; }

            /// <summary>
            /// Newtonsoft.Json fills the private-set properties through this constructor, matching
            /// the id and name parameters to the Id and Name JSON properties.
            /// </summary>
            public UpdateEntry(int id, string name)
            {
                Id = id;
                Name = name;
            }
        }
    }

    public static class UpdateStoreFactory
    {
        private const string UpdateStoreFileNameSetting = "UpdateStore.UpdateStoreFileName";
        
        
        public static UpdateStore Create(IConfiguration configuration)
        {
            var fileSystem = new FileSystem();
            return new UpdateStore(
                configuration[UpdateStoreFileNameSetting], 
                fileSystem, 
                new StationContextDataFilesProvider(fileSystem));
        }
    }
}
