using System;
using System.Collections.Generic;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace MapPointBatchGeocoder.Example
{
    // Does the part of the SSIS data flow engine and its designer for one GeocoderTransformation:
    // its metadata, the package's variables, the input columns, the properties and the run.
    public class DataFlowHost
    {
        public readonly IDTSComponentMetaData100 MetaData = new IDTSComponentMetaData100 { Name = "MapPoint Batch Geocoder" };
        public readonly TaskHost PipelineTask = new TaskHost();
        public readonly GeocoderTransformation Component = new GeocoderTransformation();

        // The component gets its properties, then one DT_WSTR input column per name.
        public DataFlowHost(IEnumerable<string> columnNames)
        {
            PipelineTask.Variables.Add("System", "PackageName", "Example");
            PipelineTask.Variables.Add("User", "MapPointUserName", "");
            PipelineTask.Variables.Add("User", "MapPointPassword", "");
            PipelineTask.Variables.Add("User", "MapPointUseStaging", true);
            PipelineTask.Variables.Add("User", "MapPointDataSourceName", "");

            Component.ComponentMetaData = MetaData;
            Component.VariableDispenser = new IDTSVariableDispenser100(PipelineTask.Variables);
            Component.BufferManager = new IDTSBufferManager100(MetaData);
            Component.ProvideComponentProperties();

            foreach (string name in columnNames)
            {
                IDTSInputColumn100 column = Input.InputColumnCollection.New();
                column.Name = name;
                column.SetDataTypeProperties(DataType.DT_WSTR, 255, 0, 0, 0);
            }
        }

        public IDTSInput100 Input { get { return MetaData.InputCollection[0]; } }
        public IDTSOutput100 Output { get { return MetaData.OutputCollection[0]; } }

        // Binds the variable properties to the user variables and the source properties to the
        // first four input columns: entity ID, address line, city and postal code.
        public void SetProperties(bool stubData)
        {
            SetProperty("MapPoint UserName", "User::MapPointUserName");
            SetProperty("MapPoint Password", "User::MapPointPassword");
            SetProperty("MapPoint UseStaging", "User::MapPointUseStaging");
            SetProperty("MapPoint DataSourceName", "User::MapPointDataSourceName");
            SetProperty("Source EntityID", Input.InputColumnCollection[0].Name);
            SetProperty("Source AddressLine", Input.InputColumnCollection[1].Name);
            SetProperty("Source PrimaryCity", Input.InputColumnCollection[2].Name);
            SetProperty("Source PostalCode", Input.InputColumnCollection[3].Name);
            SetProperty("Service Stub MapPoint Data", stubData);
        }

        public void SetProperty(string name, object value)
        {
            MetaData.CustomPropertyCollection[name].Value = value;
        }

        public void SetVariables(string userName, string password, bool useStaging, string dataSourceName)
        {
            PipelineTask.Variables["User::MapPointUserName"].Value = userName;
            PipelineTask.Variables["User::MapPointPassword"].Value = password;
            PipelineTask.Variables["User::MapPointUseStaging"].Value = useStaging;
            PipelineTask.Variables["User::MapPointDataSourceName"].Value = dataSourceName;
        }

        // Runs the data flow over one buffer of rows, then the end of the rowset, and returns the
        // output rows in the order of the output columns.
        public List<object[]> Run(IEnumerable<object[]> rows)
        {
            Component.PreExecute();
            int outputWidth = Output.OutputColumnCollection.Count;
            PipelineBuffer outputBuffer = new PipelineBuffer(outputWidth);
            Component.PrimeOutput(1, new int[] { Output.ID }, new PipelineBuffer[] { outputBuffer });

            PipelineBuffer inputBuffer = new PipelineBuffer(Input.InputColumnCollection.Count);
            foreach (object[] row in rows)
            {
                inputBuffer.AddRow();
                for (int i = 0; i < row.Length; i++) inputBuffer[i] = row[i];
            }
            Component.ProcessInput(Input.ID, inputBuffer);
            Component.ProcessInput(Input.ID, new PipelineBuffer(0, true));
            if (!outputBuffer.EndOfRowset) throw new InvalidOperationException("The component did not end its output.");
            Component.PostExecute();

            List<object[]> output = new List<object[]>();
            while (outputBuffer.NextRow())
            {
                object[] row = new object[outputWidth];
                for (int i = 0; i < outputWidth; i++) row[i] = outputBuffer[i];
                output.Add(row);
            }
            return output;
        }
    }
}
