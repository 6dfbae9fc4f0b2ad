/*
 * Tests of the data-flow component that geocodes rows, run inside a DataFlowHost built from five
 * input column names. The static helpers NewHost, Row and GeoPoint are shared with the service
 * tests. The tests check the component's eleven custom properties and the designer dropdowns their
 * type converters supply. They also cover how Validate builds output columns or reports a blank
 * property, stubbed runs including a final buffer that carries rows, duplicate IDs, and refusal to
 * stub in production.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MapPointBatchGeocoder.Example;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Types;
using Xunit;

namespace MapPointBatchGeocoder.Tests
{
    public class GeocoderTransformationTests
    {
        /// <summary>
        /// Output rows repeat these five columns at indices 0 to 4, then GeoPoint at 5 and
        /// MatchCode at 6.
        /// </summary>
        internal static readonly string[] Columns = { "ID", "Street", "City", "Zip", "Note" };

        // A host whose properties and variables are set and whose output columns are built.
        internal static DataFlowHost NewHost(bool stubData, bool useStaging, string password)
        {
            DataFlowHost host = new DataFlowHost(Columns);
            host.SetProperties(stubData);
            // Validate runs after the properties are set and builds the output columns before the
            // variables get their values.
            host.Component.Validate();
            host.SetVariables("user", password, useStaging, "Customers");
            return host;
        }

        internal static object[] Row(params object[] values)
        {
            // The params array is returned as is, so a row reads as a plain argument list.
            return values;
        }

        // Null for a null GeoPoint, else the point that its 22 bytes hold.
        internal static SqlGeography GeoPoint(object value)
        {
            if (value == null) return null;
            // A single point in SQL Server's geography serialization takes 22 bytes, so any other
            // length fails here.
            Assert.Equal(22, ((byte[])value).Length);
            SqlGeography point = new SqlGeography();
            point.Read(new BinaryReader(new MemoryStream((byte[])value)));
            return point;
        }

        [Fact]
        public void ProvideComponentPropertiesAddsAsynchronousOutputAndElevenProperties()
        {
            DataFlowHost host = new DataFlowHost(Columns);
            IDTSCustomPropertyCollection100 properties = host.MetaData.CustomPropertyCollection;

            Assert.Equal("Input", host.Input.Name);
            Assert.Equal("Output", host.Output.Name);
            // A SynchronousInputID of 0 marks the output as asynchronous, with buffers of its own
            // rather than the input's.
            Assert.Equal(0, host.Output.SynchronousInputID);
            // Eleven properties: two for retries, one for stubbing, four MapPoint settings and
            // four source column mappings.
            Assert.Equal(11, properties.Count);
            Assert.Equal(10, properties["Service Retry Attempts"].Value);
            Assert.Equal(5, properties["Service Retry Delay"].Value);
            Assert.Equal(false, properties["Service Stub MapPoint Data"].Value);
            // Retry delay takes no expression, while the variable and column mappings below are
            // CPET_NOTIFY.
            Assert.Equal(DTSCustomPropertyExpressionType.CPET_NONE, properties["Service Retry Delay"].ExpressionType);
            foreach (string name in new[] { "MapPoint UserName", "MapPoint Password", "MapPoint UseStaging", "MapPoint DataSourceName" })
            {
                Assert.Equal(DTSCustomPropertyExpressionType.CPET_NOTIFY, properties[name].ExpressionType);
                Assert.Equal(typeof(VariablesTypeConverter).AssemblyQualifiedName, properties[name].TypeConverter);
            }
            foreach (string name in new[] { "Source EntityID", "Source AddressLine", "Source PrimaryCity", "Source PostalCode" })
            {
                Assert.Equal(DTSCustomPropertyExpressionType.CPET_NOTIFY, properties[name].ExpressionType);
                Assert.Equal(typeof(InputColumnsTypeConverter).AssemblyQualifiedName, properties[name].TypeConverter);
            }
        }

        [Fact]
        public void VariablesDropdownListsUserVariablesSorted()
        {
            DataFlowHost host = new DataFlowHost(Columns);
            DesignerContext context = new DesignerContext { PipelineTask = host.PipelineTask };

            // The sort ignores case, which puts UserName before UseStaging because r precedes s.
            // An ordinal sort would swap them, since capital S sorts before r.
            Assert.Equal(
                new[] { "User::MapPointDataSourceName", "User::MapPointPassword", "User::MapPointUserName", "User::MapPointUseStaging" },
                new VariablesTypeConverter().GetStandardValues(context).Cast<string>());
        }

        [Fact]
        public void InputColumnsDropdownListsBlankAndColumnsSorted()
        {
            DataFlowHost host = new DataFlowHost(Columns);
            DesignerContext context = new DesignerContext { DtsComponentMetadata = host.MetaData };

            // "<Blank>" comes first, followed by the five input columns in alphabetical order.
            Assert.Equal(
                new[] { "<Blank>", "City", "ID", "Note", "Street", "Zip" },
                new InputColumnsTypeConverter().GetStandardValues(context).Cast<string>());
        }

        [Fact]
        public void DropdownsAreEmptyWithoutTaskOrMetadata()
        {
            DesignerContext context = new DesignerContext();

            // Without a pipeline task or component metadata, both converters return empty lists
            // instead of throwing.
            Assert.Empty(new VariablesTypeConverter().GetStandardValues(context));
            Assert.Empty(new InputColumnsTypeConverter().GetStandardValues(context));
        }

        [Fact]
        public void ValidateBuildsOutputColumnsAndFollowsNewInputColumns()
        {
            DataFlowHost host = new DataFlowHost(Columns);
            host.SetProperties(true);

            Assert.Equal(DTSValidationStatus.VS_ISVALID, host.Component.Validate());
            IDTSOutputColumnCollection100 output = host.Output.OutputColumnCollection;
            // Output columns copy the input names in order, then add GeoPoint and MatchCode.
            Assert.Equal(Columns.Concat(new[] { "GeoPoint", "MatchCode" }), output.Cast<IDTSOutputColumn100>().Select(c => c.Name));
            Assert.Equal(DataType.DT_WSTR, output["Street"].DataType);
            Assert.Equal(255, output["Street"].Length);
            // GeoPoint is a binary column holding the 22-byte serialized point that GeoPoint()
            // reads.
            Assert.Equal(DataType.DT_IMAGE, output["GeoPoint"].DataType);
            Assert.Equal(DataType.DT_WSTR, output["MatchCode"].DataType);
            Assert.Equal(10, output["MatchCode"].Length);
            // A valid component raises no events.
            Assert.Empty(host.MetaData.Events);

            // The new input column gets a matching output column on the next Validate. It is
            // inserted at index 5, after the five existing input copies and ahead of GeoPoint,
            // giving 5 + 1 + 2 = 8 columns.
            host.Input.InputColumnCollection.New().Name = "Region";
            host.Component.Validate();
            Assert.Equal(8, output.Count);
            Assert.Equal("Region", output[5].Name);
        }

        [Fact]
        public void ValidateWithBlankPropertyNeedsNewMetadataAndNamesIt()
        {
            DataFlowHost host = new DataFlowHost(Columns);
            host.SetProperties(true);
            host.SetProperty("MapPoint Password", "  ");

            // A value of only whitespace counts as not specified. Validate asks for new metadata
            // and raises one event naming the property.
            Assert.Equal(DTSValidationStatus.VS_NEEDSNEWMETADATA, host.Component.Validate());
            Assert.Equal(new[] { "Property Not Specified: The 'MapPoint Password' was not specified." }, host.MetaData.Events);
        }

        [Fact]
        public void StubbedRunGivesEveryRowAMatchCodeAndGeoPoint()
        {
            DataFlowHost host = NewHost(true, true, "secret");
            object[][] rows =
            {
                Row("1", "1 Main St, Apt 2", "Redmond", "98052", "first"),
                Row("2", "2 Oak Rd", "Seattle", "98101", "second"),
                Row("3", "3 Elm St", "Chicago", "60601", "third"),
            };

            List<object[]> output = host.Run(rows);

            Assert.Equal(rows.Length, output.Count);
            foreach (object[] row in output)
            {
                // Output order may differ from input order, so each output row is matched to its
                // input by ID.
                object[] input = rows.Single(r => r[0].Equals(row[0]));
                Assert.Equal(input, row.Take(5));
                Assert.Contains((string)row[6], new[] { "Good", "Bad", "Imprecise", "Ambiguous" });
                // A row has a point exactly when its match code is not Bad.
                Assert.Equal((string)row[6] == "Bad", GeoPoint(row[5]) == null);
            }
            Assert.Contains(host.MetaData.LogMessages, m => m.StartsWith("OnInformation: Generating stubbed geocoding data"));

            // The last buffer, marked as the end of the rowset, may hold rows of its own.
            host = NewHost(true, true, "secret");
            // The call order mirrors the pipeline: PreExecute, then PrimeOutput hands over the
            // seven-column output buffer, then ProcessInput delivers five-column input.
            host.Component.PreExecute();
            PipelineBuffer outputBuffer = new PipelineBuffer(7);
            host.Component.PrimeOutput(1, new[] { host.Output.ID }, new[] { outputBuffer });
            PipelineBuffer lastBuffer = new PipelineBuffer(5, true);
            lastBuffer.AddRow();
            for (int i = 0; i < 5; i++) lastBuffer[i] = rows[0][i];
            host.Component.ProcessInput(host.Input.ID, lastBuffer);
            // The single end-of-rowset buffer both adds its row and closes the output, so exactly
            // that row comes out.
            Assert.True(outputBuffer.EndOfRowset);
            Assert.True(outputBuffer.NextRow());
            Assert.Equal("first", outputBuffer[4]);
            Assert.False(outputBuffer.NextRow());
        }

        [Fact]
        public void RunRefusesDuplicateEntityIDAndStubbingInProduction()
        {
            // A comma and a semicolon both become a space, so these two IDs are the same.
            DataFlowHost host = NewHost(true, true, "secret");
            ApplicationException duplicate = Assert.Throws<ApplicationException>(() => host.Run(new[] { Row("A,1", "x", "y", "z", ""), Row("A;1", "x", "y", "z", "") }));
            // The second row's ID collides with the first after normalization, so the run stops
            // with this message.
            Assert.Equal("Duplicate EntityID detected.  EntityID must be unique", duplicate.Message);

            // Stubbing with useStaging false is refused even with no rows to process.
            ApplicationException production = Assert.Throws<ApplicationException>(() => NewHost(true, false, "secret").Run(new object[0][]));
            Assert.Equal("Cannot use the 'Stub MapPoint Data' option in the production environment.", production.Message);
        }
    }
}
