// Stand-in of the CAD host's API: the open document, its command-line editor, commands, plug-ins and file dialog.
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        public Database Database { get; } = new Database();
        public Editor Editor { get; } = new Editor();
        public TransactionManager TransactionManager => Database.TransactionManager;
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    }

    namespace Core
    {
        public static class Application
        {
            public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor
    {
        /// <summary>
        /// Prints to standard output instead of the host's command line.
        /// </summary>
        public void WriteMessage(string message, params object[] parameter) => Console.Write(message, parameter);
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    // Answered on the command line, as the host does with its file dialogs turned off.
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags { AllowMultiple = 1 }

        private readonly string title;
        private string[] filenames;

        /// <summary>
        /// Only the title is kept and the flags are ignored; ShowDialog splits the typed answer at
        /// semicolons, so several files come back even without AllowMultiple.
        /// </summary>
        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags)
        {
            this.title = title;
        }

        public DialogResult ShowDialog()
        {
            Console.Write(title + ": ");
            string answer = Console.ReadLine();
            if (string.IsNullOrEmpty(answer))
                return DialogResult.Cancel;
            filenames = answer.Split(';');
            return DialogResult.OK;
        }

        public string[] GetFilenames() => filenames;
    }
}

// Namespaces that the plug-in names in using lines only.
namespace Autodesk.AutoCAD.Interop { public class AcadApplication { } public class AcadDocument { } }
namespace Autodesk.AutoCAD.Interop.Common { public class AcadEntity { } }
namespace Autodesk.AutoCAD.Geometry { public struct Point3d { } }
namespace Autodesk.AutoCAD.Colors { public class Color { } }
