/*
 * Tests TimingParametersCMP, WeatherInput and Weather against a generated EPW whose values follow
 * row formulas, so the expected numbers can be worked out by hand.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using MetaFOAM;
using Xunit;

namespace OutdoorPlus.Tests
{
    public class TimingParametersTests
    {
        /// <summary>
        /// A generated full-year EPW at latitude 40, longitude -75, time zone -5. Row i holds
        /// dry-bulb i % 40 - 10 °C, relative humidity 50 + i % 2 %, 101325 Pa, direct normal
        /// i % 1000, diffuse 200 and sky cover 5 tenths.
        /// </summary>
        static readonly string EpwPath = WriteEpw(8760);

        /// <summary>
        /// Writes the 8 header lines that Weather skips, then one 35-field row per hour. The file
        /// name carries the row count, so the 10-row file cannot overwrite the full year.
        /// </summary>
        static string WriteEpw(int rows)
        {
            var path = Path.Combine(Path.GetTempPath(), $"OutdoorPlus.Tests.{rows}.epw");
            // Split on commas, fields 6, 7 and 8 are 40, -75 and -5, which Weather reads as
            // latitude, longitude and time zone.
            var header = new[] { "LOCATION,Generated,PA,USA,Tests,000000,40,-75,-5,10" }.Concat(Enumerable.Repeat("COMMENTS 1,generated", 7));
            var hours = Enumerable.Range(0, rows).Select(row => string.Join(",",
                Enumerable.Range(0, 35).Select(field => field switch
                {
                    6 => row % 40 - 10,
                    8 => 50 + row % 2,
                    9 => 101325,
                    14 => row % 1000,
                    15 => 200,
                    22 => 5,
                    _ => 0,
                })));
            File.WriteAllLines(path, header.Concat(hours));
            return path;
        }

        [Fact]
        public void WithoutWeatherWritesEndTimeAndTheHoursOfYear()
        {
            var component = Host.Solve(new TimingParametersCMP(), ("HOY", "25"), ("Hours", "3"));

            // endTime is Hours times 3600, so 3 hours give 10800.
            Assert.Equal(new[] { "system/controlDict: endTime 10800;" }, Host.Entries(component, "Timing"));
            Assert.Equal(new object[] { 25, 26, 27 }, Host.Output(component, "HOY"));
            Assert.Equal("HOY 25–27", component.Message);
            Assert.Empty(Host.Output(component, "Tair"));
            Assert.Empty(Host.Output(component, "RH"));
        }

        [Fact]
        public void WithWeatherWritesTheHourlySeriesOfTheResolvedHours()
        {
            // Under a culture whose decimal mark is a comma, the series still use a point.
            var culture = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal mark. The finally block restores the culture even
            // if Solve throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            GH_Component component;
            try { component = Host.Solve(new TimingParametersCMP(), ("Weather", EpwPath), ("HOY", "4116"), ("Hours", "2")); }
            finally { CultureInfo.CurrentCulture = culture; }

            // HOY 4116 reads row 4115, where 4115 % 40 = 35 gives 25 °C. Row 4116 gives 26 °C, and
            // the odd row gives 51 % humidity.
            Assert.Equal(new object[] { 25.0, 26.0 }, Host.Output(component, "Tair"));
            Assert.Equal(new object[] { 51.0, 50.0 }, Host.Output(component, "RH"));
            var entries = ((Setting)Host.Output(component, "Timing").Single()).Entries;
            Assert.Equal("system/controlDict: endTime 7200;", entries[0].ToString());
            var series = new[] { "constant/air/cloudCover", "constant/air/Tambient", "constant/air/wambient", "IDN", "Idif", "sunPosVector" };
            // After endTime come six entries per hour in this file order, keyed by hour 0 and then
            // hour 1.
            Assert.Equal(series.Select(file => file + " 0").Concat(series.Select(file => file + " 1")),
                entries.Skip(1).Select(entry => $"{entry.Address} {entry.Key}"));
            // The first hour gives 5 tenths of sky as 0.5, 25 °C as 298.15 K, 4115 % 1000 = 115
            // for IDN and 200 for Idif. Entry 8 is Tambient of the second hour, at 3600 s.
            Assert.Equal(new object[] { "(0 0.5)", "(0 298.15)", "(0 115)", "(0 200)" },
                new[] { 1, 2, 4, 5 }.Select(index => entries[index].Value));
            Assert.Equal("(3600 299.15)", entries[8].Value);

            // 4115 = 171 * 24 + 11, so this is day 171 at 11:30 standard time. The sun vector is
            // checked against its direction cosines, within 0.01 each.
            double elevation = 72.1 * Math.PI / 180, azimuth = 155.6 * Math.PI / 180;
            var sun = ((string)entries[6].Value).Replace("(", "").Replace(")", "").Split(' ')
                .Select(number => double.Parse(number, CultureInfo.InvariantCulture)).ToArray();
            Assert.Equal(0, sun[0]);
            Assert.Equal(Math.Cos(elevation) * Math.Cos(azimuth), sun[1], 0.01);
            Assert.Equal(Math.Cos(elevation) * Math.Sin(azimuth), sun[2], 0.01);
            Assert.Equal(Math.Sin(elevation), sun[3], 0.01);
        }

        /// <summary>
        /// Each case is start day, start hour, duration, an optional HOY and the expected 0-based
        /// index. For example, 364 * 24 + 23 = 8759, and a given HOY wins even over day -1 and hour
        /// 24.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 8760, null, 0)]
        [InlineData(364, 23, 1, null, 8759)]
        [InlineData(0, 0, 10, 8751, 8750)]
        [InlineData(-1, 24, 1, 8760, 8759)]
        public void ResolveStartIndexAcceptsTheEdgesOfTheYear(int startDay, int startHour, int duration, int? hourOfYear, int expected)
            => Assert.Equal(expected, TimingParametersCMP.ResolveStartIndex(startDay, startHour, duration, hourOfYear));

        /// <summary>
        /// xUnit's Throws&lt;Exception&gt; passes only for exactly System.Exception. Spans ending
        /// past the year are refused, such as 11 hours from HOY 8751.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, null)]
        [InlineData(0, 0, 1, 0)]
        [InlineData(0, 0, 1, 8761)]
        [InlineData(-1, 0, 1, null)]
        [InlineData(365, 0, 1, null)]
        [InlineData(0, -1, 1, null)]
        [InlineData(0, 24, 1, null)]
        [InlineData(0, 0, 11, 8751)]
        [InlineData(364, 23, 2, null)]
        public void ResolveStartIndexRefusesWhatLiesOutsideTheYear(int startDay, int startHour, int duration, int? hourOfYear)
            => Assert.Throws<Exception>(() => TimingParametersCMP.ResolveStartIndex(startDay, startHour, duration, hourOfYear));

        [Fact]
        public void TryResolveRefusesWhatIsNotAnEpwWeatherFile()
        {
            var missing = Path.Combine(Path.GetTempPath(), "OutdoorPlus.Tests.missing.epw");
            var notEpw = Path.GetTempFileName();
            File.WriteAllText(notEpw, "not a weather file");
            // The three files fail for different reasons: the file is missing, the first line is
            // not LOCATION, or there are 10 rows. Each message must name the path.
            foreach (var path in new[] { missing, notEpw, WriteEpw(10) })
            {
                Assert.False(WeatherInput.TryResolve(path, out _, out var error));
                Assert.Contains(path, error);
            }
            File.Delete(notEpw);
            Assert.False(WeatherInput.TryResolve(42, out _, out var typeError));
            Assert.Contains("Int32", typeError);
        }

        [Fact]
        public void DerivedSeriesMatchTheReferenceValues()
        {
            var weather = new Weather(EpwPath);

            // Row 30 has 20 °C and 50 %, so the vapour pressure is about 1167 Pa, and 0.621945 *
            // 1167 / (101325 - 1167) ≈ 0.00724.
            Assert.Equal(0.00724, weather.AbsoluteHumidity[30], 0.0001);
            Assert.Equal(72.1, weather.SolarElevation[4115], 0.5);
            Assert.Equal(155.6, weather.SolarAzi[4115], 0.5);
            // Row 4119 is the same day at 15:30.
            Assert.Equal(43.4, weather.SolarElevation[4119], 0.5);
            Assert.Equal(265.4, weather.SolarAzi[4119], 0.5);
        }
    }
}
