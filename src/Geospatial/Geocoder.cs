using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using MapPointBatchGeocoder.MapPointCustomerDataServices;
using System.Threading;
using System.Globalization;

namespace Geospatial
{
    /// <summary>
    /// <para>Enables batch geocoding (converting a location to latitude and longitude) of as many as 50,000 addresses in one request.
    /// The addresses that are returned include latitude-longitude (geocode) coordinates and additional address information.</para>
    /// <para>To properly release unmanaged resources, this class assumes that consumers will invoke its <c>Dispose</c> method
    /// when it has completed its operations.  This can be done explicitly by simply calling the method as is standard in objects 
    /// that implement the <c>IDisposable</c> pattern, by using the <c>using</c> block supplied by C#,
    /// or by using C# 3.0's <c>using</c> statement (see http://msdn.microsoft.com/en-us/library/yh598w02.aspx for more info).</para>
    /// </summary>
    public class Geocoder : IDisposable
    {
        #region Constants

        /// <summary>
        /// Starting capacity of the in-memory upload file, in bytes; the stream grows past this if
        /// needed and ExecuteBatch trims it to the written length before sending.
        /// </summary>
        private const int BATCH_INITIAL_CAPACITY = 1000000;
        /// <summary>
        /// Bytes sent per UploadData call. A 120,000-byte batch goes up as 50,000, 50,000 and
        /// 20,000.
        /// </summary>
        private const int UPLOAD_CHUNK_SIZE = 50000;
        /// <summary>
        /// Seconds between job state polls against the staging environment; production waits longer
        /// per poll.
        /// </summary>
        private const int JOB_STATUS_POLL_DELAY_STAGING = 5;
        private const int JOB_STATUS_POLL_DELAY_PRODUCTION = 20;

        // Column names in the MapPoint Customer Data Services "Upload Job" data file that the Geocoder uses.
        // For more information about the upload data file, see http://msdn.microsoft.com/en-us/library/dd797110(MSDN.10).aspx.
        private const String FILE_HEADER = "EntityID,AddressLine,PrimaryCity,Subdivision,PostalCode,CountryRegion,Phone,Latitude,Longitude";

        // Cursor
        private const int CURSOR_UNINITIALIZED = -1; // "There are no results"
        /// <summary>
        /// Set once Read has run past the last row, so that later Reads keep returning false until
        /// ExecuteBatch resets the cursor.
        /// </summary>
        private const int CURSOR_EOF = -2;           // "Null.  Cursor is after last row."

        // Cursor position offset constant.
        // The cursorPos is a base-0 index.
        // It is initialized to -1, which represents "zero results."
        // The following Reads cause cursorPos to refer to the first record (at index 0).
        // However, the geocodedRows array is a base-0 index to arrays of strings extracted from CSV data returned from the CDS Geocoding service,
        // and there is a "header" string occupying the first entry of this array.
        // Thus, we need to offset the first entry in geocodedRows so that it refers to the first entry of data and not the header when the cursor
        // is pointing to row 0.
        private const int HEADER_OFFSET = 2;

        // Indices for the components of the header that is returned in the CSV from CDS Geocoding service.
        private const int INDEX_HEADER_ENTITYID = 0;
        /// <summary>
        /// These indices must match the column order of FILE_HEADER and of the rows built in
        /// AddAddress, since results are read back by position.
        /// </summary>
        private const int INDEX_HEADER_ADDRESSLINE = 1;
        private const int INDEX_HEADER_PRIMARYCITY = 2;
        private const int INDEX_HEADER_SUBDIVISION = 3;
        private const int INDEX_HEADER_POSTALCODE = 4;
        private const int INDEX_HEADER_COUNTRYREGION = 5;
        private const int INDEX_HEADER_PHONE = 6;
        private const int INDEX_HEADER_LATITUDE = 7;
        private const int INDEX_HEADER_LONGITUDE = 8;
        /// <summary>
        /// Match code is the tenth field, one past the nine columns of FILE_HEADER, so it exists
        /// only in returned rows.
        /// </summary>
        private const int INDEX_HEADER_MATCHCODE = 9;

        #endregion Constants

        #region Private members

        private CDSRetryProxy cdsRetry;
        private NetworkCredential credentials;
        private MemoryStream dataStream;

        /// <summary>
        /// When true, no web service is called, including the data source delete on Dispose.
        /// </summary>
        private Boolean useStubCode;        // Indicates whether debug stubbing of the responses should occur.
        private bool useStaging = true;     // Whether to use MapPoint staging
        private string dataSourceName = "";
        private string entityTypeName = "";
        private Int32 addressCount;
        /// <summary>
        /// Used both to terminate every written line and to split the downloaded result into rows.
        /// </summary>
        private String[] charLineSeparator = { "\r\n" };
        private Char[] charCommaSeparator = { ',' };

        private String[] geocodedRows;
        private String[] geocodedFields;
        private Boolean isGeocoded;
        /// <summary>
        /// A fresh object holds no results until ExecuteBatch has run.
        /// </summary>
        private Int32 cursorPos = CURSOR_UNINITIALIZED;

        #endregion Private members

        #region Public members - eventing

        /// <summary>
        /// Verbose progress messages go to this handler; with no handler attached they are dropped.
        /// </summary>
        public EventHandler<LogVerboseEventArgs> RaiseLogVerboseEvent;

        #endregion Public members - eventing

        #region Constructors

        // MapPoint Batch Geocoder constructor to request access to the MapPoint Geocoding service.
        public Geocoder(String mappointUserName, String mappointPassword, String dataSourceName, String entityTypeName, bool useStaging, int retryAttempts, int retryDelay, bool stubData)
        {
            // The data source name is used for upload, download and the delete on Dispose, so one
            // Geocoder works against a single data source.
            this.dataSourceName = dataSourceName;
            this.entityTypeName = entityTypeName;
            this.useStaging = useStaging;
            this.useStubCode = stubData;

            // Every web service call goes through the retry proxy, which gets the same credentials
            // later used to download the result file.
            this.cdsRetry = new CDSRetryProxy(retryAttempts, retryDelay);
            this.credentials = new NetworkCredential(mappointUserName, mappointPassword);
            this.cdsRetry.Credentials = this.credentials;
            this.cdsRetry.PreAuthenticate = true;
            // Reset creates the stream and writes the header, so AddAddress can be called straight
            // after construction.
            Reset();
        }

        #endregion Constructors

        #region Public methods - IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The remote data source is deleted on the first dispose, and the wait blocks
                // until the delete job leaves Pending or InProcess.
                if (!useStubCode && cdsRetry != null)
                {
                    DeleteDataSource();
                }

                if (dataStream != null)
                {
                    dataStream.Dispose();
                    dataStream = null;
                }

                if (cdsRetry != null)
                {
                    cdsRetry.Dispose();
                    cdsRetry = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true); // Clean up managed and unmanaged resources (in this case, just managed ones)

            GC.SuppressFinalize(this); // Since Dispose has been called and we're clean, stop the GC from checking
        }

        #endregion Public methods - IDisposable

        #region Public methods

        /// <summary>
        /// Builds the Batch Job. A set of addresses for geocoding, subject to a maximum of 50,000 addresses.
        /// Does not allow any information to go into a non-UTF8 column except the PostalCode.  If you do, the information
        /// will be silently discarded per MapPoint Customer Data Services requirements.
        /// </summary>
        public void AddAddress(String entityID, String addressLine, String primaryCity, String postalCode)
        {
            // Writes empty Subdivision, CountryRegion, Phone, Latitude and Longitude fields, so
            // every row keeps the nine columns of FILE_HEADER. Values are joined as they are, so a
            // comma inside a value shifts the later columns.
            AppendTextToStream(entityID + "," + addressLine + "," + primaryCity + ",," + postalCode + ",,,,");
            addressCount++;
        }

        public void AddAddress(String entityID, String addressLine, String primaryCity, String subdivision, String postalCode, String countryRegion, String phone)
        {
            // The two trailing commas leave Latitude and Longitude empty for the service to fill
            // in.
            AppendTextToStream(entityID + "," + addressLine + "," + primaryCity + "," + subdivision + "," + postalCode + "," + countryRegion + "," + phone + ",,");
            addressCount++;
        }

        /// <summary>
        /// Executes the added addresses against the geocoding service.
        ///  
        /// Once this method has been called you will be able to call <c>Read</c> to iterate through the results.
        /// </summary>
        public void ExecuteBatch()
        {
            // The header row is always present, so the address count is the only way to tell
            // whether the batch is empty.
            if (addressCount == 0)
            {
                throw new ApplicationException("Cannot call ExecuteBatch when there are no addresses to geocode.");
            }

            // Drops unused capacity left over from the initial size before the data is read for
            // upload.
            dataStream.Capacity = (int)dataStream.Length; // Trim

            String returnValue = "";
            if (!useStubCode)
            {
                returnValue = ExecuteBatchMapPoint();
            }
            else
            {
                returnValue = ExecuteBatchStubbed();
            }

            // Recreate this so that this object can be reused; otherwise the first Read would return nothing 
            geocodedRows = returnValue.Split(charLineSeparator, System.StringSplitOptions.RemoveEmptyEntries);
            // Releases the full result text once it has been split into rows.
            returnValue = "";

            // Sets the cursor back to the start so that the first Read after a new batch returns
            // the first data row.
            cursorPos = CURSOR_UNINITIALIZED;

            // Mark the results as ready to read
            isGeocoded = true;
        }

        /// <summary>
        /// Handles calling the actual web services
        /// </summary>
        /// <returns>string important record information in the following format:
        /// EntityID,AddressLine,PrimaryCity,Subdivision,PostalCode,CountryRegion,Phone,Latitude,Longitude
        /// </returns>
        private String ExecuteBatchMapPoint()
        {
            // Upload, wait for the job, then start a download job and wait again. The download
            // reads the data source that the upload filled.
            UploadSpecification uploadSpecification = new UploadSpecification();

            // The following code block sets the metadata for the data source.
            uploadSpecification.Environment = useStaging ? LocationDataEnvironment.Staging : LocationDataEnvironment.Production;
            uploadSpecification.EntityTypeName = entityTypeName;
            uploadSpecification.GeometryType = GeometryType.Point;
            uploadSpecification.MaximumGeocodingLevel = GeocodingLevel.Street;
            uploadSpecification.RejectAmbiguousGeocodes = false;
            uploadSpecification.DataSourceName = dataSourceName;

            // The following code block starts the upload.
            string jobID = cdsRetry.StartUpload(uploadSpecification);

            // Upload the data in chunks.
            long totalBytesToUpload = dataStream.Length;
            long totalBytesUploaded = 0;

            // Writing left the position at the end, so reading would return no bytes without this.
            dataStream.Position = 0; // Reset the read location in the memory stream to the beginning before we read from it, lest we reset the totalBytesUploaded

            // This 'while' loop performs all operations related to uploading the Input File. Refer to the documentation within
            // the loop to understand the different activities performed by the while loop.
            while (totalBytesUploaded < totalBytesToUpload)
            {
                // Calculate the amount of data remaining to be uploaded.
                long remainingSize = totalBytesToUpload - totalBytesUploaded;

                // Calculate the buffer size.
                long bufferSize = ((UPLOAD_CHUNK_SIZE < remainingSize) ? UPLOAD_CHUNK_SIZE : remainingSize);

                // Prepare buffer to write.
                Byte[] buffer = new Byte[bufferSize];

                // Read a chunk of this file into the buffer.
                dataStream.Read(buffer, 0, buffer.Length);

                // Upload the data.
                totalBytesUploaded = cdsRetry.UploadData(jobID, buffer, totalBytesUploaded);

                // UploadData returns the running total, which becomes the offset for the next
                // chunk.
                OnLogVerbose("Uploaded " + totalBytesUploaded.ToString() + " out of " + totalBytesToUpload.ToString() + " bytes");
            }

            // Finish the upload.
            cdsRetry.FinishUpload(jobID, totalBytesToUpload);

            // The download must not start until the upload job has left the Pending and InProcess
            // states.
            WaitForJobToFinish(jobID);

            // Create the download specification. This will be used to create the download data file.
            DownloadSpecification downloadSpecification = new DownloadSpecification();

            downloadSpecification.Environment = useStaging ? LocationDataEnvironment.Staging : LocationDataEnvironment.Production;
            downloadSpecification.Compressed = false;
            downloadSpecification.DataSourceName = dataSourceName;
            downloadSpecification.EntityTypeName = entityTypeName;
            // The result is downloaded as Latin-1 text but decoded as a string by WebClient, and
            // then split on CRLF and comma by Read.
            downloadSpecification.Format = FileFormat.CommaDelimitedTextLatin1;
            jobID = cdsRetry.StartDownload(downloadSpecification);

            // jobID now names the download job, not the upload job.
            OnLogVerbose("JobID = \"" + jobID + "\"");

            WaitForJobToFinish(jobID);

            string downloadFileURL = cdsRetry.GetDownloadFileURL(jobID);
            // The file is fetched outside the retry proxy, so a failure here is not retried.
            using (WebClient client = new WebClient())
            {
                client.Credentials = credentials;
                return client.DownloadString(downloadFileURL);
            }
        }

        /// <summary>
        /// Stubs geocoding data for debugging purposes.
        /// </summary>
        /// <returns>string important record information in the following format:
        /// EntityID,AddressLine,PrimaryCity,Subdivision,PostalCode,CountryRegion,Phone,Latitude,Longitude
        /// </returns>
        private String ExecuteBatchStubbed()
        {
            // Builds fake results: an encoding line, the header, then every input row with random
            // latitude, longitude and match code. The leading line keeps the same two-line offset
            // as the real download.
            OnLogVerbose("Generating stubbed geocoding data (MapPoint Services will not be called.  Please check the 'Service Stub MapPoint Data' option for more info).");
            byte[] bytes = new byte[dataStream.Length];
            dataStream.Position = 0;
            // The stream is ASCII, so each byte is one character.
            dataStream.Read(bytes, 0, (int)dataStream.Length);
            string batch = System.Text.Encoding.Default.GetString(bytes);
            Random r = new Random();
            StringBuilder sb = new StringBuilder(batch.Length);
            // Good is listed four times of seven, so about 57% of stubbed rows are Good.
            string[] codes = { "Good", "Good", "Good", "Good", "Bad", "Imprecise", "Ambiguous" };
            string[] rows = batch.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            sb.Append("<encoding name='UTF-8'>\r\n");
            sb.Append(rows[0] + "\r\n");   // add header row
            // Starts at 1 to skip the header row already appended.
            for (int i = 1; i < rows.Length; i++)
            {
                string row = rows[i];
                string[] originalFields = row.Split(new string[] { "," }, StringSplitOptions.None);
                sb.Append(originalFields[INDEX_HEADER_ENTITYID] + ",");
                sb.Append(originalFields[INDEX_HEADER_ADDRESSLINE] + ",");
                sb.Append(originalFields[INDEX_HEADER_PRIMARYCITY] + ",");
                sb.Append(originalFields[INDEX_HEADER_SUBDIVISION] + ",");
                sb.Append(originalFields[INDEX_HEADER_POSTALCODE] + ",");
                sb.Append(originalFields[INDEX_HEADER_COUNTRYREGION] + ",");
                sb.Append(originalFields[INDEX_HEADER_PHONE] + ",");
                // Random latitude in [0, 90) and longitude in [0, 180), never negative.
                sb.Append((r.NextDouble() * 90).ToString(CultureInfo.InvariantCulture) + ",");
                sb.Append((r.NextDouble() * 180).ToString(CultureInfo.InvariantCulture) + ",");
                sb.Append(codes[r.Next(0, codes.Length)] + "\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Advances a cursor-like pointer through the rows that were returned from the web service.
        /// </summary>
        /// <returns><c>True</c> if at least one result is being returned; <c>False</c> if there are no results or if all results have been consumed.</returns>
        /// <remarks>Once this performs its last <c>Read</c>, it returns <c>False</c> and can never return any new data until the <c>ExecuteBatch</c> method is called again.</remarks>
        public Boolean Read()
        {
            // Read is only valid after ExecuteBatch; Reset clears this flag again.
            if (!isGeocoded)
            {
                throw new ApplicationException("Cannot call Read before ExecuteBatch has been invoked.");
            }

            // The rows before the data are skipped by HEADER_OFFSET, so the next row exists only if cursorPos + HEADER_OFFSET + 1 is in range.
            if ((cursorPos + HEADER_OFFSET + 1) >= geocodedRows.Length || (cursorPos == CURSOR_EOF))
            {
                // Once EOF is set, the check above returns false at once on every later call.
                cursorPos = CURSOR_EOF;
                return false;
            }
            else
            {
                cursorPos++;
                // HEADER_OFFSET skips two leading rows, so cursor 0 reads geocodedRows[2]. With
                // five rows, Read returns true three times.
                geocodedFields = geocodedRows[cursorPos + HEADER_OFFSET].Split(charCommaSeparator);
                return true;
            }
        }

        /// <summary>
        /// Resets this object.  After a call to <c>Reset</c>, a consumer can start creating data for a new batch job.
        /// </summary>
        public void Reset()
        {
            isGeocoded = false;
            cursorPos = CURSOR_UNINITIALIZED;
            geocodedRows = null;
            geocodedFields = null;
            addressCount = 0;

            // The old stream is dropped without Dispose. The header is written first, so it is the
            // row the stub skips.
            dataStream = null;
            dataStream = new MemoryStream(BATCH_INITIAL_CAPACITY);
            AppendTextToStream(FILE_HEADER);
        }

        #endregion Public methods

        #region Public properties

        /// <summary>
        /// Gets the current batch data size - useful for deterministic processing based on an upper threshold.
        /// </summary>
        /// <returns>Data byte count.</returns>
        public Int64 BatchSize
        {
            // The file is ASCII-encoded, so Length gives us the exact byte count.
            get { return dataStream.Length; }
        }

        /// <summary>
        /// Gets the current address count - useful for deterministic processing based on limit - normally 50,000.
        /// </summary>
        /// <returns>Address count.</returns>
        public Int32 AddressCount
        {
            // Counts AddAddress calls since the last Reset; it is not reset by ExecuteBatch.
            get { return addressCount; }
        }

        public String GetPostalCode
        {
            // The Get properties are valid only after Read has returned true. A row with fewer
            // fields than the index throws IndexOutOfRangeException.
            get { return geocodedFields[INDEX_HEADER_POSTALCODE]; }
        }
        public String GetAddressLine
        {
            get { return geocodedFields[INDEX_HEADER_ADDRESSLINE]; }
        }
        public String GetCountryRegion
        {
            get { return geocodedFields[INDEX_HEADER_COUNTRYREGION]; }
        }
        public String GetEntityID
        {
            get { return geocodedFields[INDEX_HEADER_ENTITYID]; }
        }
        public String GetLatitude
        {
            get { return geocodedFields[INDEX_HEADER_LATITUDE]; }
        }
        public String GetLongitude
        {
            get { return geocodedFields[INDEX_HEADER_LONGITUDE]; }
        }
        public String GetMatchCode
        {
            get { return geocodedFields[INDEX_HEADER_MATCHCODE]; }
        }
        public String GetPhone
        {
            get { return geocodedFields[INDEX_HEADER_PHONE]; }
        }
        public String GetPrimaryCity
        {
            get { return geocodedFields[INDEX_HEADER_PRIMARYCITY]; }
        }
        public String GetSubdivision
        {
            get { return geocodedFields[INDEX_HEADER_SUBDIVISION]; }
        }

        #endregion Public properties

        #region Private methods

        private void AppendTextToStream(String text)
        {
            // ASCII turns characters above 127 into '?', so the file holds one byte per character
            // and BatchSize equals the character count.
            Byte[] info = new ASCIIEncoding().GetBytes(text + charLineSeparator[0]);
            dataStream.Write(info, 0, info.Length);
        }

        private Int32 JobStatusPollDelay
        {
            get
            {
                // Value in seconds; WaitForJobToFinish multiplies it by 1000.
                return useStaging ? JOB_STATUS_POLL_DELAY_STAGING : JOB_STATUS_POLL_DELAY_PRODUCTION;
            }
        }

        private void DeleteDataSource()
        {
            OnLogVerbose("Deleting data source '" + dataSourceName + "'.");
            LocationDataEnvironment environment = useStaging ? LocationDataEnvironment.Staging : LocationDataEnvironment.Production;

            // Deletion is itself a job, which is awaited like upload and download.
            string jobId = cdsRetry.DeleteDataSource(dataSourceName, environment);

            WaitForJobToFinish(jobId);
        }

        /// <summary>
        /// Sleep (with polling) while the specified job is incomplete.
        /// </summary>
        /// <param name="jobID">The jobID representing the job to monitor</param>
        private void WaitForJobToFinish(string jobID)
        {
            // Polls until the state is neither Pending nor InProcess. Any other final state, apart
            // from Loading, returns without an error.
            JobState jobState = cdsRetry.GetJobState(jobID);

            while (IsWaitingState(jobState))
            {
                OnLogVerbose("Waiting: JobState is \"" + jobState.ToString() + "\"");
                // Sleeps 5 seconds on staging and 20 on production between polls. There is no
                // overall timeout.
                Thread.Sleep(JobStatusPollDelay * 1000);
                jobState = cdsRetry.GetJobState(jobID);
            }

            if (jobState == JobState.Loading)
            {   // Loading means UploadData was called, but not FinishUpload
                throw new ApplicationException("JobState is still \"Loading\".  FinishUpload was never called.");
            }

            OnLogVerbose("Final JobState is \"" + jobState.ToString() + "\"");
        }


        private static Boolean IsWaitingState(JobState state)
        {
            switch (state)
            {
                case JobState.Pending:
                case JobState.InProcess:
                    return true;
                default:
                    return false;
            }
        }

        #endregion Private methods

        #region Event raising

        private void OnLogVerbose(String message)
        {
            if (this.RaiseLogVerboseEvent != null)
            {
                LogVerboseEventArgs args = new LogVerboseEventArgs(message);
                this.RaiseLogVerboseEvent(this, args);
            }
        }

        #endregion Event raising
    }

    /// <summary>
    /// Carries one verbose log line from the Geocoder to its subscribers.
    /// </summary>
    public class LogVerboseEventArgs : EventArgs
    {
        private String msg;

        public LogVerboseEventArgs(String message)
        {
            msg = message;
        }

        public String Message { get { return msg; } }

    } // class
}
