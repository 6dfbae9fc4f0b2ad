using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Types;

namespace MapPointBatchGeocoder
{
    [DtsPipelineComponent(
        DisplayName="MapPoint Batch Geocoder",
        ComponentType=ComponentType.Transform
    )]
    public class GeocoderTransformation : PipelineComponent
    {
        private string  mappointUserName = "";
        private string  mappointPassword = "";

        private int     serviceRetryAttempts = 10;
        private int     serviceRetryDelay = 5;

        private string  mappointDataSourceName = "";

        const int MAPPOINT_SRID = 4326;
        const string MAPPOINT_ENTITYTYPENAME = "BatchGeocode";

        const string OUTPUT_COLUMN_NAME_GEOPOINT = "GeoPoint";
        const string OUTPUT_COLUMN_NAME_MATCHCODE = "MatchCode";

        const string PROPERTY_NAME_MP_USERNAME = "MapPoint UserName";
        const string PROPERTY_NAME_MP_PASSWORD = "MapPoint Password";
        const string PROPERTY_NAME_MP_USESTAGING = "MapPoint UseStaging";
        const string PROPERTY_NAME_MP_DATASOURCENAME = "MapPoint DataSourceName";

        const string PROPERTY_NAME_SERVICE_RETRYATTEMPTS = "Service Retry Attempts";
        const string PROPERTY_NAME_SERVICE_RETRYDELAY = "Service Retry Delay";
        const string PROPERTY_NAME_SERVICE_STUBDATA = "Service Stub MapPoint Data";

        const string PROPERTY_NAME_INPUT_ENTITYID = "Source EntityID";
        const string PROPERTY_NAME_INPUT_ADDRESSLINE = "Source AddressLine";
        const string PROPERTY_NAME_INPUT_POSTALCODE = "Source PostalCode";
        const string PROPERTY_NAME_INPUT_PRIMARYCITY = "Source PrimaryCity";

        const string MAPPOINT_RETURN_VALUE_BAD = "Bad";

        const string REGEX_MATCH = @"[,<>;]";
        const string REGEX_REPLACE = @" ";

        // Locally cached variables
        PipelineBuffer outputBuffer;
        Hashtable bufferInputLineageMap;
        Hashtable bufferOutputLineageMap;

        Hashtable passThruRows = null;

        Geospatial.Geocoder geocoder;

        bool mappointUseStaging = false;
        bool serviceStubMapPointData = false;

        #region Process Input

        // Executes once for every rowset passed into the transformation
        public override void ProcessInput(int inputID, PipelineBuffer buffer)
        {
            // Each input buffer, the one marked as the end of the rowset included, becomes exactly
            // one geocode batch. Rows are never carried over from one buffer to the next.

            // Setup a new map in which each row of the buffer
            // can be stored as a hashtable
            passThruRows = new Hashtable();

            // First retrieve all the addresses from the buffer
            // and execute the first batch geocode
            while (buffer.NextRow())
            {
                // Remove any special characters which may have been accidentally pasted into the input column
                string strSourceEntityID = Regex.Replace(buffer[(int)bufferInputLineageMap[SourceEntityIDColumnName]].ToString(), REGEX_MATCH, REGEX_REPLACE);
                // Each of , < > ; becomes a single space, so "12,Main" becomes "12 Main".
                // String lengths are unchanged.
                string strSourceAddressLine = Regex.Replace(buffer[(int)bufferInputLineageMap[SourceAddressLineColumnName]].ToString(), REGEX_MATCH, REGEX_REPLACE);
                string strSourcePrimaryCity = Regex.Replace(buffer[(int)bufferInputLineageMap[SourcePrimaryCityColumnName]].ToString(), REGEX_MATCH, REGEX_REPLACE);
                string strSourcePostalCode = Regex.Replace(buffer[(int)bufferInputLineageMap[SourcePostalCodeColumnName]].ToString(), REGEX_MATCH, REGEX_REPLACE);

                // Loop through all the input columns and add them to the 
                // hashtable so that we can access them on the other side
                Hashtable htRow = new Hashtable();
                foreach (IDTSInputColumn100 inCol in InCols)
                {
                    // Every input column is copied before geocoding because the input buffer
                    // can't be read once the batch results come back. The copies are matched
                    // up again by EntityID.
                    htRow.Add(inCol.Name, buffer[(int)bufferInputLineageMap[inCol.Name]]);
                }

                // Check for a duplicate EntityID and throw an exception if one is found
                if (passThruRows.ContainsKey(strSourceEntityID)) { throw new ApplicationException("Duplicate EntityID detected.  EntityID must be unique"); }

                // Add the hashtable to the main store
                passThruRows.Add(strSourceEntityID, htRow);

                // Add the address here
                geocoder.AddAddress(strSourceEntityID, strSourceAddressLine, strSourcePrimaryCity, strSourcePostalCode);
            }

            // Execute the first batch geocode (and DataReader.Read())
            if (geocoder.AddressCount != 0) FlushCurrentBatch();  // Force out the last batch if there was no trigger to do so
            
            // When done, clean up the hashtable
            passThruRows = null;

            if (buffer.EndOfRowset)
            {
                // The output is closed only after the input signals its end, once this buffer's
                // rows are written. Rows already written for earlier buffers stay in the output.
                outputBuffer.SetEndOfRowset();
            }
        }

        /// <summary>
        /// Output rows follow the order and membership of the geocoder's results, not the input
        /// order. An input row with no returned result produces no output row.
        /// </summary>
        private void FlushCurrentBatch()
        {
            // Do the batch geocode
            geocoder.ExecuteBatch();

            // Read each one of the rows returned
            while (geocoder.Read())
            {
                // Add a new return row
                outputBuffer.AddRow();

                // For each row, retrieve it from the main store and write out the fields
                Hashtable htRow = (Hashtable)passThruRows[geocoder.GetEntityID];
                foreach (IDTSInputColumn100 inCol in InCols)
                {
                    // Output columns share their names with input columns; ReinitializeMetaData
                    // guarantees this by creating them that way.
                    outputBuffer[(int)bufferOutputLineageMap[inCol.Name]] = htRow[inCol.Name];
                }

                // Add the MapPoint fields
                outputBuffer[(int)bufferOutputLineageMap[OUTPUT_COLUMN_NAME_MATCHCODE]] = geocoder.GetMatchCode;

                // If the MatchCode was deemed 'bad' then set GeoPoint to null.  Otherwise, set GeoPoint to the lat/lon that were returned. 
                if (geocoder.GetMatchCode.ToLower() == MAPPOINT_RETURN_VALUE_BAD.ToLower())
                {
                    outputBuffer.SetNull((int)bufferOutputLineageMap[OUTPUT_COLUMN_NAME_GEOPOINT]);
                }
                else
                {
                    outputBuffer[(int)bufferOutputLineageMap[OUTPUT_COLUMN_NAME_GEOPOINT]] = NewGeoPoint(geocoder.GetLatitude, geocoder.GetLongitude).Value;
                }
            }

            // Reset the batch to begin the import again
            geocoder.Reset();
        }

        #endregion


        #region PreExecute and PostExecute

        public override void PreExecute()
        {
            base.PreExecute();

            // Load variables
            IDTSVariables100 vars = null;
            this.VariableDispenser.LockForRead(ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_USESTAGING].Value.ToString());
            this.VariableDispenser.LockForRead(ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_DATASOURCENAME].Value.ToString());
            this.VariableDispenser.LockForRead(ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_USERNAME].Value.ToString());
            this.VariableDispenser.LockForRead(ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_PASSWORD].Value.ToString());
            VariableDispenser.GetVariables(out vars);

            mappointUserName = vars[ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_USERNAME].Value].Value.ToString().Trim();
            mappointPassword = vars[ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_PASSWORD].Value].Value.ToString().Trim();

            // This cast throws unless the named variable is Boolean.
            mappointUseStaging = (bool)vars[ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_USESTAGING].Value].Value;
            mappointDataSourceName = vars[ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_MP_DATASOURCENAME].Value].Value.ToString().Trim();
            vars.Unlock();

            // These are literal properties. Their values are read directly and must be integers.
            serviceRetryAttempts = (int)ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_SERVICE_RETRYATTEMPTS].Value;
            serviceRetryDelay = (int)ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_SERVICE_RETRYDELAY].Value;

            serviceStubMapPointData  = (bool)ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_SERVICE_STUBDATA].Value;

            // Cannot use stubbing in the production environment
            if (serviceStubMapPointData && !mappointUseStaging)
            {
                throw new ApplicationException("Cannot use the 'Stub MapPoint Data' option in the production environment.");
            }

            // Associate the buffers with the input and output columns being used so
            // that we can insert into the buffer later on
            bufferInputLineageMap = new Hashtable();
            bufferOutputLineageMap = new Hashtable();

            foreach (IDTSInputColumn100 inCol in InCols)
            {
                bufferInputLineageMap.Add(
                    inCol.Name,
                    BufferManager.FindColumnByLineageID(ComponentMetaData.InputCollection[0].Buffer, inCol.LineageID)
                );
            }
            foreach (IDTSOutputColumn100 outCol in OutCols)
            {
                bufferOutputLineageMap.Add(
                    outCol.Name,
                    BufferManager.FindColumnByLineageID(ComponentMetaData.OutputCollection[0].Buffer, outCol.LineageID)
                );
            }

            // Initialize the Geocoder object
            geocoder = new Geospatial.Geocoder(
                mappointUserName, 
                mappointPassword,
                mappointDataSourceName,
                MAPPOINT_ENTITYTYPENAME,
                mappointUseStaging,
                serviceRetryAttempts,
                serviceRetryDelay,
                serviceStubMapPointData
            );

            // Geocoder verbose messages are forwarded to the package log as OnInformation entries.
            geocoder.RaiseLogVerboseEvent += new EventHandler<Geospatial.LogVerboseEventArgs>(HandleGeocoderLogVerboseEvent);
        }

        public override void PostExecute()
        {
            base.PostExecute();
            // PostExecute runs after all input has been processed, so the geocoder is not needed
            // any more.
            geocoder.Dispose();
        }

        public override void PrimeOutput(int outputs, int[] outputIDs, PipelineBuffer[] buffers)
        {
            // This buffer must be kept because ProcessInput writes into it later. With an
            // asynchronous output, the input buffers can't carry the new rows.
            if (buffers.Length > 0) outputBuffer = buffers[0];
        }

        #endregion


        #region ProvideComponentProperties

        public override void ProvideComponentProperties()
        {
            base.ProvideComponentProperties();

            IDTSOutput100 output = ComponentMetaData.OutputCollection[0];
            IDTSInput100 input = ComponentMetaData.InputCollection[0];

            input.Name = "Input";
            output.Name = "Output";

            // Setting SynchronousInputID to 0 makes the output asynchronous. Output rows are only
            // ever created by AddRow in FlushCurrentBatch, into the buffer captured in
            // PrimeOutput.
            output.SynchronousInputID = 0;

            // Global properties
            AddCustomProperty(PROPERTY_NAME_MP_USERNAME, "The username of the MapPoint account.", "", CustomPropertiesBase.Variables);
            AddCustomProperty(PROPERTY_NAME_MP_PASSWORD, "The password of the MapPoint account.", "", CustomPropertiesBase.Variables);
            AddCustomProperty(PROPERTY_NAME_MP_USESTAGING, "Set to True to use the MapPoint staging environment.", "", CustomPropertiesBase.Variables);
            AddCustomProperty(PROPERTY_NAME_MP_DATASOURCENAME, "The name of the data source to use for geocoding (i.e. MyAccount123456.123456.Customer). The datasource will be created if it does not exist.", "", CustomPropertiesBase.Variables);

            // Geocode service-level properties
            AddCustomProperty(PROPERTY_NAME_SERVICE_RETRYATTEMPTS, "Number of attempts to retry accessing MapPoint services in case of network failure.", serviceRetryAttempts, CustomPropertiesBase.Literal);
            AddCustomProperty(PROPERTY_NAME_SERVICE_RETRYDELAY, "The delay between retries (in seconds).", serviceRetryDelay, CustomPropertiesBase.Literal);
            // Stubbing is refused at run time unless UseStaging is true.
            AddCustomProperty(PROPERTY_NAME_SERVICE_STUBDATA, "If true, will cause the transformation to avoid any Web Service calls and instead will synthesis fake lat/lon values instead of invoking the service. Useful for testing purposes.", serviceStubMapPointData, CustomPropertiesBase.Literal);

            // Input columns
            AddCustomProperty(PROPERTY_NAME_INPUT_ENTITYID, "The input column to use as the MapPoint EntityID.", "", CustomPropertiesBase.InputColumns);
            AddCustomProperty(PROPERTY_NAME_INPUT_ADDRESSLINE, "The input column to use as the MapPoint AddressLine.", "", CustomPropertiesBase.InputColumns);
            AddCustomProperty(PROPERTY_NAME_INPUT_PRIMARYCITY, "The input column to use as the MapPoint PrimaryCity.", "", CustomPropertiesBase.InputColumns);
            AddCustomProperty(PROPERTY_NAME_INPUT_POSTALCODE, "The input column to use as the MapPoint PostalCode.", "", CustomPropertiesBase.InputColumns);
        }

        #endregion


        #region ReinitializeMetaData and Validate

        public override void ReinitializeMetaData()
        {
            if (!ComponentMetaData.AreInputColumnsValid) ComponentMetaData.RemoveInvalidInputColumns();

            // Rebuild all the input and output columns
            ComponentMetaData.OutputCollection[0].OutputColumnCollection.RemoveAll();

            foreach (IDTSInputColumn100 inCol in InCols)
            {
                IDTSOutputColumn100 outCol = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();
                outCol.Name = inCol.Name;
                outCol.SetDataTypeProperties(inCol.DataType, inCol.Length, inCol.Precision, inCol.Scale, inCol.CodePage);
            }

            IDTSOutputColumn100 newColumnGeoPoint = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();
            newColumnGeoPoint.Name = OUTPUT_COLUMN_NAME_GEOPOINT;
            // DT_IMAGE holds the serialized geography bytes from NewGeoPoint.
            newColumnGeoPoint.SetDataTypeProperties(DataType.DT_IMAGE, 0, 0, 0, 0);

            IDTSOutputColumn100 newColumnMatchCode = ComponentMetaData.OutputCollection[0].OutputColumnCollection.New();
            newColumnMatchCode.Name = OUTPUT_COLUMN_NAME_MATCHCODE;
            // Match codes longer than 10 characters will not fit this column.
            newColumnMatchCode.SetDataTypeProperties(DataType.DT_WSTR, 10, 0, 0, 0);
        }

        public override DTSValidationStatus Validate()
        {
            DTSValidationStatus status;
            status = base.Validate();

            // If different output columns are detected, reinitialize the component 
            // meta data. This is done because initialize metadata will not be
            // called otherwise when columns are changed in the source
            foreach (IDTSInputColumn100 inCol in InCols)
            {
                if (!OutputColumnExists(inCol.Name))
                {
                    ReinitializeMetaData();
                    break;
                }
            }

            // Check GeoPoint and MatchCode columns exist
            if (!OutputColumnExists(OUTPUT_COLUMN_NAME_GEOPOINT) || !OutputColumnExists(OUTPUT_COLUMN_NAME_MATCHCODE))
            {
                ReinitializeMetaData();
            }

            // Make sure required cmponent properties were actually specified
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_INPUT_ADDRESSLINE)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_INPUT_PRIMARYCITY)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_INPUT_ENTITYID)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_INPUT_POSTALCODE)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;

            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_MP_USERNAME)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_MP_PASSWORD)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_MP_USESTAGING)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_MP_DATASOURCENAME)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;

            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_SERVICE_RETRYATTEMPTS)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_SERVICE_RETRYDELAY)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;
            if (!ValidateCustomPropertySpecified(PROPERTY_NAME_SERVICE_STUBDATA)) return DTSValidationStatus.VS_NEEDSNEWMETADATA;

            return status;
        }

        #endregion


        #region Static utility methods

        private enum CustomPropertiesBase
        {
            Literal,
            Variables,
            InputColumns
        }

        private IDTSCustomProperty100 AddCustomProperty(string name, string description, object defaultValue, CustomPropertiesBase propertiesBase)
        {
            IDTSCustomProperty100 thisProperty = ComponentMetaData.CustomPropertyCollection.New();
            thisProperty.Name = name;
            thisProperty.Description = description;
            thisProperty.Value = defaultValue;

            // Variable and input-column properties get a notify expression type and a picker
            // converter. Literal properties keep the defaults and are typed in directly.
            if (propertiesBase == CustomPropertiesBase.Variables)
            {
                thisProperty.ExpressionType = DTSCustomPropertyExpressionType.CPET_NOTIFY;
                thisProperty.TypeConverter = typeof(VariablesTypeConverter).AssemblyQualifiedName;
            }
            else if (propertiesBase == CustomPropertiesBase.InputColumns)
            {
                thisProperty.ExpressionType = DTSCustomPropertyExpressionType.CPET_NOTIFY;
                thisProperty.TypeConverter = typeof(InputColumnsTypeConverter).AssemblyQualifiedName;
            }

            return thisProperty;
        }

        #endregion


        #region Helper Methods

        private bool OutputColumnExists(string columnName)
        {
            // The collection indexer throws when no column has that name, so a missing column is
            // reported as false.
            try
            {
                IDTSOutputColumn100 column = OutCols[columnName];
                return true;
            }
            catch 
            {
                return false;
            }
        }


        private bool ValidateCustomPropertySpecified(string propertyName)
        {
            // A value made only of whitespace counts as not specified.
            if (string.IsNullOrEmpty(ComponentMetaData.CustomPropertyCollection[propertyName].Value.ToString().Trim()))
            {
                bool fireAgain = false;

                // Fire an event notifying the user that the custom property should be set
                object[] parms = new object[] { DateTime.Now };
                ComponentMetaData.FireCustomEvent("Property Not Specified", "The '" + propertyName + "' was not specified.", ref parms, "MapPoint Batch Geocoder", ref fireAgain);
                return false;
            }
            else
            {
                return true;
            }
        }


        private static SqlBytes NewGeoPoint(string latitude, string longitude)
        {
            // A missing latitude or longitude gives null, and the .Value call at the point of use
            // would then throw.
            if (latitude == null || longitude == null) 
                return null;

            // Latitude comes first, then longitude; swapping them still builds a valid point, just
            // in the wrong place. SRID 4326 is WGS 84. The text is parsed with the invariant culture,
            // so its decimal separator is a period whatever the machine's culture.
            SqlGeography sqlGeography = SqlGeography.Point(double.Parse(latitude, CultureInfo.InvariantCulture), double.Parse(longitude, CultureInfo.InvariantCulture), MAPPOINT_SRID);
            
            // Write the bytes in a stream and pass that in the constructor
            MemoryStream mstream = new MemoryStream();
            BinaryWriter binaryWriter = new BinaryWriter(mstream);
            sqlGeography.Write(binaryWriter);

            return new SqlBytes(mstream);
        }

        private void HandleGeocoderLogVerboseEvent(object sender, Geospatial.LogVerboseEventArgs e)
        {
            // Re-raise
            LogVerbose(e.Message);
        }

        private void LogVerbose(string message)
        {
            // PostLogMessage takes a byte array by ref; no data bytes are sent with the message.
            byte[] dataBytes = null;
            ComponentMetaData.PostLogMessage("OnInformation", ComponentMetaData.Name, message, DateTime.Now, DateTime.Now, 0, ref dataBytes);
        }

        #endregion


        #region Helper Properties

        IDTSInputColumnCollection100 InCols
        {
            get { return ComponentMetaData.InputCollection[0].InputColumnCollection; }
        }

        IDTSOutputColumnCollection100 OutCols
        {
            get { return ComponentMetaData.OutputCollection[0].OutputColumnCollection; }
        }

        private string SourceAddressLineColumnName
        {
            get { return ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_INPUT_ADDRESSLINE].Value.ToString().Trim(); }
        }

        private string SourcePrimaryCityColumnName
        {
            get { return ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_INPUT_PRIMARYCITY].Value.ToString().Trim(); }
        }

        private string SourceEntityIDColumnName
        {
            get { return ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_INPUT_ENTITYID].Value.ToString().Trim(); }
        }

        private string SourcePostalCodeColumnName
        {
            get { return ComponentMetaData.CustomPropertyCollection[PROPERTY_NAME_INPUT_POSTALCODE].Value.ToString().Trim(); }
        }

        #endregion

    }

}
