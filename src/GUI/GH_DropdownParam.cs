using System;
using Grasshopper.Kernel;

namespace GUI
{
    /// <summary>
    /// A text input whose value is one of its options. It starts holding the default value, and a
    /// value the host sets on it replaces that. The arguments that only draw or drive the dropdown
    /// on a canvas are accepted; there is no canvas here.
    /// </summary>
    public class GH_DropdownParam : GH_Param
    {
        public GH_DropdownParam(
            string[] options,
            string name,
            string nickname,
            string description,
            GH_Component componentOwner,
            Func<string> valueGetter,
            string defaultValue,
            string customIconName,
            bool disableDropdown,
            Action<string> onChange,
            Func<string, string> optionIconMap,
            bool readOnly,
            bool isMilestone,
            GH_ParamAccess access,
            bool isDirty,
            bool specifyIconMap)
          : base(name, nickname, description, access)
        {
            Options = options;
            SetValue(defaultValue);
        }

        public string[] Options { get; }
    }
}
