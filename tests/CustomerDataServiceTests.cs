using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web.Services.Protocols;

using CustomerDataServiceStub;
using Geospatial;
using MapPointBatchGeocoder.Example;
using MapPointBatchGeocoder.MapPointCustomerDataServices;
using MapPointBatchGeocoder.Properties;
using Microsoft.SqlServer.Types;
using Xunit;

namespace MapPointBatchGeocoder.Tests
{
    // Each test runs the Customer Data Service stand-in on a free loopback port and points the
    // service URL setting at it.
    public class CustomerDataServiceTests : IDisposable
    {
        private readonly Server server;

        public CustomerDataServiceTests()
        {
            // Port 0 lets the operating system choose a free port. The probe only learns that
            // number and stops before the server binds the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            server = new Server(prefix, "user", "secret");
            server.Start();
            // The proxy reads its URL from this setting. That includes the proxy that checks the
            // deletion at the end of the first test.
            Settings.Default["MapPoint_Geocoder_Transformation_MapPointCustomerDataServices_CustomerDataService"] = prefix + "CustomerDataService.asmx";
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void RunGeocodesThroughTheServiceAndDeletesTheDataSource()
        {
            DataFlowHost host = GeocoderTransformationTests.NewHost(false, true, "secret");

            List<object[]> output = host.Run(new[]
            {
                GeocoderTransformationTests.Row("1", "1 Microsoft Way", "Redmond", "98052", "kept"),
                GeocoderTransformationTests.Row("2", "2 Pike St", "Seattle", "99999", "kept too"),
                GeocoderTransformationTests.Row("3", "3 Sunken Rd", "Atlantis", "00000", ""),
            });

            // Each row is projected to ID, Note and MatchCode. The notes, including the empty one,
            // pass through unchanged. The match code depends on the address: Redmond is Good,
            // Seattle with zip 99999 is Imprecise, and Atlantis is Bad.
            Assert.Equal(new[] { "1|kept|Good", "2|kept too|Imprecise", "3||Bad" }, output.Select(r => r[0] + "|" + r[4] + "|" + r[6]));
            SqlGeography redmond = GeocoderTransformationTests.GeoPoint(output[0][5]);
            Assert.Equal(47.674, redmond.Lat.Value);
            Assert.Equal(-122.1215, redmond.Long.Value);
            Assert.Equal(-122.3321, GeocoderTransformationTests.GeoPoint(output[1][5]).Long.Value);
            // A Bad match carries no point, so its GeoPoint column is null.
            Assert.Null(output[2][5]);
            Assert.Contains("OnInformation: Deleting data source 'Customers'.", host.MetaData.LogMessages);

            CustomerDataService service = new CustomerDataService { Credentials = new NetworkCredential("user", "secret") };
            // Deleting the same source again with valid credentials now draws a SOAP fault, which
            // proves the run really removed it.
            Assert.Contains("Unknown data source", Assert.ThrowsAny<SoapException>(() => service.DeleteDataSource("Customers", LocationDataEnvironment.Staging)).Message);
        }

        [Fact]
        public void LargeBatchGoesUpInChunksAndComesBackWhole()
        {
            List<string> log = new List<string>();
            using (Geocoder geocoder = new Geocoder("user", "secret", "Large", "BatchGeocode", true, 1, 0, false))
            {
                geocoder.RaiseLogVerboseEvent += (sender, e) => log.Add(e.Message);
                for (int i = 0; i < 2500; i++) geocoder.AddAddress("E" + i, i + " Long Avenue Northeast", "Redmond", "98052");
                long size = geocoder.BatchSize;
                // At 2500 rows the CSV must land between 100001 and 150000 bytes. That forces an
                // upload in more than two 50000-byte pieces.
                Assert.InRange(size, 100001, 150000);

                geocoder.ExecuteBatch();

                int count = 0;
                // Results come back in the order the addresses were added, so the row counter
                // doubles as the expected ID suffix.
                while (geocoder.Read())
                {
                    Assert.Equal("E" + count, geocoder.GetEntityID);
                    Assert.Equal(count + " Long Avenue Northeast", geocoder.GetAddressLine);
                    Assert.Equal("Good", geocoder.GetMatchCode);
                    count++;
                }
                Assert.Equal(2500, count);
                // Progress is logged after each chunk as a running total. For a size of 120000 the
                // messages read 50000, 100000 and then 120000 out of 120000 bytes.
                Assert.Equal(new long[] { 50000, 100000, size }.Select(n => "Uploaded " + n + " out of " + size + " bytes"), log.Where(m => m.StartsWith("Uploaded ")));
            }
        }

        [Fact]
        public void WrongPasswordFailsTheRunOnceRetriesAreSpent()
        {
            DataFlowHost host = GeocoderTransformationTests.NewHost(false, true, "wrong");
            // Three attempts with no delay keep the failing test short.
            host.SetProperty("Service Retry Attempts", 3);
            host.SetProperty("Service Retry Delay", 0);

            ApplicationException error = Assert.Throws<ApplicationException>(() => host.Run(new[] { GeocoderTransformationTests.Row("1", "1 Microsoft Way", "Redmond", "98052", "") }));

            Assert.Equal("Failed to execute MapPoint command StartUpload after 3 attempts.", error.Message);
        }
    }
}
