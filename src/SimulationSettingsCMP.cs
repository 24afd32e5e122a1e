/*
 * Collects up to twelve optional solver settings from Grasshopper inputs and packs them into a
 * MetaFOAM.Setting that holds one entry per supplied value. Solve reads each input by index and
 * turns an unconnected input into null. It then hands the values to the static BuildSetting, which
 * can also be called directly without the component. BuildSetting writes controlDict keys under
 * the system folder and writes the CPU count into two decomposeParDict files. Inputs left empty
 * produce no entry, so the Setting carries nothing for them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using GUI;
using static Grasshopper.Kernel.GH_Param;

namespace OutdoorPlus
{
    /// <summary>
    /// Component for configuring simulation control settings (UMF controlDict, decomposeParDict; optional overrides).
    /// </summary>
    public class SimulationSettingsCMP : GH_BeautifulComponent
    {
        #region Constructor
        /// <summary>
        /// Passes name, nickname, description, category and subcategory to the base class in that
        /// order, which places the component in the Eddy3D tab under the Outdoor+ simulation group.
        /// </summary>
        public SimulationSettingsCMP()
          : base(
              "Simulation Settings", // Name
              "SimSettings", // Abbreviation
              "Configure simulation control settings for UMF.\nOutdoorPlus",
              "Eddy3D",
              "13 | Outdoor+ · Simulation")
        { }
        #endregion
        #region Basic stuff
        protected override System.Drawing.Bitmap Icon => IconHelper.FromResource(OutdoorPlus.Properties.Resources.simulationsettings);
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so it must stay
        /// fixed; a new value would leave existing files unable to find this component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("528F54A1-425A-4A9B-9365-107F9A0FDE3F");
        #endregion

        /// <summary>
        /// Register input parameters.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // 0) Timing: Write Interval & Number
            pManager.AddIntegerParameter(
                "Write Interval",
                "WriteInt",
                "Write interval in time steps. Optional; uses solver default if omitted.",
                GH_ParamAccess.item);

            // 1) Timing: Wirte Format
            pManager.AddParameter(new GH_DropdownParam(
                new[]
                {
                    "ascii",
                    "binary",
                    "compressed",
                },
                name: "Write Format",
                nickname: "Format",
                description: "Write format: 0=ascii, 1=binary, 2=compressed.",
                componentOwner: this,
                valueGetter: null,
                defaultValue: "ascii",
                customIconName: null,
                disableDropdown: false,
                onChange: null,
                optionIconMap: s => s switch
                {
                    "ascii" => "📄 ascii",
                    "binary" => "🔢 binary",
                    "compressed" => "🗜️ compressed",
                    _ => s
                },
                readOnly: false,
                isMilestone: false,
                access: GH_ParamAccess.item,
                isDirty: false,
                specifyIconMap: true));

            // 2) Timing: CPU count
            pManager.AddIntegerParameter(
                "CPU Count",
                "CPU",
                "Number of CPUs/subdomains to use. Optional; default is 1.",
                GH_ParamAccess.item);

            // 3) Timing: Initial Solid Time Step Factor
            pManager.AddNumberParameter(
                "Initial Solid Time Step Factor",
                "SolidStep",
                "Initial solid time step factor for UMF controlDict. Optional.",
                GH_ParamAccess.item);

            // 4) Timing: Min Delta T Number
            pManager.AddNumberParameter(
                "Min Delta T",
                "MinDT",
                "Minimum time step between iterations. Optional.",
                GH_ParamAccess.item);

            // 5) Timing: Max Delta T Number
            pManager.AddNumberParameter(
                "Max Delta T",
                "MaxDT",
                "Maximum time step between iterations. Optional.",
                GH_ParamAccess.item);

            // 6) Timing: Min Fluid Number
            pManager.AddNumberParameter(
                "Min Fluid Iterations",
                "MinFI",
                "Minimum fluid iterations per time step. Optional.",
                GH_ParamAccess.item);

            // 7) Timing: Max Fluid
            pManager.AddNumberParameter(
                "Max Fluid Iterations",
                "MaxFI",
                "Maximum fluid iterations per time step. Optional.",
                GH_ParamAccess.item);


            // 8) PC Equation Form
            pManager.AddParameter(new GH_DropdownParam(
                new[]
                {
                    "pc-based",
                    "mixed",
                },
                name: "PC Equation Form",
                nickname: "PcForm",
                description: "'pc-based' or 'mixed' (default is pc-based).",
                componentOwner: this,
                valueGetter: null,
                defaultValue: "pc-based",
                customIconName: null,
                disableDropdown: false,
                onChange: null,
                optionIconMap: s => s switch
                {
                    "pc-based" => "📐 pc-based",
                    "mixed" => "⚖️ mixed",
                    _ => s
                },
                readOnly: false,
                isMilestone: false,
                access: GH_ParamAccess.item,
                isDirty: false,
                specifyIconMap: true));

            // 9) Blending coefficients for crossing cylindrical bodies
            pManager.AddNumberParameter(
                "Damping Thickness",
                "DampThk",
                "Blending coefficients: damping thickness. Optional.",
                GH_ParamAccess.item);
            // Alpha Coeff U and Alpha Coeff T land at indices 10 and 11, which Solve reads with
            // GetData(10) and GetData(11); inserting or reordering any input above shifts every
            // index Solve depends on.
            pManager.AddNumberParameter(
                "Alpha Coeff U",
                "AlphaU",
                "Blending coefficients: alphaCoeffU. Optional.",
                GH_ParamAccess.item);
            pManager.AddNumberParameter(
                "Alpha Coeff T",
                "AlphaT",
                "Blending coefficients: alphaCoeffT. Optional.",
                GH_ParamAccess.item);

            // All inputs optional
            for (int i = 0; i < pManager.ParamCount; i++) pManager[i].Optional = true;
        }

        /// <summary>
        /// Register output parameters.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The single output carries the MetaFOAM.Setting built in Solve, set on index 0 as a
            // generic object.
            pManager.AddGenericParameter(
                "Simulation Settings",
                "Settings",
                "Simulation control settings.",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// Component solver.
        /// </summary>
        protected override void Solve(IGH_DataAccess DA)
        {
            // These locals only serve as GetData targets, and their starting values never reach
            // BuildSetting, because each becomes null below when its input has no data. For
            // example, cpus starts at 1, but an unconnected CPU Count input still yields a null
            // cpuCount and no decomposeParDict entry.
            int writeIntervalTmp = 0;
            string writeFormat = "";
            int cpus = 1;
            double initialSolidTimestepFactor = 0d;
            double minDeltaT = 0d;
            double maxDeltaT = 0d;
            double minFluidIteration = 0d;
            double maxFluidIteration = 0d;
            string pcEqnForm = "";
            double dampingThickness = 0d;
            double alphaCoeffU = 0d;
            double alphaCoeffT = 0d;


            // The dropdown yields its label text, which is turned into a number here; BuildSetting
            // takes the format as a number and turns it back into the keyword.
            int? writeFormatNumber = null;
            if (DA.GetData(1, ref writeFormat))
            {
                // Any label other than the three listed falls back to 0, so an unexpected string
                // still ends up as ascii rather than leaving the format unset.
                writeFormatNumber = writeFormat switch
                {
                    "ascii" => 0,
                    "binary" => 1,
                    "compressed" => 2,
                    _ => 0,
                };
            }

            // GetData returns false when an optional input has no data, and the ternary maps that
            // to null, which tells BuildSetting to skip the key; a connected value of 0 is kept
            // and written.
            int? writeInterval = DA.GetData(0, ref writeIntervalTmp) ? writeIntervalTmp : null;
            int? cpuCount = DA.GetData(2, ref cpus) ? cpus : null;
            double? initialSolidTimestepFactorNum = DA.GetData(3, ref initialSolidTimestepFactor) ? initialSolidTimestepFactor : null;
            double? minDeltaTNum = DA.GetData(4, ref minDeltaT) ? minDeltaT : null;
            double? maxDeltaTNum = DA.GetData(5, ref maxDeltaT) ? maxDeltaT : null;
            double? minFluidIterationNum = DA.GetData(6, ref minFluidIteration) ? minFluidIteration : null;
            double? maxFluidIterationNum = DA.GetData(7, ref maxFluidIteration) ? maxFluidIteration : null;
            // An empty string from the PC Equation Form input passes as non-null here, but
            // BuildSetting's IsNullOrEmpty check still skips it.
            string? pcEqnFormNum = DA.GetData(8, ref pcEqnForm) ? pcEqnForm : null;
            double? dampingThicknessNum = DA.GetData(9, ref dampingThickness) ? dampingThickness : null;
            double? alphaCoeffUNum = DA.GetData(10, ref alphaCoeffU) ? alphaCoeffU : null;
            double? alphaCoeffTNum = DA.GetData(11, ref alphaCoeffT) ? alphaCoeffT : null;

            // Arguments are positional and must follow BuildSetting's parameter order; many of
            // them share the double? type, so a swap would compile and write values under the
            // wrong keys.
            var result = BuildSetting(
                writeInterval,
                writeFormatNumber,
                cpuCount,
                initialSolidTimestepFactorNum,
                minDeltaTNum,
                maxDeltaTNum,
                minFluidIterationNum,
                maxFluidIterationNum,
                pcEqnFormNum,
                dampingThicknessNum,
                alphaCoeffUNum,
                alphaCoeffTNum);

            // The Setting is sent out even when it holds no entries, which happens when every
            // input is left empty.
            DA.SetData(0, result);
        }

        /// <summary>
        /// Core logic: Build Setting with optional parameters.
        /// </summary>
        public static MetaFOAM.Setting BuildSetting(
            int? writeInterval,
            int? writeFormat,
            int? cpus,
            double? initialSolidTimestepFactor,
            double? minDeltaT,
            double? maxDeltaT,
            double? minFluidIteration,
            double? maxFluidIteration,
            string pcEqnForm,
            double? dampingThickness,
            double? alphaCoeffU,
            double? alphaCoeffT)
        {
            // Entries collect in the order of the checks below, and that is the order they appear
            // in the returned Setting.
            var entries = new List<MetaFOAM.Entry>();

            // All entries are only added when the inputs are provided (non-null)
            if (writeInterval.HasValue)
            {
                // writeInterval goes to system/controlDict as an unquoted integer; the value is
                // not range-checked, so zero or negative numbers pass through as given.
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("writeInterval"),
                    writeInterval.Value,
                    isQuoted: false));
            }

            // The number is mapped back to the keyword: 1 gives binary, 2 gives compressed, and
            // any other value, such as 0 or 7, gives ascii.
            if (writeFormat.HasValue)
            {
                var fmt = "ascii";
                if (writeFormat.Value == 1) fmt = "binary";
                if (writeFormat.Value == 2) fmt = "compressed";
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("writeFormat"),
                    fmt,
                    isQuoted: false));
            }

            // One CPU count produces two entries with the same numberOfSubdomains key, one in the
            // top-level decomposeParDict and one in the air subfolder's copy, so both
            // decompositions use the same subdomain count.
            if (cpus.HasValue)
            {
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "decomposeParDict"),
                    new MetaFOAM.EntryKey("numberOfSubdomains"),
                    cpus.Value,
                    isQuoted: false));
                // Also apply to system/air/decomposeParDict
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "air", "decomposeParDict"),
                    new MetaFOAM.EntryKey("numberOfSubdomains"),
                    cpus.Value,
                    isQuoted: false));
            }

            // The solid step factor and the four timing limits below each write one unquoted
            // number into system/controlDict under a key of the same name, passing the value
            // through unchanged, so a minimum above its maximum is written as given.
            if (initialSolidTimestepFactor.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("initialSolidTimestepFactor"),
                    initialSolidTimestepFactor.Value,
                    isQuoted: false));

            if (minDeltaT.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("minDeltaT"),
                    minDeltaT.Value,
                    isQuoted: false));

            if (maxDeltaT.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("maxDeltaT"),
                    maxDeltaT.Value,
                    isQuoted: false));

            // The iteration limits arrive as doubles from number inputs, so a value such as 2.5 is
            // written as it was entered.
            if (minFluidIteration.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("minFluidIteration"),
                    minFluidIteration.Value,
                    isQuoted: false));

            if (maxFluidIteration.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("maxFluidIteration"),
                    maxFluidIteration.Value,
                    isQuoted: false));

            // pcEqnForm is a string rather than a nullable number, so both null and the empty
            // string count as not provided.
            if (!string.IsNullOrEmpty(pcEqnForm))
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("pcEqnForm"),
                    pcEqnForm,
                    isQuoted: false));

            // The three blending values carry the blendingCoeffs prefix in their key text and go
            // to the same controlDict as the timing keys.
            if (dampingThickness.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("blendingCoeffs.dampingThickness"),
                    dampingThickness.Value,
                    isQuoted: false));

            if (alphaCoeffU.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("blendingCoeffs.alphaCoeffU"),
                    alphaCoeffU.Value,
                    isQuoted: false));

            if (alphaCoeffT.HasValue)
                entries.Add(new MetaFOAM.Entry(
                    new MetaFOAM.Address(MetaFOAM.TopFolder.system, "controlDict"),
                    new MetaFOAM.EntryKey("blendingCoeffs.alphaCoeffT"),
                    alphaCoeffT.Value,
                    isQuoted: false));

            // With no inputs supplied, the list stays empty and an empty Setting is returned; with
            // all twelve supplied, it holds thirteen entries, because the CPU count contributes
            // two.
            return new MetaFOAM.Setting(entries);
        }
    }

}
