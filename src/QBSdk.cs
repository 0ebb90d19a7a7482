/*
 * Wraps a QBXMLRP2 request processor. Open connects and begins a session whose ticket is kept in a
 * field. SendRequest opens lazily when needed, prefixes the XML header and passes the request with
 * the ticket. Close or Dispose ends the session and the connection. Once disposed, the object
 * cannot be reopened, and Open and SendRequest then throw QfmException. COM failures are logged
 * and rethrown as QfmException carrying the original exception.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.Permissions;
using QfmCommon.Exceptions;
using QfmCommon.Utilities;
using QfmExternalCommunication.Properties;
using Interop.QBXMLRP2;

namespace QfmExternalCommunication
{
    public interface IQBSdk
    {
        #region Public Methods
        void Close();
        void Open();
        string SendRequest(string request);
        #endregion
    }

    [SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
    public class QBSdk : CriticalFinalizerObject, IDisposable, IQBSdk
    {
        #region Constants
        /// <summary>
        /// Passed as both the application ID and the application name when the connection is
        /// opened.
        /// </summary>
        private const string _applicationId = "QuickBooks File Manager";
        /// <summary>
        /// Prepended to every request, so callers pass only the body that follows these
        /// declarations.
        /// </summary>
        private const string _queryHeader = "<?xml version='1.0'?> \n\t\t\t<?qbxml version=\"9.0\" ?>";
        #endregion

        #region Member Variables
        /// <summary>
        /// Set by Dispose and never cleared, which makes disposal final.
        /// </summary>
        private bool _isDisposed;
        private RequestProcessor2Class _processor;
        /// <summary>
        /// Null means no session is open; SendRequest checks this to decide whether to call Open.
        /// </summary>
        private string _ticket;
        #endregion

        #region Constructor/Finalizer
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public QBSdk()
        {
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        ~QBSdk()
        {
            Dispose(false);
        }
        #endregion

        #region Public Methods
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public void Close()
        {
            Dispose(true);
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public void Open()
        {
            if (_isDisposed)
            {
                throw new QfmException(ErrorResource.SdkObjectDisposed);
            }

            // The processor and the ticket are each created only when missing, so calling Open on
            // an already open object does nothing.
            if (_processor == null)
            {
                _processor = new RequestProcessor2Class();
            }

            if (_ticket == null)
            {
                try
                {
                    _processor.OpenConnection(_applicationId, _applicationId);
                    // The returned ticket is what ProcessRequest and EndSession later receive.
                    _ticket = _processor.BeginSession("", QBFileMode.qbFileOpenDoNotCare);
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    QfmLogger.LogErrorMessage(ex.Message);

                    // Disposing here closes a half-opened connection, but it also leaves the
                    // object unusable, so a retry needs a new instance.
                    Dispose(true);
                    throw new QfmException(ErrorResource.SdkFailedToOpen, ex);
                }
            }
        }

        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
        public string SendRequest(string request)
        {
            if (String.IsNullOrEmpty(request))
            {
                throw new ArgumentNullException("request");
            }

            if (_isDisposed)
            {
                throw new QfmException(ErrorResource.SdkObjectDisposed);
            }

            // Open either sets both fields or throws, so ProcessRequest never runs with a null
            // processor.
            if ((_processor == null) ||
                (_ticket == null))
            {
                Open();
            }

            string fullRequest = _queryHeader + request;

            string response = "";
            try
            {
                response = _processor.ProcessRequest(_ticket, fullRequest);
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                QfmLogger.LogErrorMessage(ex.Message);

                // Unlike Open, a failed request does not dispose the object, so the same session
                // stays available for later requests.
                throw new QfmException(ErrorResource.SdkRequestFailed, ex);
            }

            return response;
        }
        #endregion

        #region IDisposable Members
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) after an explicit dispose.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected Methods
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // EndSession runs before CloseConnection, and each is wrapped separately so that a
                // failure in one does not stop the other or the rest of disposal.
                if (_processor != null)
                {
                    if (_ticket != null)
                    {
                        try
                        {
                            _processor.EndSession(_ticket);
                        }
                        catch
                        {
                        }
                    }
                    try
                    {
                        _processor.CloseConnection();
                    }
                    catch
                    {
                    }

                    _processor = null;
                }

                // Only an explicit dispose clears the ticket; the finalizer path leaves it set,
                // though _isDisposed blocks further use either way.
                if (disposing)
                {
                    _ticket = null;
                }

                _isDisposed = true;
            }
        }
        #endregion
    }
}
