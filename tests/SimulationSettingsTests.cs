/*
 * Checks the Settings output of SimulationSettingsCMP as rendered entry strings, with inputs given
 * as text.
 */
using Xunit;

namespace OutdoorPlus.Tests
{
    public class SimulationSettingsTests
    {
        [Fact]
        public void WritesTheGivenOverridesInInputOrder()
        {
            var component = Host.Solve(new SimulationSettingsCMP(),
                ("WriteInt", "100"), ("Format", "binary"), ("CPU", "4"), ("MinDT", "0.5"), ("AlphaU", "0.3"));

            // Five inputs give seven entries: CPU writes one to each of two decomposeParDict
            // files, and pcEqnForm appears although no input of that name was set.
            Assert.Equal(new[]
            {
                "system/controlDict: writeInterval 100;",
                "system/controlDict: writeFormat binary;",
                "system/decomposeParDict: numberOfSubdomains 4;",
                "system/air/decomposeParDict: numberOfSubdomains 4;",
                "system/controlDict: minDeltaT 0.5;",
                "system/controlDict: pcEqnForm pc-based;",
                "system/controlDict: blendingCoeffs.alphaCoeffU 0.3;",
            }, Host.Entries(component, "Settings"));
        }

        [Fact]
        public void InputsLeftOutWriteNoEntryAndTheDropdownsKeepTheirDefaults()
        {
            var component = Host.Solve(new SimulationSettingsCMP());

            // With nothing set, only writeFormat ascii and pcEqnForm pc-based are expected.
            Assert.Equal(new[] { "system/controlDict: writeFormat ascii;", "system/controlDict: pcEqnForm pc-based;" },
                Host.Entries(component, "Settings"));
        }

        [Fact]
        public void AnUnknownWriteFormatFallsBackToAscii()
        {
            var component = Host.Solve(new SimulationSettingsCMP(), ("Format", "xyz"));

            // Contains rather than Equal, because only the fallback entry is checked.
            Assert.Contains("system/controlDict: writeFormat ascii;", Host.Entries(component, "Settings"));
        }
    }
}
