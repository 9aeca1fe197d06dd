/*
 * Plain data holder for an installed Revit release: its year, full name, RevitVersion value and
 * install path.
 */
namespace CALVADOR.Plugin.Tools.Model
{
    public class Revit
    {
        public virtual string Year { get; set; }

        public virtual string FullName { get; set; }

        public virtual Autodesk.RevitAddIns.RevitVersion RevitVersion { get; set; }

        public virtual string InstallPath { get; set; }
    }
}
