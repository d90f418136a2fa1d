/*
 * Rewrites the Civil 3D field book files the user picks, in place. Each "!FC" line after the first
 * gives a code: its third comma field with "FN" removed. If the next line starts with
 * "!AT,TNChain", a section taken from that line's third field, with "TV" removed, is added as a
 * suffix. The quoted code replaces the empty quoted pair in the line above.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = Autodesk.AutoCAD.Windows.OpenFileDialog;


namespace AeccSurveyAttributeImport
{
    internal class FieldbookTools
    {
        [CommandMethod("AeccEnhanceFieldbook")]
        public void EnhanceFieldbook()
        {
            OpenFileDialog ofd = new OpenFileDialog("Open Field Book", null, "fbk", "",
                OpenFileDialog.OpenFileDialogFlags.AllowMultiple);
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string[] filenames = ofd.GetFilenames();
                foreach (string filename in filenames)
                {
                    ProcessFieldbook(filename);
                }
            }
        }

        private void ProcessFieldbook(string fName)
        {
            string[] lines = System.IO.File.ReadAllLines(fName);
            for (long i = 0; i < lines.Count(); i++)
            {
                string l = lines[i];
                // The check i > 0 guarantees that a previous line exists to receive the code.
                if (l.StartsWith("!FC") && i > 0)
                {
                    string[] cLine = l.Split(',');
                    string Code = cLine[2];
                    Code = Code.Replace("FN","");
                    string sLine = lines[i - 1];  // Info about coordinates of the point (AddPoint)
                    // For example, code "FNWALL" followed by "!AT,TNChain,TV3" gives WALL_3,
                    // written as "WALL_3" with quotes.
                    string sLine2 = i + 1 < lines.Count() ? lines[i + 1] : "";  // Extra info (SetVertexType or SetInfo)
                    if (sLine2.StartsWith("!AT,TNChain"))
                    {
                        string section = sLine2.Split(',')[2];
                        section = section.Replace("TV", "");
                        Code = Code + "_" + section;
                    }

                    Code = "\"" + Code + "\"";

                    // Replace substitutes every empty quoted pair in the previous line, not only
                    // the first.
                    sLine = sLine.Replace("\"\"",Code);
                    lines[i - 1] = sLine;
                }
            }
            // The whole file is read into memory first, so it can safely be overwritten with the
            // edited lines.
            System.IO.StreamWriter file = new System.IO.StreamWriter(fName);
            foreach (string line in lines)
            {
                file.WriteLine(line);
            }
            file.Close();
        }
    }
}
