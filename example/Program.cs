/*
 * Reads a CSV file whose first record names the input columns, builds a DataFlowHost over those
 * names and calls Validate twice, before and after the properties are bound, printing the events
 * and output columns in between. It then prints the values the two type converters offer through a
 * designer context, sets the package variables from the arguments and runs every data row through
 * the component. Log messages are printed whether or not the run throws, and each output row is
 * printed as name=value pairs. Any exception ends the program with its message and exit code 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Types;
using Microsoft.VisualBasic.FileIO;

namespace MapPointBatchGeocoder.Example
{
    // Geocodes a CSV file through the transformation, doing the SSIS host's part.
    // Usage: Example.exe <file.csv> <stub: true|false> <use staging: true|false> <user name> <password> <data source name>
    // The first four columns are the entity ID, address line, city and postal code; others pass through.
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                List<object[]> rows = new List<object[]>();
                string[] header;
                // HasFieldsEnclosedInQuotes lets a quoted field hold commas. The header needs at
                // least four columns, because SetProperties reads input columns 0 to 3.
                using (TextFieldParser parser = new TextFieldParser(args[0]) { Delimiters = new[] { "," }, HasFieldsEnclosedInQuotes = true })
                {
                    header = parser.ReadFields();
                    while (!parser.EndOfData) rows.Add(parser.ReadFields());
                }

                DataFlowHost host = new DataFlowHost(header);
                // The first Validate runs with the source properties unset, so its result and the
                // events collected in MetaData.Events can be compared with the second call.
                Console.WriteLine("Validate before the properties are set: " + host.Component.Validate());
                host.MetaData.Events.ForEach(e => Console.WriteLine("  event " + e));

                host.SetProperties(bool.Parse(args[1]));
                Console.WriteLine("Validate after the properties are set: " + host.Component.Validate());
                foreach (IDTSOutputColumn100 column in host.Output.OutputColumnCollection)
                {
                    Console.WriteLine("  output column " + column.Name + " " + column.DataType + " " + column.Length);
                }

                // The converters read the task's variables and the component's metadata from this
                // context.
                DesignerContext context = new DesignerContext { PipelineTask = host.PipelineTask, DtsComponentMetadata = host.MetaData };
                Console.WriteLine("Variables dropdown: " + string.Join(", ", new VariablesTypeConverter().GetStandardValues(context).Cast<string>()));
                Console.WriteLine("Input columns dropdown: " + string.Join(", ", new InputColumnsTypeConverter().GetStandardValues(context).Cast<string>()));

                // args[2] is the staging flag, while args[3] to args[5] are the user name,
                // password and data source name.
                host.SetVariables(args[3], args[4], bool.Parse(args[2]), args[5]);
                List<object[]> output;
                try
                {
                    output = host.Run(rows);
                }
                finally
                {
                    // Printed in finally so the log survives a failed run; the exception then
                    // reaches the outer catch.
                    host.MetaData.LogMessages.ForEach(m => Console.WriteLine("log " + m));
                }

                // names[i] matches row[i] because Run fills each row in output column order.
                string[] names = host.Output.OutputColumnCollection.Cast<IDTSOutputColumn100>().Select(c => c.Name).ToArray();
                foreach (object[] row in output)
                {
                    Console.WriteLine(string.Join(" | ", row.Select((value, i) => names[i] + "=" + Show(value))));
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Only one level of inner exception is shown.
                Console.Error.WriteLine("Error: " + ex.Message + (ex.InnerException == null ? "" : " (" + ex.InnerException.Message + ")"));
                return 1;
            }
        }

        // A GeoPoint's bytes are shown as the geography they hold.
        private static string Show(object value)
        {
            // A value that is not a byte array is printed with ToString, or as "null". Bytes are
            // read with SqlGeography.Read, so they must be in the binary form that
            // SqlGeography.Write produces.
            byte[] bytes = value as byte[];
            if (bytes == null) return value == null ? "null" : value.ToString();
            SqlGeography point = new SqlGeography();
            point.Read(new BinaryReader(new MemoryStream(bytes)));
            return point.ToString();
        }
    }
}
