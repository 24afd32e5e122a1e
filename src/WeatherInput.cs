/*
 * Turns the value given to a weather input into a Weather. A Weather object passes through, and a
 * string is loaded as an EPW path. Failure is reported as false plus a message instead of an
 * exception.
 */
using System;
using System.IO;
using MetaFOAM;

namespace OutdoorPlus
{
    /// <summary>
    /// Resolves the Weather input of TimingParametersCMP: a Weather object, or an EPW file path.
    /// </summary>
    public static class WeatherInput
    {
        public static bool TryResolve(object value, out Weather weather, out string error)
        {
            weather = value as Weather;
            error = null;
            if (weather != null) return true;
            // For null the message ends "not null"; for 42 it names Int32.
            if (!(value is string path))
                error = $"Weather must be a Weather object or an EPW file path, not {value?.GetType().Name ?? "null"}.";
            else if (!File.Exists(path))
                error = $"EPW file not found: '{path}'.";
            else
            {
                try
                {
                    weather = new Weather(path);
                    return true;
                }
                catch (Exception ex)
                {
                    // Any exception from the Weather constructor lands here, such as a first line
                    // not starting with LOCATION or a row count other than 8760, and weather stays
                    // null.
                    error = $"Cannot read '{path}' as an EPW file: {ex.Message}";
                }
            }
            return false;
        }
    }
}
