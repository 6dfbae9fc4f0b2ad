/*
 * Unit tests of Geocoder with its last constructor flag set to true, as in a stubbed batch. They
 * cover adding addresses in the short form (no subdivision, country or phone) and the full form,
 * and how BatchSize tracks the CSV text. They also check reading results field by field, Reset
 * followed by a second batch, and the errors raised when Read comes before ExecuteBatch or the
 * batch is empty.
 */
using System;
using System.Linq;

using Geospatial;
using Xunit;

namespace MapPointBatchGeocoder.Tests
{
    public class GeocoderTests
    {
        /// <summary>
        /// Header of the batch CSV; it counts toward BatchSize even when no address has been added.
        /// </summary>
        private const string FILE_HEADER = "EntityID,AddressLine,PrimaryCity,Subdivision,PostalCode,CountryRegion,Phone,Latitude,Longitude";

        [Fact]
        public void StubbedBatchReadsBackBothAddressFormsAndResets()
        {
            using (Geocoder geocoder = new Geocoder("user", "secret", "Customers", "BatchGeocode", true, 1, 0, true))
            {
                geocoder.AddAddress("1", "1 Main St", "Redmond", "98052");
                geocoder.AddAddress("2", "2 Oak Rd", "Seattle", "WA", "98101", "US", "555-0100");
                Assert.Equal(2, geocoder.AddressCount);
                // BatchSize is each CSV line's length plus two bytes for its line break, header
                // included. The short form leaves Subdivision, CountryRegion and Phone empty, and
                // Latitude and Longitude are empty before geocoding. The 94-character header alone
                // therefore counts 96.
                Assert.Equal(new[] { FILE_HEADER, "1,1 Main St,Redmond,,98052,,,,", "2,2 Oak Rd,Seattle,WA,98101,US,555-0100,," }.Sum(line => line.Length + 2), geocoder.BatchSize);

                geocoder.ExecuteBatch();
                Assert.True(geocoder.Read());
                Assert.Equal(new[] { "1", "1 Main St", "Redmond", "", "98052", "", "" },
                    new[] { geocoder.GetEntityID, geocoder.GetAddressLine, geocoder.GetPrimaryCity, geocoder.GetSubdivision, geocoder.GetPostalCode, geocoder.GetCountryRegion, geocoder.GetPhone });
                Assert.True(geocoder.Read());
                Assert.Equal(new[] { "2", "2 Oak Rd", "Seattle", "WA", "98101", "US", "555-0100" },
                    new[] { geocoder.GetEntityID, geocoder.GetAddressLine, geocoder.GetPrimaryCity, geocoder.GetSubdivision, geocoder.GetPostalCode, geocoder.GetCountryRegion, geocoder.GetPhone });
                // Stubbed coordinates are only checked for range, since their exact values are not
                // fixed.
                Assert.InRange(double.Parse(geocoder.GetLatitude), 0, 90);
                Assert.InRange(double.Parse(geocoder.GetLongitude), 0, 180);
                Assert.Contains(geocoder.GetMatchCode, new[] { "Good", "Bad", "Imprecise", "Ambiguous" });
                // Past the last row Read keeps returning false instead of throwing.
                Assert.False(geocoder.Read());
                Assert.False(geocoder.Read());

                // Reset drops the addresses and results, leaving BatchSize at the header's 96
                // bytes. A new batch can then be built and run on the same instance.
                geocoder.Reset();
                Assert.Equal(0, geocoder.AddressCount);
                Assert.Equal(FILE_HEADER.Length + 2, geocoder.BatchSize);
                geocoder.AddAddress("3", "3 Elm St", "Chicago", "60601");
                geocoder.ExecuteBatch();
                Assert.True(geocoder.Read());
                Assert.Equal("3", geocoder.GetEntityID);
                Assert.False(geocoder.Read());
            }
        }

        [Fact]
        public void ReadBeforeExecuteBatchAndEmptyBatchAreRefused()
        {
            using (Geocoder geocoder = new Geocoder("user", "secret", "Customers", "BatchGeocode", true, 1, 0, true))
            {
                // On a fresh geocoder Read is refused before ExecuteBatch. ExecuteBatch with no
                // addresses is refused too.
                Assert.Equal("Cannot call Read before ExecuteBatch has been invoked.", Assert.Throws<ApplicationException>(() => geocoder.Read()).Message);
                Assert.Equal("Cannot call ExecuteBatch when there are no addresses to geocode.", Assert.Throws<ApplicationException>(() => geocoder.ExecuteBatch()).Message);
            }
        }
    }
}
