/*
 * Lets each test fill and solve a component in one call and look up its outputs. Lookups use
 * Single, so a misspelt or repeated nickname fails the test with an exception.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using MetaFOAM;

namespace OutdoorPlus.Tests
{
    /// <summary>
    /// Runs a component as the host does: sets inputs by nickname, solves once, reads outputs.
    /// </summary>
    static class Host
    {
        public static GH_Component Solve(GH_Component component, params (string NickName, object Value)[] inputs)
        {
            // Inputs that are not named keep what they already hold, such as a dropdown's default.
            foreach (var (nickName, value) in inputs) component.Params.Input.Single(input => input.NickName == nickName).SetValue(value);
            component.ComputeData();
            return component;
        }

        public static List<object> Output(GH_Component component, string nickName)
            => component.Params.Output.Single(output => output.NickName == nickName).Data;

        /// <summary>
        /// Expects exactly one Setting in the output and renders each entry as "Address: Key
        /// value;".
        /// </summary>
        public static string[] Entries(GH_Component component, string nickName)
            => ((Setting)Output(component, nickName).Single()).Entries.Select(entry => entry.ToString()).ToArray();
    }
}
