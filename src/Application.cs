using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

namespace AeccSurveyAttributeImport
{
    /// <summary>
    /// This application imports extended attributes from Survey database to AutoCAD Civil3D points as Property sets.
    /// </summary>
    public class Application : IExtensionApplication
    {
        #region IExtensionApplication Members

        /// <summary>
        /// AutoCAD calls this when the assembly loads; nothing is prepared here, as the commands
        /// are registered through their CommandMethod attributes.
        /// </summary>
        public void Initialize()
        {
            // Initializing module
        }

        public void Terminate()
        {
            // Terminating module
        }

        #endregion IExtensionApplication Members
    }
}
