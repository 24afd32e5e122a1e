/*
 * Runs one of the plug-in's components from the command line. Every concrete GH_Component type in
 * the assembly of SimulationSettingsCMP is created, and the one named by the first argument is
 * picked. The remaining arguments set its inputs, and ComputeData solves it once. Its runtime
 * messages, Message and the items of each output are then printed. The exit code is 2 when the
 * component or an input cannot be found, and 0 otherwise, even after runtime errors.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;

/// <summary>
/// Does the host's part for one of the plug-in's components:
/// OutdoorPlus.Example.exe "Component name or nickname" [InputNickName=value ...]
/// </summary>
static class Program
{
    static int Main(string[] args)
    {
        // CreateInstance needs a public parameterless constructor on each type, and constructing a
        // component also registers its parameters.
        var components = typeof(OutdoorPlus.SimulationSettingsCMP).Assembly.GetTypes()
            .Where(type => typeof(GH_Component).IsAssignableFrom(type) && !type.IsAbstract)
            .Select(type => (GH_Component)Activator.CreateInstance(type))
            .ToList();
        // With no arguments nothing matches, so the usage text lists every component.
        var component = components.FirstOrDefault(candidate => args.Length > 0 && (candidate.Name == args[0] || candidate.NickName == args[0]));
        if (component == null)
        {
            Console.Error.WriteLine("Usage: OutdoorPlus.Example.exe COMPONENT [INPUT=value ...]; components: "
                + string.Join(", ", components.Select(candidate => $"\"{candidate.Name}\" ({candidate.NickName})")));
            return 2;
        }
        Console.WriteLine($"{component.Name} ({component.NickName}), tab {component.Category}, panel {component.SubCategory}");
        var icon = component.Icon_24x24;
        Console.WriteLine($"Exposure {component.Exposure}, icon {icon.Width}x{icon.Height}");

        foreach (var argument in args.Skip(1))
        {
            // The split gives at most two parts, so "Note=a=b" sets Note to "a=b". An argument
            // with no '=' has one part and is refused below.
            var parts = argument.Split(new[] { '=' }, 2);
            var input = component.Params.Input.FirstOrDefault(param => param.NickName == parts[0]);
            if (input == null || parts.Length < 2)
            {
                Console.Error.WriteLine($"Unknown input '{argument}'; give NickName=value with one of: "
                    + string.Join(", ", component.Params.Input.Select(param => param.NickName)));
                return 2;
            }
            // Values stay strings. A later argument for the same nickname replaces an earlier one.
            input.SetValue(parts[1]);
        }

        component.ComputeData();
        foreach (var (level, text) in component.RuntimeMessages) Console.WriteLine($"{level}: {text}");
        if (component.Message != null) Console.WriteLine($"Message: {component.Message}");
        foreach (var output in component.Params.Output)
        {
            Console.WriteLine($"{output.NickName}:");
            foreach (var item in output.Data) Console.WriteLine(item);
        }
        return 0;
    }
}
