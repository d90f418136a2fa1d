/*
 * Runs the import as one command. It first collects every COGO point into a map keyed by its
 * uppercase name, or by its number when the point has no name. It then opens Survey.sqlite in the
 * current survey project's folder and reads each ImportEvent row's FilePath. It re-reads each of
 * those CSV files and writes the attribute name/value pairs on matching points as property sets
 * through PropertySetTools. PointNames, RenamedProperties and PropertySetTools.PSlist are static
 * state that each run rebuilds, and they must be filled before ReadData runs.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Data.Sqlite;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using ComApplication = Autodesk.AutoCAD.Interop.AcadApplication;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.IO;
using System.Text.RegularExpressions;

namespace AeccSurveyAttributeImport
{
    internal class Commands
    {
        /// <summary>
        /// Map from the uppercase point name (or the point number as text) to the point's ObjectId.
        /// UpdateFromCSV looks up the first CSV column in it.
        /// </summary>
        public static SortedList<string, ObjectId> PointNames;
        /// <summary>
        /// Cleaned names already reported by CleanName, so each rename is printed only once per
        /// run.
        /// </summary>
        private static List<string> RenamedProperties;

        [CommandMethod("AeccImportExtendedAttributes")]
        public void ImportAttributes()
        {
            
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            Stopwatch sw = Stopwatch.StartNew();

            // Reset must come before any SetProperty call so that property sets already in the
            // drawing are found in PSlist instead of being created again.
            PropertySetTools.Reset();
            PointNames = new SortedList<string, ObjectId>();
            RenamedProperties = new List<string>();

            // Read import events from SurveyDatabaseTools
            SqliteConnection conn = CreateConnection();
            // A null connection means there is no survey project or the file could not be opened;
            // the message has already been written.
            if (conn == null)
                return;


            CogoPointCollection allPoints = CivilApplication.ActiveDocument.CogoPoints;
            
            long pointCount = 0;
            System.Windows.Forms.Application.DoEvents();

            using (var t = db.TransactionManager.StartTransaction())
            {
                ed.WriteMessage("Collecting points...\n");
                System.Windows.Forms.Application.DoEvents();
                foreach (ObjectId id in allPoints)
                {
                    CogoPoint p = id.GetObject(OpenMode.ForRead) as CogoPoint;
                    if (p != null)
                    {
                        // The indexer overwrites earlier keys, so if two points share a key the
                        // last one enumerated wins. An unnamed point 105 is keyed "105".
                        if (!string.IsNullOrEmpty(p.PointName))
                            PointNames[p.PointName.ToUpper()] = id;
                        else
                            PointNames[p.PointNumber.ToString()] = id;
                        pointCount++;
                    }
                }
                t.Commit();
            }

            ReadData(conn);

            sw.Stop();
            // Both values are long, so the integer division truncates: 2500 ms prints as 2
            // seconds.
            ed.WriteMessage("\nProcessed {0} points in {1} seconds", pointCount, sw.ElapsedMilliseconds / 1000);
        }

        private static SqliteConnection CreateConnection()
        {
            string DatabasePath = SurveyDatabaseTools.GetSurveyDatabasePath();
            if (DatabasePath == "")
                return null;

            
            // With pooling off, closing the connection releases the database file instead of
            // keeping it in a pool.
            SqliteConnectionStringBuilder sqlBuilder = new SqliteConnectionStringBuilder() { DataSource = Path.Combine(DatabasePath, "Survey.sqlite"), Pooling = false };
            try
            {
                SqliteConnection conn = new SqliteConnection(sqlBuilder.ConnectionString);
                conn.Open();
                return conn;
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nSurvey database not opened: {0}", ex.Message);
            }
            return null;
        }

        private static void ReadData(SqliteConnection conn)
        {
            // ReadData takes ownership of the connection and disposes it when reading ends.
            using (conn)
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM ImportEvent";
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        Editor ed = doc.Editor;

                        // Get data from import event:
                        int pos = reader.GetOrdinal("FilePath");
                        int pf = reader.GetOrdinal("PointFormatName");
                        string filePath = reader.GetString(pos);
                        string pointFormat = reader.GetString(pf);
                        ed.WriteMessage("\nProcessing import event: {0}\n", filePath);
                        System.Windows.Forms.Application.DoEvents();
                        // The source file is read again from the path recorded in the event, so it
                        // must still exist at that path.
                        UpdateFromCSV(filePath);
                    }
                }
                conn.Close();
            }
        }

        private static void UpdateFromCSV(string filePath)
        {
            string[] lines = System.IO.File.ReadAllLines(filePath);
            foreach (string line in lines)
            {
                // A plain comma split with no handling of quoted fields. Column 0 is uppercased so
                // it matches the PointNames keys.
                string[] strings = line.Split(',');
                string PointName = strings[0].ToUpper();
                if (PointNames.ContainsKey(PointName))
                {
                    ObjectId oId = PointNames[PointName];
                    if (!oId.IsNull)
                    {
                        // Columns from index 5 are read as name/value pairs (5,6), (7,8) and so
                        // on. The bound i < Length-1 keeps i+1 in range: 10 fields give pairs at 5
                        // and 7 only.
                        for (int i = 5; i < strings.Length - 1; i += 2)
                        {
                            if (!string.IsNullOrWhiteSpace(strings[i]))
                            {
                                // Name slots that parse as numbers are skipped. The name becomes
                                // both the property set name and the property name.
                                if (!double.TryParse(strings[i], out _))
                                    PropertySetTools.SetProperty(oId, CleanName(strings[i]), CleanName(strings[i + 1]));
                            }

                        }
                    }
                }
            }
        }

        private static string CleanName(string oldName)
        {
            // Each of @ & < > | \ / and " becomes an underscore, so "A/B" becomes "A_B".
            string PropName = Regex.Replace(oldName, @"[@&<>|\/""]", "_");
            if (PropName != oldName)
            {
                if (!RenamedProperties.Contains(PropName))
                {
                    RenamedProperties.Add(PropName);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\nProperty \"" + oldName + "\" renamed to \"" + PropName + "\"");
                }
            }
            return PropName;
        }
    }
}
