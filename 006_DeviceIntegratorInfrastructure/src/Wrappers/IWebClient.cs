using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    /// <summary>
    /// Mirrors the members of System.Net.WebClient, plus SetTimeout. The events and Async methods
    /// follow WebClient's event-based pattern.
    /// </summary>
    public interface IWebClient : IDisposable
    {
        /// <summary>
        /// WebClient has no timeout property of its own, so the timeout is set through this method.
        /// </summary>
        void SetTimeout(TimeSpan timeout);

        /// <summary>
        /// Each Completed event is raised when the matching Async call ends, including after
        /// CancelAsync. Its args carry Error and Cancelled.
        /// </summary>
        event OpenReadCompletedEventHandler OpenReadCompleted;
        event OpenWriteCompletedEventHandler OpenWriteCompleted;
        event DownloadStringCompletedEventHandler DownloadStringCompleted;
        event DownloadDataCompletedEventHandler DownloadDataCompleted;
        event AsyncCompletedEventHandler DownloadFileCompleted;
        event UploadStringCompletedEventHandler UploadStringCompleted;
        event UploadDataCompletedEventHandler UploadDataCompleted;
        event UploadFileCompletedEventHandler UploadFileCompleted;
        event UploadValuesCompletedEventHandler UploadValuesCompleted;
        /// <summary>
        /// Progress events report during asynchronous transfers.
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
        event UploadProgressChangedEventHandler UploadProgressChanged;
        /// <summary>
        /// Encoding converts text in the String upload and download methods.
        /// </summary>
        Encoding Encoding { get; set; }
        /// <summary>
        /// BaseAddress is combined with relative addresses passed to the methods below.
        /// </summary>
        string BaseAddress { get; set; }
        ICredentials Credentials { get; set; }
        bool UseDefaultCredentials { get; set; }
        WebHeaderCollection Headers { get; set; }
        /// <summary>
        /// QueryString is appended to each request address.
        /// </summary>
        NameValueCollection QueryString { get; }
        /// <summary>
        /// ResponseHeaders hold the headers of the last response.
        /// </summary>
        WebHeaderCollection ResponseHeaders { get; }
        /// <summary>
        /// Proxy is read-only here, although WebClient itself also lets it be set.
        /// </summary>
        IWebProxy Proxy { get; }
        RequestCachePolicy CachePolicy { get; set; }
        /// <summary>
        /// IsBusy is true while an Async call runs. WebClient refuses a second operation at the
        /// same time.
        /// </summary>
        bool IsBusy { get; }
        /// <summary>
        /// The blocking methods throw WebException when a request fails.
        /// </summary>
        byte[] DownloadData(string address);
        byte[] DownloadData(Uri address);
        void DownloadFile(string address, string fileName);
        void DownloadFile(Uri address, string fileName);
        /// <summary>
        /// Streams from OpenRead and OpenWrite must be disposed. OpenWrite completes its upload
        /// when its stream is closed.
        /// </summary>
        Stream OpenRead(string address);
        Stream OpenRead(Uri address);
        Stream OpenWrite(string address);
        Stream OpenWrite(Uri address);
        /// <summary>
        /// The overloads with method set the HTTP method; without one, uploads use POST.
        /// </summary>
        Stream OpenWrite(string address, string method);
        Stream OpenWrite(Uri address, string method);
        byte[] UploadData(string address, byte[] data);
        byte[] UploadData(Uri address, byte[] data);
        byte[] UploadData(string address, string method, byte[] data);
        byte[] UploadData(Uri address, string method, byte[] data);
        byte[] UploadFile(string address, string fileName);
        byte[] UploadFile(Uri address, string fileName);
        byte[] UploadFile(string address, string method, string fileName);
        byte[] UploadFile(Uri address, string method, string fileName);
        byte[] UploadValues(string address, NameValueCollection data);
        byte[] UploadValues(Uri address, NameValueCollection data);
        byte[] UploadValues(string address, string method, NameValueCollection data);
        byte[] UploadValues(Uri address, string method, NameValueCollection data);
        string UploadString(string address, string data);
        string UploadString(Uri address, string data);
        string UploadString(string address, string method, string data);
        string UploadString(Uri address, string method, string data);
        string DownloadString(string address);
        string DownloadString(Uri address);
        /// <summary>
        /// These methods return at once. Results arrive through the events above, with userToken
        /// passed back in the event args.
        /// </summary>
        void OpenReadAsync(Uri address);
        void OpenReadAsync(Uri address, object userToken);
        void OpenWriteAsync(Uri address);
        void OpenWriteAsync(Uri address, string method);
        void OpenWriteAsync(Uri address, string method, object userToken);
        void DownloadStringAsync(Uri address);
        void DownloadStringAsync(Uri address, object userToken);
        void DownloadDataAsync(Uri address);
        void DownloadDataAsync(Uri address, object userToken);
        void DownloadFileAsync(Uri address, string fileName);
        void DownloadFileAsync(Uri address, string fileName, object userToken);
        void UploadStringAsync(Uri address, string data);
        void UploadStringAsync(Uri address, string method, string data);
        void UploadStringAsync(Uri address, string method, string data, object userToken);
        void UploadDataAsync(Uri address, byte[] data);
        void UploadDataAsync(Uri address, string method, byte[] data);
        void UploadDataAsync(Uri address, string method, byte[] data, object userToken);
        void UploadFileAsync(Uri address, string fileName);
        void UploadFileAsync(Uri address, string method, string fileName);
        void UploadFileAsync(Uri address, string method, string fileName, object userToken);
        void UploadValuesAsync(Uri address, NameValueCollection data);
        void UploadValuesAsync(Uri address, string method, NameValueCollection data);
        void UploadValuesAsync(Uri address, string method, NameValueCollection data, object userToken);
        /// <summary>
        /// Cancels a pending Async operation; its Completed event then reports Cancelled.
        /// </summary>
        void CancelAsync();
        /// <summary>
        /// The TaskAsync methods return their results as tasks instead of through events.
        /// </summary>
        Task<string> DownloadStringTaskAsync(string address);
        Task<Stream> OpenReadTaskAsync(string address);
        Task<Stream> OpenReadTaskAsync(Uri address);
        Task<Stream> OpenWriteTaskAsync(string address);
        Task<Stream> OpenWriteTaskAsync(Uri address);
        Task<Stream> OpenWriteTaskAsync(string address, string method);
        Task<Stream> OpenWriteTaskAsync(Uri address, string method);
        Task<string> UploadStringTaskAsync(string address, string data);
        Task<string> UploadStringTaskAsync(Uri address, string data);
        Task<string> UploadStringTaskAsync(string address, string method, string data);
        Task<string> UploadStringTaskAsync(Uri address, string method, string data);
        Task<byte[]> DownloadDataTaskAsync(string address);
        Task<byte[]> DownloadDataTaskAsync(Uri address);
        Task DownloadFileTaskAsync(string address, string fileName);
        Task DownloadFileTaskAsync(Uri address, string fileName);
        Task<byte[]> UploadDataTaskAsync(string address, byte[] data);
        Task<byte[]> UploadDataTaskAsync(Uri address, byte[] data);
        Task<byte[]> UploadDataTaskAsync(string address, string method, byte[] data);
        Task<byte[]> UploadDataTaskAsync(Uri address, string method, byte[] data);
        Task<byte[]> UploadFileTaskAsync(string address, string fileName);
        Task<byte[]> UploadFileTaskAsync(Uri address, string fileName);
        Task<byte[]> UploadFileTaskAsync(string address, string method, string fileName);
        Task<byte[]> UploadFileTaskAsync(Uri address, string method, string fileName);
        Task<byte[]> UploadValuesTaskAsync(string address, NameValueCollection data);
        Task<byte[]> UploadValuesTaskAsync(string address, string method, NameValueCollection data);
        Task<byte[]> UploadValuesTaskAsync(Uri address, NameValueCollection data);
        Task<byte[]> UploadValuesTaskAsync(Uri address, string method, NameValueCollection data);
    }
}
