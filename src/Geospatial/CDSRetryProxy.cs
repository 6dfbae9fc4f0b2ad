/*
 * Wraps one CustomerDataService web-service client so that each of its seven calls is retried.
 * Every public method packs its arguments into an object array and passes them, tagged with a
 * command, to RunCommand. RunCommand unpacks the arguments, calls the service, and after an
 * exception sleeps and tries again until its attempt budget is spent. The two settable properties
 * write straight through to the client, so they take effect on the next call. Dispose releases the
 * client.
 */
using System;
using System.Linq;
using MapPointBatchGeocoder.MapPointCustomerDataServices;
using System.Threading;
using System.Net;

namespace Geospatial
{
    /// <summary>
    /// Proxy for the CustomerDataService class that retries operations that fail.
    /// </summary>
    class CDSRetryProxy : IDisposable
    {
        #region Fields

        /// <summary>
        /// Total number of tries per command, counting the first one, not the number of extra
        /// retries.
        /// </summary>
        int retryAttempts = 0;
        /// <summary>
        /// Pause between tries, in seconds; RunCommand multiplies it by 1000 for Thread.Sleep.
        /// </summary>
        int retryDelay = 0;
        CustomerDataService cds = new CustomerDataService();

        #endregion

        #region Constructors

        public CDSRetryProxy(int retryAttempts, int retryDelay)
        {
            this.retryAttempts = retryAttempts;
            this.retryDelay = retryDelay;
        }

        #endregion

        #region WebMethods

        public string StartDownload(DownloadSpecification specification)
        {
            // The cast works because RunCommand returns the service's result object unchanged.
            return (string)RunCommand(MapPointCommand.StartDownload, specification);
        }

        public string GetDownloadFileURL(string jobID)
        {
            return (string)RunCommand(MapPointCommand.GetDownloadFileURL, jobID); 
        }

        public JobState GetJobState(string jobID)
        {
            return (JobState)RunCommand(MapPointCommand.GetJobState, jobID);
        }

        public string DeleteDataSource(string DataSourceName, LocationDataEnvironment Environment)
        {
            return (string)RunCommand(MapPointCommand.DeleteDataSource, DataSourceName, Environment);
        }

        public string StartUpload(UploadSpecification specification)
        {
            return (string)RunCommand(MapPointCommand.StartUpload, specification);
        }

        /// <summary>
        /// Geocoder passes the running byte total back in as bytesPreviouslyUploaded and replaces
        /// it with the value returned here.
        /// </summary>
        public long UploadData(string jobID, [System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary")]  byte[] buffer, long bytesPreviouslyUploaded)
        {
            return (long)RunCommand(MapPointCommand.UploadData, jobID, buffer, bytesPreviouslyUploaded);
        }

        public void FinishUpload(string jobID, long totalFileSize)
        {
            // The service call has no result, so RunCommand's null return is ignored.
            RunCommand(MapPointCommand.FinishUpload, jobID, totalFileSize);
        }

        #endregion
        #region Pass-through Properties

        public ICredentials Credentials
        {
            set { cds.Credentials = value; }
        }

        public bool PreAuthenticate
        {
            set { cds.PreAuthenticate = value; }
        }

        #endregion

        private enum MapPointCommand
        {
            StartDownload,
            GetDownloadFileURL,
            GetJobState,
            DeleteDataSource,
            StartUpload,
            UploadData,
            FinishUpload
        }

        /// <summary>
        /// The order and types of commandParams must match the casts in the matching case below, or
        /// the cast throws inside the try and is retried like a service failure.
        /// </summary>
        private object RunCommand(MapPointCommand command, params object[] commandParams)
        {
            object returnValue = null;
            // A try that succeeds leaves the loop through the break after the switch, so later
            // attempts only happen after an exception.
            for (int attempt = 1; attempt <= retryAttempts; attempt++)
            {
                try
                {
                    switch (command)
                    {
                        case MapPointCommand.DeleteDataSource:
                            returnValue = cds.DeleteDataSource((string)commandParams[0], (LocationDataEnvironment)commandParams[1]);
                            break;
                        case MapPointCommand.FinishUpload:
                            cds.FinishUpload((string)commandParams[0], (long)commandParams[1]);
                            break;
                        case MapPointCommand.GetDownloadFileURL:
                            returnValue = cds.GetDownloadFileURL((string)commandParams[0]);
                            break;
                        case MapPointCommand.GetJobState:
                            returnValue = cds.GetJobState((string)commandParams[0]);
                            break;
                        case MapPointCommand.StartDownload:
                            returnValue = cds.StartDownload((DownloadSpecification)commandParams[0]);
                            break;
                        case MapPointCommand.StartUpload:
                            returnValue = cds.StartUpload((UploadSpecification)commandParams[0]);
                            break;
                        case MapPointCommand.UploadData:
                            returnValue = cds.UploadData((string)commandParams[0], (byte[])commandParams[1], (long)commandParams[2]);
                            break;
                    }
                    // If there was no error, stop retrying.
                    break;
                }
                catch (Exception ex)
                {
                    // With retryAttempts 3 and retryDelay 2, three failures give two 2-second
                    // sleeps, then this throw reports "after 3 attempts" and wraps only the last
                    // exception.
                    if (attempt >= retryAttempts)
                    {
                        throw new ApplicationException("Failed to execute MapPoint command " + command.ToString() + " after " + attempt.ToString() + " attempts.", ex);
                    }
                    Thread.Sleep(1000 * retryDelay);
                }
            }
            // Stays null when the loop body never runs, and for FinishUpload.
            return returnValue;
        }

        #region IDisposable Members

        /// <summary>
        /// Setting cds to null makes a second Dispose call skip the client, so it is released only
        /// once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (cds != null)
                {
                    cds.Dispose();
                    cds = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true); // Clean up managed and unmanaged resources (in this case, just managed ones)

            GC.SuppressFinalize(this); // Since Dispose has been called and we're clean, stop the GC from checking
        }

        #endregion IDisposable Members

    }
}
