// Stand-in for Grasshopper's SDK (namespace Grasshopper.Kernel), which no registry here serves.
// It holds only the members that the plug-in, its example and its tests call, and behaves as the
// host does in what they touch. No canvas, document, data trees or persistence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Grasshopper also has tree access; this stub has only item and list.
    /// </summary>
    public enum GH_ParamAccess { item, list }

    public enum GH_Exposure { primary, secondary }

    /// <summary>
    /// Grasshopper also has Blank, Remark and Warning levels; only Error exists here.
    /// </summary>
    public enum GH_RuntimeMessageLevel { Error }

    /// <summary>
    /// An input or output of a component and the data it holds.
    /// </summary>
    public class GH_Param
    {
        public GH_Param(string name, string nickname, string description, GH_ParamAccess access)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Access = access;
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public GH_ParamAccess Access { get; }
        public bool Optional { get; set; }
        public List<object> Data { get; } = new List<object>();

        /// <summary>
        /// What the host does when it connects a value to an input: the value replaces the data.
        /// </summary>
        public void SetValue(object value)
        {
            Data.Clear();
            Data.Add(value);
        }
    }

    /// <summary>
    /// Adds a component's parameters while it registers them.
    /// </summary>
    public abstract class GH_ParamManager
    {
        private readonly List<GH_Param> parameters;

        internal GH_ParamManager(List<GH_Param> parameters) => this.parameters = parameters;

        public int ParamCount => parameters.Count;
        public GH_Param this[int index] => parameters[index];

        public int AddParameter(GH_Param parameter)
        {
            parameters.Add(parameter);
            return parameters.Count - 1;
        }

        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new GH_Param(name, nickname, description, access));

        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new GH_Param(name, nickname, description, access));

        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access)
            => AddParameter(new GH_Param(name, nickname, description, access));
    }

    public class GH_InputParamManager : GH_ParamManager
    {
        internal GH_InputParamManager(List<GH_Param> parameters) : base(parameters) { }
    }

    public class GH_OutputParamManager : GH_ParamManager
    {
        internal GH_OutputParamManager(List<GH_Param> parameters) : base(parameters) { }
    }

    public class GH_ComponentParamServer
    {
        public List<GH_Param> Input { get; } = new List<GH_Param>();
        public List<GH_Param> Output { get; } = new List<GH_Param>();
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool SetData(int index, object data);
        bool SetDataList(int index, IEnumerable data);
    }

    /// <summary>
    /// A component: its constructor registers its parameters, and ComputeData solves it once.
    /// </summary>
    public abstract class GH_Component
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public string Name { get; }
        public string NickName { get; }
        public string Description { get; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();
        public string Message { get; set; }
        public List<(GH_RuntimeMessageLevel Level, string Text)> RuntimeMessages { get; } = new List<(GH_RuntimeMessageLevel, string)>();
        public Bitmap Icon_24x24 => Icon;
        protected virtual Bitmap Icon => null;
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        public abstract Guid ComponentGuid { get; }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => RuntimeMessages.Add((level, text));

        /// <summary>
        /// Solves the component once on the data its inputs hold.
        /// </summary>
        public void ComputeData()
        {
            foreach (var output in Params.Output) output.Data.Clear();
            RuntimeMessages.Clear();
            // The stub solves exactly once, whatever the inputs hold, and never checks Optional or
            // Access. Grasshopper runs SolveInstance once per matching set of items, and does not
            // run it while a required input has no data.
            SolveInstance(new DataAccess(this));
        }

        private class DataAccess : IGH_DataAccess
        {
            private readonly GH_Component component;

            public DataAccess(GH_Component component) => this.component = component;

            public bool GetData<T>(int index, ref T destination)
            {
                var input = component.Params.Input[index];
                if (input.Data.Count == 0) return false;
                var item = input.Data[0];
                try
                {
                    destination = item is T value ? value : (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                        $"Input parameter {input.NickName} failed to collect data: cannot convert '{item}' to {typeof(T).Name}.");
                    return false;
                }
            }

            public bool SetData(int index, object data) => SetDataList(index, new[] { data });

            public bool SetDataList(int index, IEnumerable data)
            {
                var output = component.Params.Output[index];
                output.Data.Clear();
                foreach (var item in data) output.Data.Add(item);
                return true;
            }
        }
    }
}
