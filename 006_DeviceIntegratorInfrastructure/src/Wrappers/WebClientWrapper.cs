/*
 * Exposes WebClient through the IWebClient interface with explicit interface members, each
 * forwarding to the inherited WebClient member of the same name, and adds an optional per-request
 * timeout. SetTimeout stores the value, and GetWebRequest, which WebClient calls whenever it
 * builds a request, copies it onto that request. A timeout therefore affects only transfers
 * started after it is set. Because the members are explicit, a caller holding an IWebClient
 * reaches only the forwarded surface, while the public WebClient members remain on the concrete
 * type.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using System.Threading;

namespace DeviceIntegrator.Infrastructure.Wrappers
{
    /// <summary>
    /// Derives from WebClient instead of wrapping an instance, because the timeout hook has to
    /// override the protected GetWebRequest.
    /// </summary>
    public sealed class WebClientWrapper : WebClient, IWebClient
    {
        /// <summary>
        /// Timeout applied to each request created after SetTimeout; it is read only when
        /// _timeoutSet is true.
        /// </summary>
        private TimeSpan _timeout;
        /// <summary>
        /// Separates "never set" from a set value: _timeout starts as TimeSpan.Zero, and without
        /// this flag an untouched wrapper would force a 0 ms timeout instead of leaving the
        /// request's default.
        /// </summary>
        private bool _timeoutSet;

        /// <summary>
        /// Can be called again to replace the value, but nothing resets the flag, so the request
        /// default cannot be restored on this instance.
        /// </summary>
        public void SetTimeout(TimeSpan timeout)
        {
            _timeout = timeout;
            _timeoutSet = true;
        }

        /// <summary>
        /// Starts from the request WebClient would build anyway, so the client's headers,
        /// credentials and other settings still apply, then changes only Timeout.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri address)
        {
            var result = base.GetWebRequest(address);
            if (_timeoutSet)
                result.Timeout = (int)_timeout.TotalMilliseconds;
            return result;
        }

        /// <summary>
        /// Each event accessor pair routes IWebClient subscriptions to the inherited WebClient
        /// event, so handlers attached through the interface are raised by the base class's own
        /// asynchronous operations; OpenReadAsync, for example, raises OpenReadCompleted.
        /// </summary>
        event OpenReadCompletedEventHandler IWebClient.OpenReadCompleted
        {
            add => OpenReadCompleted += value;
            remove => OpenReadCompleted -= value;
        }

        event OpenWriteCompletedEventHandler IWebClient.OpenWriteCompleted
        {
            add => OpenWriteCompleted += value;
            remove => OpenWriteCompleted -= value;
        }

        /// <summary>
        /// Raised when DownloadStringAsync finishes; its event args carry either the downloaded
        /// text or the error.
        /// </summary>
        event DownloadStringCompletedEventHandler IWebClient.DownloadStringCompleted
        {
            add => DownloadStringCompleted += value;
            remove => DownloadStringCompleted -= value;
        }

        event DownloadDataCompletedEventHandler IWebClient.DownloadDataCompleted
        {
            add => DownloadDataCompleted += value;
            remove => DownloadDataCompleted -= value;
        }

        /// <summary>
        /// Uses the general AsyncCompletedEventHandler because a file download produces no result
        /// value, only completion, cancellation or an error.
        /// </summary>
        event AsyncCompletedEventHandler IWebClient.DownloadFileCompleted
        {
            add => DownloadFileCompleted += value;
            remove => DownloadFileCompleted -= value;
        }

        event UploadStringCompletedEventHandler IWebClient.UploadStringCompleted
        {
            add => UploadStringCompleted += value;
            remove => UploadStringCompleted -= value;
        }

        event UploadDataCompletedEventHandler IWebClient.UploadDataCompleted
        {
            add => UploadDataCompleted += value;
            remove => UploadDataCompleted -= value;
        }

        event UploadFileCompletedEventHandler IWebClient.UploadFileCompleted
        {
            add => UploadFileCompleted += value;
            remove => UploadFileCompleted -= value;
        }

        event UploadValuesCompletedEventHandler IWebClient.UploadValuesCompleted
        {
            add => UploadValuesCompleted += value;
            remove => UploadValuesCompleted -= value;
        }

        /// <summary>
        /// Subscribed like the completed events, but these fire repeatedly during a transfer rather
        /// than once at its end.
        /// </summary>
        event DownloadProgressChangedEventHandler IWebClient.DownloadProgressChanged
        {
            add => DownloadProgressChanged += value;
            remove => DownloadProgressChanged -= value;
        }

        event UploadProgressChangedEventHandler IWebClient.UploadProgressChanged
        {
            add => UploadProgressChanged += value;
            remove => UploadProgressChanged -= value;
        }

        /// <summary>
        /// The properties below read and write the base client's own settings, so a value set
        /// through IWebClient is the one later requests use. Encoding, for example, decides how
        /// string uploads and downloads convert between text and bytes.
        /// </summary>
        Encoding IWebClient.Encoding
        {
            get => Encoding;
            set => Encoding = value;
        }

        string IWebClient.BaseAddress
        {
            get => BaseAddress;
            set => BaseAddress = value;
        }

        ICredentials IWebClient.Credentials
        {
            get => Credentials;
            set => Credentials = value;
        }

        bool IWebClient.UseDefaultCredentials
        {
            get => UseDefaultCredentials;
            set => UseDefaultCredentials = value;
        }

        /// <summary>
        /// Assigning Headers replaces the whole collection used for later requests instead of
        /// merging into it.
        /// </summary>
        WebHeaderCollection IWebClient.Headers
        {
            get => Headers;
            set => Headers = value;
        }

        /// <summary>
        /// QueryString, ResponseHeaders and Proxy are read-only through the interface, although
        /// WebClient itself lets QueryString and Proxy be set. Callers can still change the
        /// returned query collection in place.
        /// </summary>
        NameValueCollection IWebClient.QueryString => QueryString;
        /// <summary>
        /// Holds the headers of the most recent response, so it has content only after a request
        /// has completed.
        /// </summary>
        WebHeaderCollection IWebClient.ResponseHeaders => ResponseHeaders;
        IWebProxy IWebClient.Proxy => Proxy;

        RequestCachePolicy IWebClient.CachePolicy
        {
            get => CachePolicy;
            set => CachePolicy = value;
        }

        /// <summary>
        /// True while an asynchronous operation runs; WebClient refuses to start another operation
        /// on the same instance until it clears.
        /// </summary>
        bool IWebClient.IsBusy => IsBusy;

        /// <summary>
        /// From here on, each explicit member calls the base method with the same arguments. Both
        /// string and Uri addresses are resolved by the base class against BaseAddress, with
        /// QueryString appended.
        /// </summary>
        byte[] IWebClient.DownloadData(string address) => DownloadData(address);
        byte[] IWebClient.DownloadData(Uri address) => DownloadData(address);

        /// <summary>
        /// Writes the response body to fileName on disk and blocks until the transfer ends.
        /// </summary>
        void IWebClient.DownloadFile(string address, string fileName) => DownloadFile(address, fileName);
        void IWebClient.DownloadFile(Uri address, string fileName) => DownloadFile(address, fileName);

        /// <summary>
        /// The caller owns the returned stream and must dispose it to release the underlying
        /// response.
        /// </summary>
        Stream IWebClient.OpenRead(string address) => OpenRead(address);
        Stream IWebClient.OpenRead(Uri address) => OpenRead(address);

        /// <summary>
        /// Without a method argument WebClient sends POST, and the request is completed only when
        /// the caller closes the returned stream.
        /// </summary>
        Stream IWebClient.OpenWrite(string address) => OpenWrite(address);
        Stream IWebClient.OpenWrite(Uri address) => OpenWrite(address);

        Stream IWebClient.OpenWrite(string address, string method) => OpenWrite(address, method);
        Stream IWebClient.OpenWrite(Uri address, string method) => OpenWrite(address, method);

        /// <summary>
        /// UploadData sends the bytes as the request body and returns the response body as bytes;
        /// the overloads with a method argument choose a verb other than the default POST.
        /// </summary>
        byte[] IWebClient.UploadData(string address, byte[] data) => UploadData(address, data);
        byte[] IWebClient.UploadData(Uri address, byte[] data) => UploadData(address, data);

        byte[] IWebClient.UploadData(string address, string method, byte[] data) => UploadData(address, method, data);
        byte[] IWebClient.UploadData(Uri address, string method, byte[] data) => UploadData(address, method, data);

        /// <summary>
        /// UploadFile reads fileName from disk, sends its contents and returns the raw response
        /// bytes.
        /// </summary>
        byte[] IWebClient.UploadFile(string address, string fileName) => UploadFile(address, fileName);
        byte[] IWebClient.UploadFile(Uri address, string fileName) => UploadFile(address, fileName);

        byte[] IWebClient.UploadFile(string address, string method, string fileName) => UploadFile(address, method, fileName);
        byte[] IWebClient.UploadFile(Uri address, string method, string fileName) => UploadFile(address, method, fileName);

        /// <summary>
        /// UploadValues form-encodes the pairs before sending: name=a and id=7 go out as the body
        /// "name=a&amp;id=7".
        /// </summary>
        byte[] IWebClient.UploadValues(string address, NameValueCollection data) => UploadValues(address, data);
        byte[] IWebClient.UploadValues(Uri address, NameValueCollection data) => UploadValues(address, data);
        byte[] IWebClient.UploadValues(string address, string method, NameValueCollection data) => UploadValues(address, method, data);
        byte[] IWebClient.UploadValues(Uri address, string method, NameValueCollection data) => UploadValues(address, method, data);

        /// <summary>
        /// String uploads encode data with the Encoding property before sending and return the
        /// response as text.
        /// </summary>
        string IWebClient.UploadString(string address, string data) => UploadString(address, data);
        string IWebClient.UploadString(Uri address, string data) => UploadString(address, data);
        string IWebClient.UploadString(string address, string method, string data) => UploadString(address, method, data);
        string IWebClient.UploadString(Uri address, string method, string data) => UploadString(address, method, data);

        /// <summary>
        /// DownloadString blocks until the whole body has been read, then returns it decoded as
        /// text.
        /// </summary>
        string IWebClient.DownloadString(string address) => DownloadString(address);
        string IWebClient.DownloadString(Uri address) => DownloadString(address);

        /// <summary>
        /// The Async members below start the operation and return at once. Results arrive only
        /// through the matching completed event forwarded above, and userToken comes back in that
        /// event's args.
        /// </summary>
        void IWebClient.OpenReadAsync(Uri address) => OpenReadAsync(address);
        void IWebClient.OpenReadAsync(Uri address, object userToken) => OpenReadAsync(address, userToken);

        void IWebClient.OpenWriteAsync(Uri address) => OpenWriteAsync(address);
        void IWebClient.OpenWriteAsync(Uri address, string method) => OpenWriteAsync(address, method);
        void IWebClient.OpenWriteAsync(Uri address, string method, object userToken) => OpenWriteAsync(address, method, userToken);

        void IWebClient.DownloadStringAsync(Uri address) => DownloadStringAsync(address);
        void IWebClient.DownloadStringAsync(Uri address, object userToken) => DownloadStringAsync(address, userToken);

        void IWebClient.DownloadDataAsync(Uri address) => DownloadDataAsync(address);
        void IWebClient.DownloadDataAsync(Uri address, object userToken) => DownloadDataAsync(address, userToken);

        /// <summary>
        /// fileName is written as data arrives; DownloadFileCompleted reports whether the download
        /// finished, failed or was cancelled.
        /// </summary>
        void IWebClient.DownloadFileAsync(Uri address, string fileName) => DownloadFileAsync(address, fileName);
        void IWebClient.DownloadFileAsync(Uri address, string fileName, object userToken) => DownloadFileAsync(address, fileName, userToken);

        void IWebClient.UploadStringAsync(Uri address, string data) => UploadStringAsync(address, data);
        void IWebClient.UploadStringAsync(Uri address, string method, string data) => UploadStringAsync(address, method, data);
        void IWebClient.UploadStringAsync(Uri address, string method, string data, object userToken) => UploadStringAsync(address, method, data, userToken);

        void IWebClient.UploadDataAsync(Uri address, byte[] data) => UploadDataAsync(address, data);
        void IWebClient.UploadDataAsync(Uri address, string method, byte[] data) => UploadDataAsync(address, method, data);
        void IWebClient.UploadDataAsync(Uri address, string method, byte[] data, object userToken) => UploadDataAsync(address, method, data, userToken);

        void IWebClient.UploadFileAsync(Uri address, string fileName) => UploadFileAsync(address, fileName);
        void IWebClient.UploadFileAsync(Uri address, string method, string fileName) => UploadFileAsync(address, method, fileName);
        void IWebClient.UploadFileAsync(Uri address, string method, string fileName, object userToken) => UploadFileAsync(address, method, fileName, userToken);

        void IWebClient.UploadValuesAsync(Uri address, NameValueCollection data) => UploadValuesAsync(address, data);
        void IWebClient.UploadValuesAsync(Uri address, string method, NameValueCollection data) => UploadValuesAsync(address, method, data);
        void IWebClient.UploadValuesAsync(Uri address, string method, NameValueCollection data, object userToken) => UploadValuesAsync(address, method, data, userToken);

        /// <summary>
        /// Cancels the pending asynchronous operation; its completed event still fires, with
        /// Cancelled set.
        /// </summary>
        void IWebClient.CancelAsync() => CancelAsync();

        /// <summary>
        /// Only the string-address overload of DownloadStringTaskAsync is forwarded. The TaskAsync
        /// members return tasks that complete with the result or carry the transfer's exception.
        /// </summary>
        Task<string> IWebClient.DownloadStringTaskAsync(string address) => DownloadStringTaskAsync(address);

        Task<Stream> IWebClient.OpenReadTaskAsync(string address) => OpenReadTaskAsync(address);
        Task<Stream> IWebClient.OpenReadTaskAsync(Uri address) => OpenReadTaskAsync(address);

        /// <summary>
        /// The task yields the request stream; as with OpenWrite, the upload completes when the
        /// caller closes it.
        /// </summary>
        Task<Stream> IWebClient.OpenWriteTaskAsync(string address) => OpenWriteTaskAsync(address);
        Task<Stream> IWebClient.OpenWriteTaskAsync(Uri address) => OpenWriteTaskAsync(address);
        Task<Stream> IWebClient.OpenWriteTaskAsync(string address, string method) => OpenWriteTaskAsync(address, method);
        Task<Stream> IWebClient.OpenWriteTaskAsync(Uri address, string method) => OpenWriteTaskAsync(address, method);

        /// <summary>
        /// Task forms of UploadString, with the same encoding and default-verb behavior as the
        /// synchronous overloads.
        /// </summary>
        Task<string> IWebClient.UploadStringTaskAsync(string address, string data) => UploadStringTaskAsync(address, data);
        Task<string> IWebClient.UploadStringTaskAsync(Uri address, string data) => UploadStringTaskAsync(address, data);
        Task<string> IWebClient.UploadStringTaskAsync(string address, string method, string data) => UploadStringTaskAsync(address, method, data);
        Task<string> IWebClient.UploadStringTaskAsync(Uri address, string method, string data) => UploadStringTaskAsync(address, method, data);

        Task<byte[]> IWebClient.DownloadDataTaskAsync(string address) => DownloadDataTaskAsync(address);
        Task<byte[]> IWebClient.DownloadDataTaskAsync(Uri address) => DownloadDataTaskAsync(address);

        /// <summary>
        /// These tasks carry no value and complete once the file has been fully written.
        /// </summary>
        Task IWebClient.DownloadFileTaskAsync(string address, string fileName) => DownloadFileTaskAsync(address, fileName);
        Task IWebClient.DownloadFileTaskAsync(Uri address, string fileName) => DownloadFileTaskAsync(address, fileName);

        Task<byte[]> IWebClient.UploadDataTaskAsync(string address, byte[] data) => UploadDataTaskAsync(address, data);
        Task<byte[]> IWebClient.UploadDataTaskAsync(Uri address, byte[] data) => UploadDataTaskAsync(address, data);
        Task<byte[]> IWebClient.UploadDataTaskAsync(string address, string method, byte[] data) => UploadDataTaskAsync(address, method, data);
        Task<byte[]> IWebClient.UploadDataTaskAsync(Uri address, string method, byte[] data) => UploadDataTaskAsync(address, method, data);

        Task<byte[]> IWebClient.UploadFileTaskAsync(string address, string fileName) => UploadFileTaskAsync(address, fileName);
        Task<byte[]> IWebClient.UploadFileTaskAsync(Uri address, string fileName) => UploadFileTaskAsync(address, fileName);
        Task<byte[]> IWebClient.UploadFileTaskAsync(string address, string method, string fileName) => UploadFileTaskAsync(address, method, fileName);
        Task<byte[]> IWebClient.UploadFileTaskAsync(Uri address, string method, string fileName) => UploadFileTaskAsync(address, method, fileName);

        Task<byte[]> IWebClient.UploadValuesTaskAsync(string address, NameValueCollection data) => UploadValuesTaskAsync(address, data);
        Task<byte[]> IWebClient.UploadValuesTaskAsync(string address, string method, NameValueCollection data) => UploadValuesTaskAsync(address, method, data);
        Task<byte[]> IWebClient.UploadValuesTaskAsync(Uri address, NameValueCollection data) => UploadValuesTaskAsync(address, data);
        Task<byte[]> IWebClient.UploadValuesTaskAsync(Uri address, string method, NameValueCollection data) => UploadValuesTaskAsync(address, method, data);
    }
}
