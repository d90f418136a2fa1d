// Stand-in of the CAD host program: loads the plug-in, runs the commands typed on standard input, shows the drawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace StandIn
{
    public class Host
    {
        private readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
        private readonly IExtensionApplication application;

        // Usage: plugin.dll [--points FILE] [--survey FOLDER]
        public static void Main(string[] args)
        {
            string points = null, survey = null;
            for (int i = 1; i + 1 < args.Length; i++)
            {
                if (args[i] == "--points") points = args[++i];
                else if (args[i] == "--survey") survey = args[++i];
            }
            new Host(args[0], points, survey).Run();
        }

        // Opens a drawing holding the Cogo points of a file (lines P,N,E,Z,D...) and the survey database of a folder, then loads the plug-in.
        public Host(string plugin, string points, string survey)
        {
            Application.DocumentManager.MdiActiveDocument = new Document();
            CivilApplication.ActiveDocument = new CivilDocument();
            CivilApplication.SurveyProjects = new SurveyProjectCollection();
            if (survey != null)
            {
                string folder = Path.GetFullPath(survey);
                CivilApplication.SurveyProjects.WorkingFolder = Path.GetDirectoryName(folder);
                CivilApplication.SurveyProjects.CurrentProject = new SurveyProject { ProjectName = Path.GetFileName(folder) };
            }
            uint next = 1;
            foreach (string line in points == null ? new string[0] : File.ReadAllLines(points))
            {
                string p = line.Split(',')[0];
                bool numbered = uint.TryParse(p, out uint number);
                if (numbered) next = Math.Max(next, number + 1);
                else number = next++;
                var point = new CogoPoint { PointNumber = number, PointName = numbered ? null : p };
                CivilApplication.ActiveDocument.CogoPoints.Add(point.MakeResident());
            }

            foreach (Type type in Assembly.LoadFrom(plugin).GetTypes())
            {
                if (typeof(IExtensionApplication).IsAssignableFrom(type))
                    application = (IExtensionApplication)Activator.CreateInstance(type);
                foreach (MethodInfo method in type.GetMethods())
                {
                    var attribute = method.GetCustomAttribute<CommandMethodAttribute>();
                    if (attribute != null)
                        commands[attribute.GlobalName] = method;
                }
            }
            application?.Initialize();
        }

        // Runs each command typed on standard input on a new instance of its class; at the end, shows the drawing's points.
        public void Run()
        {
            while (true)
            {
                Console.Write("Command: ");
                string name = Console.ReadLine()?.Trim();
                if (name == null)
                    break;
                if (name == "")
                    continue;
                if (!commands.TryGetValue(name, out MethodInfo method))
                    Console.WriteLine("Unknown command \"{0}\".", name);
                else
                {
                    try
                    {
                        // A new instance for every call here, whereas the host keeps one instance
                        // of a command class per document.
                        method.Invoke(Activator.CreateInstance(method.DeclaringType), null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.Write("\n{0}: {1}", e.InnerException.GetType().Name, e.InnerException.Message);
                    }
                    Console.WriteLine();
                }
            }
            Console.WriteLine();
            application?.Terminate();

            foreach (ObjectId id in CivilApplication.ActiveDocument.CogoPoints)
            {
                var point = (CogoPoint)id.GetObject(OpenMode.ForRead);
                Console.WriteLine("Point {0} {1}", point.PointNumber, point.PointName);
                foreach (PropertySet set in point.Extensions.OfType<PropertySet>())
                    for (int i = 0; i < set.Definition.Definitions.Count; i++)
                        Console.WriteLine("  {0}.{1} = {2}", set.Definition.Name, set.Definition.Definitions[i].Name, set.GetAt(i));
            }
        }
    }
}
