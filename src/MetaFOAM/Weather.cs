using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace MetaFOAM
{
    /// <summary>
    /// One year of hourly weather read from an EPW file. Each series holds one value a row, so
    /// index i is the 0-based hour of year i.
    /// </summary>
    public class Weather
    {
        public Weather(string path)
        {
            // Eight header lines, the first LOCATION,city,state,country,source,WMO,latitude,longitude,timezone,elevation.
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0 || !lines[0].StartsWith("LOCATION,"))
                throw new InvalidDataException("The first line is not an EPW LOCATION line.");
            var location = lines[0].Split(',');
            double latitude = Number(location[6]), longitude = Number(location[7]), timeZone = Number(location[8]);

            var rows = lines.Skip(8).Where(line => line.Trim().Length > 0).Select(line => line.Split(',')).ToArray();
            if (rows.Length != 8760)
                throw new InvalidDataException($"Expected 8760 hourly rows, found {rows.Length}.");
            double[] Field(int index) => rows.Select(row => Number(row[index])).ToArray();

            DryBulbTemp = Field(6);
            RelativeHumidity = Field(8);
            var stationPressure = Field(9);
            DirectNormalRadiation = Field(14);
            DiffuseHorizontalRadiation = Field(15);
            TotalSkyCover = Field(22);

            AbsoluteHumidity = new double[rows.Length];
            SolarElevation = new double[rows.Length];
            SolarAzi = new double[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                // Humidity ratio from the vapour pressure, with the Magnus formula for saturation (Pa).
                var vapourPressure = RelativeHumidity[i] / 100 * 610.94 * Math.Exp(17.625 * DryBulbTemp[i] / (DryBulbTemp[i] + 243.04));
                AbsoluteHumidity[i] = 0.621945 * vapourPressure / (stationPressure[i] - vapourPressure);
                SolarPosition(i, latitude, longitude, timeZone, out SolarElevation[i], out SolarAzi[i]);
            }
        }

        /// <summary>Dry-bulb temperature, °C.</summary>
        public double[] DryBulbTemp { get; }
        /// <summary>Relative humidity, %.</summary>
        public double[] RelativeHumidity { get; }
        /// <summary>Humidity ratio, kg of water per kg of dry air.</summary>
        public double[] AbsoluteHumidity { get; }
        /// <summary>Direct normal radiation, Wh/m².</summary>
        public double[] DirectNormalRadiation { get; }
        /// <summary>Diffuse horizontal radiation, Wh/m².</summary>
        public double[] DiffuseHorizontalRadiation { get; }
        /// <summary>Total sky cover, tenths.</summary>
        public double[] TotalSkyCover { get; }
        /// <summary>Solar elevation at the middle of the hour, degrees.</summary>
        public double[] SolarElevation { get; }
        /// <summary>Solar azimuth at the middle of the hour, degrees clockwise from north.</summary>
        public double[] SolarAzi { get; }

        private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>
        /// Sun position at the middle of an hour of year in standard time, with Spencer's series for
        /// the equation of time and the declination.
        /// </summary>
        private static void SolarPosition(int hourOfYear, double latitude, double longitude, double timeZone, out double elevation, out double azimuth)
        {
            double hour = hourOfYear % 24 + 0.5;
            double gamma = 2 * Math.PI / 365 * (hourOfYear / 24 + (hour - 12) / 24);
            double equationOfTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(gamma) - 0.032077 * Math.Sin(gamma)
                - 0.014615 * Math.Cos(2 * gamma) - 0.040849 * Math.Sin(2 * gamma));
            double declination = 0.006918 - 0.399912 * Math.Cos(gamma) + 0.070257 * Math.Sin(gamma)
                - 0.006758 * Math.Cos(2 * gamma) + 0.000907 * Math.Sin(2 * gamma)
                - 0.002697 * Math.Cos(3 * gamma) + 0.00148 * Math.Sin(3 * gamma);
            double solarMinutes = hour * 60 + equationOfTime + 4 * longitude - 60 * timeZone;
            double hourAngle = (solarMinutes / 4 - 180) * Math.PI / 180;
            double phi = latitude * Math.PI / 180;

            double sinElevation = Math.Sin(phi) * Math.Sin(declination) + Math.Cos(phi) * Math.Cos(declination) * Math.Cos(hourAngle);
            elevation = Math.Asin(sinElevation) * 180 / Math.PI;
            azimuth = (Math.Atan2(Math.Sin(hourAngle), Math.Cos(hourAngle) * Math.Sin(phi) - Math.Tan(declination) * Math.Cos(phi)) * 180 / Math.PI + 180) % 360;
        }
    }
}
