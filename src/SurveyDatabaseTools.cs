/*
 * Finds the folder of the current survey project by combining the Civil 3D survey working folder
 * with the project's name. When Civil 3D raises a SurveyException, it returns an empty string.
 * Commands.CreateConnection treats that as having no database and stops the import.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Microsoft.Data.Sqlite;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using ComApplication = Autodesk.AutoCAD.Interop.AcadApplication;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Civ3DApp = Autodesk.Civil.ApplicationServices.CivilApplication;
using Autodesk.AutoCAD.Colors;

namespace AeccSurveyAttributeImport
{
    public class SurveyDatabaseTools
    {
        // The folder of the survey database that is open, or "" when none is.
        public static string GetSurveyDatabasePath()
        {
            try
            {
                // For a working folder "Survey" and project "Site", the result is "Survey\Site",
                // where Survey.sqlite is then expected.
                return System.IO.Path.Combine(Civ3DApp.SurveyProjects.WorkingFolder, Civ3DApp.SurveyProjects.GetCurrentProject().ProjectName);
            }
            catch (Autodesk.Civil.SurveyException)
            {
                return "";
            }
        }
    }
}
