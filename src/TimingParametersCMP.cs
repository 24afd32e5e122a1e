/*
 * Turns a start time and a duration into a MetaFOAM.Setting that fixes the simulation end time.
 * When weather data is supplied, it also adds hourly time series for sky cover, ambient
 * temperature, humidity, solar radiation and sun direction. SolveInstance reads the inputs,
 * resolves the weather and asks ResolveStartIndex for a 0-based hour index checked against the
 * 8760-hour year. It then splits that index back into a day and an hour for BuildSetting, which
 * runs ResolveStartIndex again. Besides the Setting, the component outputs the 1-based hours of
 * year it covers and, with weather, the matching temperature and humidity lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using static Grasshopper.Kernel.GH_Param;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar;

namespace OutdoorPlus
{
    /// <summary>
    /// Derives directly from GH_Component and overrides SolveInstance, unlike
    /// SimulationSettingsCMP.
    /// </summary>
    public class TimingParametersCMP : GH_Component
    {
        #region Constructor
        public TimingParametersCMP()
          : base(
              name: "Timing Parameters", // Name
              nickname: "Timing", // Abbreviation
              description: "Define simulation timing and optional weather-driven time series.\nOutdoorPlus",
              category: "Eddy3D",
              subCategory: "13 | Outdoor+ · Simulation")
        { }
        #endregion
        #region Basic stuff
        protected override System.Drawing.Bitmap Icon => IconHelper.FromResource(OutdoorPlus.Properties.Resources.timingparameters);
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        public override Guid ComponentGuid => new Guid("FCED9745-61ED-4475-A558-7E06FA2494BE");
        #endregion
        /// <summary>
        /// Register input parameters.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Weather",
                "Weather",
                "Optional Weather object or EPW file path for weather-driven time series.",
                GH_ParamAccess.item);

            pManager.AddIntegerParameter(
                "Start Day",
                "StartDay",
                "Day-of-year index to start (0-based). Optional; default is 0.",
                GH_ParamAccess.item);

            pManager.AddIntegerParameter(
                "Start Hour",
                "StartHour",
                "Hour of day to start (0-23). Optional; default is 0.",
                GH_ParamAccess.item);

            pManager.AddIntegerParameter(
                "Duration (Hours)",
                "Hours",
                "Simulation duration in hours. Optional; default is 24.",
                GH_ParamAccess.item);

            // This input takes priority: when it has data, SolveInstance passes it to
            // ResolveStartIndex and ignores Start Day and Start Hour, even if they are connected.
            pManager.AddIntegerParameter(
                "Hour of Year",
                "HOY",
                "Optional 1-based start hour of year (1-8760). When connected, overrides Start Day and Start Hour.",
                GH_ParamAccess.item);

            // All five inputs are optional; unconnected ones keep the defaults set at the top of
            // SolveInstance.
            pManager[0].Optional = true;
            pManager[1].Optional = true;
            pManager[2].Optional = true;
            pManager[3].Optional = true;
            pManager[4].Optional = true;
        }

        /// <summary>
        /// Register output parameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(
                "Timing Settings",
                "Timing",
                "Simulation timing settings.",
                GH_ParamAccess.item);

            // Outputs 1 to 3 are lists with one item per simulated hour, so each has Duration
            // items.
            pManager.AddIntegerParameter(
                "Hours of Year",
                "HOY",
                "Resolved 1-based hour-of-year sequence for the simulated period.",
                GH_ParamAccess.list);

            pManager.AddNumberParameter(
                "Air Temperature",
                "Tair",
                "EPW dry-bulb temperature (°C) for the resolved hours; useful as a weather fallback for UTCI.",
                GH_ParamAccess.list);

            pManager.AddNumberParameter(
                "Relative Humidity",
                "RH",
                "EPW relative humidity (%) for the resolved hours; useful as a weather fallback for UTCI.",
                GH_ParamAccess.list);
        }

        /// <summary>
        /// Component solver.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // With nothing connected, the defaults are day 0, hour 0 and 24 hours, which covers
            // HOY 1 to 24. The starting value of hourOfYear is never used, because it is passed on
            // only when GetData succeeds.
            int startDay = 0;
            int startHour = 0;
            int duration = 24;
            int hourOfYear = 1;
            object? weatherTmp = null;

            // A connected but null item counts as no weather, so the component still runs and
            // emits only the end-time entry.
            bool weatherGiven = DA.GetData(0, ref weatherTmp) && weatherTmp != null;
            DA.GetData(1, ref startDay);
            DA.GetData(2, ref startHour);
            DA.GetData(3, ref duration);
            bool hourOfYearGiven = DA.GetData(4, ref hourOfYear);

            MetaFOAM.Weather? weather = null;
            if (weatherGiven)
            {
                // TryResolve turns the raw input into a Weather object; on failure, its error text
                // is shown and the method returns before any output is set.
                if (!WeatherInput.TryResolve(weatherTmp, out weather, out var error))
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, error);
                    return;
                }
            }

            int startIndex;
            try
            {
                // Range errors thrown by ResolveStartIndex are caught and shown as runtime errors,
                // and the method returns with no outputs set.
                startIndex = ResolveStartIndex(startDay, startHour, duration, hourOfYearGiven ? hourOfYear : null);
            }
            catch (Exception ex)
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                return;
            }

            // The index is split back into a day and an hour because BuildSetting takes those. For
            // index 749 this gives day 31 and hour 5, and 31 × 24 + 5 = 749 again. The index is at
            // most 8759, so the day is at most 364 and the second check inside BuildSetting
            // passes.
            var timingSetting = BuildSetting(weather, startIndex / 24, startIndex % 24, duration);
            DA.SetData(0, timingSetting);

            // Hours are 1-based: with startIndex 749 and a duration of 3, the list is 750, 751,
            // 752.
            var hourOfYearList = new int[duration];
            for (int i = 0; i < duration; i++) hourOfYearList[i] = startIndex + i + 1;
            DA.SetDataList(1, hourOfYearList);

            // Without weather, the temperature and humidity outputs are left unset.
            if (weather != null)
            {
                var airTemps = new double[duration];
                var relativeHumidities = new double[duration];
                for (int i = 0; i < duration; i++)
                {
                    airTemps[i] = weather.DryBulbTemp[startIndex + i];
                    relativeHumidities[i] = weather.RelativeHumidity[startIndex + i];
                }
                DA.SetDataList(2, airTemps);
                DA.SetDataList(3, relativeHumidities);
            }

            // Shows a single HOY for a one-hour run and a range otherwise, such as HOY 1–24 for
            // the defaults.
            this.Message = duration == 1
                ? $"HOY {hourOfYearList[0]}"
                : $"HOY {hourOfYearList[0]}–{hourOfYearList[hourOfYearList.Length - 1]}";
        }

        /// <summary>
        /// Resolves the 0-based start hour index (0..8759) from either the start day/hour or a 1-based hour of year,
        /// and validates the range against the 8760-hour EPW horizon.
        /// </summary>
        public static int ResolveStartIndex(int startDay, int startHour, int duration, int? hourOfYear = null)
        {
            // The checks run in this order, so a bad duration is reported before any day, hour or
            // HOY problem; the day and hour limits apply only when no HOY is given.
            if (duration <= 0) throw new Exception("Duration cannot be smaller than 1");
            if (hourOfYear.HasValue && (hourOfYear.Value < 1 || hourOfYear.Value > 8760))
                throw new Exception("Hour of Year must be between 1 and 8760.");
            if (hourOfYear == null && (startDay < 0 || startDay > 364 || startHour < 0 || startHour > 23))
                throw new Exception("Start Day must be 0–364 and Start Hour must be 0–23.");

            // Start Day 31 and Start Hour 6 give 31 × 24 + 6 = 750, and an HOY of 751 gives the
            // same index.
            int startIndex = hourOfYear.HasValue ? hourOfYear.Value - 1 : startDay * 24 + startHour;
            // The last simulated index is startIndex + duration - 1, which must stay at or below
            // 8759: HOY 8760 with a duration of 1 passes, but with a duration of 2 it throws.
            if (startIndex + duration > 8760)
                throw new Exception("Simulation period extends beyond HOY 8760. Reduce Duration or choose an earlier start HOY.");
            return startIndex;
        }
        /// <summary>
        /// Core logic: Build Setting from Weather object.
        /// </summary>
        public static MetaFOAM.Setting BuildSetting(MetaFOAM.Weather weather, int startDay, int startHour, int duration, double deltaT = 3600)
        {
            // Calls the resolver without an HOY, so startDay and startHour must already be in
            // range. Out-of-range values throw here.
            int startIndex = ResolveStartIndex(startDay, startHour, duration);
            // endTime is duration × deltaT; with the default deltaT of 3600 (one hour in seconds)
            // and 24 hours, it is 86400.
            var entries = new List<MetaFOAM.Entry>
            {
                new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict", false),
                    new MetaFOAM.EntryKey("endTime"), duration * deltaT, false)
            };

            var tList = new List<double>();
            // tList holds the start time of each step, that is 0, deltaT, 2·deltaT and so on, one
            // per hour of duration.
            for (double i = 0; i < duration; i++) tList.Add(i * deltaT);

            // With no weather, the Setting holds only the endTime entry.
            if (weather != null)
            {
                var cloudList = new List<string>();
                var tambientList = new List<string>();
                var wambientList = new List<string>();
                var idnList = new List<string>();
                var idfList = new List<string>();
                var sunVList = new List<string>();

                for (int i = 0; i < duration; i++)
                {
                    // Total sky cover is divided by 10 before being written as the cloud cover
                    // value, and dry-bulb temperature gets 273.15 added, turning degrees Celsius
                    // into kelvin.
                    cloudList.Add(Convert.ToString(weather.TotalSkyCover[startIndex + i] / 10, CultureInfo.InvariantCulture));
                    // Values are formatted with the invariant culture, so the decimal mark is always a point.
                    tambientList.Add(Convert.ToString(weather.DryBulbTemp[startIndex + i] + 273.15, CultureInfo.InvariantCulture));
                    wambientList.Add(Convert.ToString(weather.AbsoluteHumidity[startIndex + i], CultureInfo.InvariantCulture)); // Can only use absolute humidity, since UMF is not compressible.
                    idnList.Add(Convert.ToString(weather.DirectNormalRadiation[startIndex + i], CultureInfo.InvariantCulture));
                    idfList.Add(Convert.ToString(weather.DiffuseHorizontalRadiation[startIndex + i], CultureInfo.InvariantCulture));

                    // Elevation and azimuth are converted from degrees to radians and combined
                    // into a unit vector: cos(alt) is the horizontal length, which azimuth splits
                    // into x and y, and z is sin(alt). Elevation 0 with azimuth 0 gives (1 0 0),
                    // and elevation 90 gives roughly (0 0 1).
                    var alt = Math.PI * weather.SolarElevation[startIndex + i] / 180;
                    var azi = Math.PI * weather.SolarAzi[startIndex + i] / 180;
                    var x = Math.Cos(alt) * Math.Cos(azi);
                    var y = Math.Cos(alt) * Math.Sin(azi);
                    var z = Math.Sin(alt); // In rhino axis
                    // The vector is written in parentheses with space-separated components and
                    // invariant formatting, like the other series values.
                    sunVList.Add(FormattableString.Invariant($"({x} {y} {z})"));
                }

                // Each step i adds six entries keyed by the step number, each holding a (time
                // value) pair, so 24 hours give 144 entries, or 145 with endTime. The three air
                // quantities go under constant/air, while the radiation values and the sun vector
                // go under the root folder.
                for (int i = 0; i < tList.Count; i++)
                {
                    var cloud = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.constant, "air", "cloudCover"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {cloudList[i]})", false);

                    var tambient = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.constant, "air", "Tambient"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {tambientList[i]})", false);

                    var wambient = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.constant, "air", "wambient"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {wambientList[i]})", false);

                    var idn = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.root, "IDN"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {idnList[i]})", false);

                    var idf = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.root, "Idif"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {idfList[i]})", false);

                    var sunV = new MetaFOAM.Entry(
                        new MetaFOAM.Address(MetaFOAM.TopFolder.root, "sunPosVector"),
                        new MetaFOAM.EntryKey($"{i}"), $"({tList[i]} {sunVList[i]})", false);

                    // Entries are appended step by step rather than series by series, so the list
                    // interleaves the six series.
                    entries.Add(cloud);
                    entries.Add(tambient);
                    entries.Add(wambient);
                    entries.Add(idn);
                    entries.Add(idf);
                    entries.Add(sunV);
                }
            }
            return new MetaFOAM.Setting(entries);
        }
    }
}
