using Grasshopper.Kernel;

namespace GUI
{
    /// <summary>
    /// Base of the plug-in's components: the host's solve runs <see cref="Solve"/>.
    /// </summary>
    public abstract class GH_BeautifulComponent : GH_Component
    {
        protected GH_BeautifulComponent(string name, string nickname, string description, string category, string subCategory)
          : base(name, nickname, description, category, subCategory)
        { }

        protected override void SolveInstance(IGH_DataAccess DA) => Solve(DA);

        protected abstract void Solve(IGH_DataAccess DA);
    }
}
