/*
 * Saves and loads objects as XML with DataContractSerializer inside an NTFS alternate data stream
 * of a given file, so the data stays attached to that file. Each type gets its own stream, named
 * after its full type name. Both methods share one instance dictionary that builds each type's
 * serializer once and reuses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Trinet.Core.IO.Ntfs;

namespace DeviceIntegrator.Devices.RdlcPrinting
{
    public class FileObjectSerializer {
        /// <summary>
        /// Keyed by the generic type argument and filled on the first read or write of that type.
        /// </summary>
        private readonly Dictionary<Type, DataContractSerializer> _Serializers;
        public FileObjectSerializer() {
            _Serializers = new Dictionary<Type, DataContractSerializer>();
        }

        public TClass ReadExtraFile<TClass>(string filename) {
            DataContractSerializer ser = null;
            if (!_Serializers.TryGetValue(typeof(TClass), out ser)) {
                ser = new DataContractSerializer(typeof(TClass));
                _Serializers.Add(typeof(TClass), ser);
            }
            var info = new FileInfo(filename);
            var ads = info.GetAlternateDataStream(typeof(TClass).FullName);
            using(var f = ads.OpenRead()) {
                var values = (TClass)ser.ReadObject(f);
                return values;
            }
        }
        public TClass WriteExtraFile<TClass>(string filename, TClass value) {
            DataContractSerializer ser = null;
            if (!_Serializers.TryGetValue(typeof(TClass), out ser)) {
                ser = new DataContractSerializer(typeof(TClass));
                _Serializers.Add(typeof(TClass), ser);
            } 
            var info = new FileInfo(filename);
            var ads = info.GetAlternateDataStream (typeof(TClass).FullName) ;
            using (var f = ads.OpenWrite()) {
                // Truncates the stream first, so a shorter new payload leaves no bytes of an
                // earlier, longer one behind.
                f.SetLength(0);
                ser.WriteObject(f, value);
            }
            return value;
        }
    }
}
