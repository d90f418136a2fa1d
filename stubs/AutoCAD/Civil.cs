// Stand-in of the CAD host's civil API: the drawing's survey (Cogo) points and the open survey database.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.DatabaseServices
{
    public class CogoPoint : DBObject
    {
        public string PointName { get; internal set; }
        public uint PointNumber { get; internal set; }
    }

    public class CogoPointCollection : List<ObjectId> { }
}

namespace Autodesk.Civil.ApplicationServices
{
    public class CivilDocument
    {
        public CogoPointCollection CogoPoints { get; } = new CogoPointCollection();
    }

    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument { get; internal set; }
        public static SurveyProjectCollection SurveyProjects { get; internal set; }
    }
}

namespace Autodesk.Civil
{
    public class SurveyException : Exception
    {
        public SurveyException(string message) : base(message) { }
    }

    public class SurveyProject
    {
        public string ProjectName { get; internal set; }
    }

    public class SurveyProjectCollection
    {
        internal SurveyProject CurrentProject;
        public string WorkingFolder { get; internal set; }
        public SurveyProject GetCurrentProject() => CurrentProject ?? throw new SurveyException("No survey database is open.");
    }
}
