/*
 * Keeps a name-to-ObjectId cache of property set definitions and writes text values onto drawing
 * objects. Reset fills the cache from the drawing's dictionary. SetProperty looks up the set by
 * name. If it is missing, SetProperty creates a definition that applies to COGO points and holds
 * one text property, then caches it. It then attaches the set to the object if needed and passes
 * the write to SetPropertyValue, which runs in its own nested transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AcadDocument = Autodesk.AutoCAD.Interop.AcadDocument;
using Autodesk.AutoCAD.Interop;

namespace AeccSurveyAttributeImport
{
    public class PropertySetTools
    {

        /// <summary>
        /// Filled by Reset and added to by SetProperty. It must be non-null before SetProperty is
        /// called.
        /// </summary>
        public static SortedList<string, ObjectId> PSlist;

        public static void Reset()
        {
            // Replacing the list means each run reflects definitions added or deleted since the
            // previous run.
            PSlist = new SortedList<string, ObjectId>();
            // Update PSList with all the property sets
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                DictionaryPropertySetDefinitions dPropSetDefs = new DictionaryPropertySetDefinitions(db);

                foreach (ObjectId oId in dPropSetDefs.Records)
                {
                    PropertySetDefinition propSetDef = tr.GetObject(oId, OpenMode.ForRead) as PropertySetDefinition;
                    if (propSetDef != null)
                    {
                        PSlist.Add(propSetDef.Name, propSetDef.ObjectId);
                    }
                }
                tr.Commit();
            }

        }


        internal static void SetProperty(ObjectId oId, string name, string value)
        {
            // Set name and property name are the same, so each attribute gets its own set with one
            // property; "COLOR" becomes set COLOR with property COLOR.
            SetProperty(oId, name, name, value);
        }

        public static void SetProperty(ObjectId oId, string propertySetName, string propertyName, string value)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectId propSetNameId = ObjectId.Null;
                // Only cached names are found. A definition added to the drawing after Reset is
                // not in PSlist and goes down the creation branch.
                if (PSlist.ContainsKey(propertySetName))
                    propSetNameId = PSlist[propertySetName];
                else
                {
                    DictionaryPropertySetDefinitions dictPropSetDef = new DictionaryPropertySetDefinitions(db);
                    using (Transaction trans = doc.TransactionManager.StartTransaction())
                    {
                        if (propSetNameId == ObjectId.Null)
                        {
                            try
                            {
                                PropertySetDefinition propSetDef = new PropertySetDefinition();
                                propSetDef.SubSetDatabaseDefaults(db);
                                StringCollection sc = new StringCollection();
                                sc.Add("AeccDbCogoPoint");
                                // Restricts the new definition to objects of class
                                // AeccDbCogoPoint.
                                propSetDef.SetAppliesToFilter(sc, false);
                                PropertyDefinition propDef = new PropertyDefinition();
                                propDef.SetToStandard(db);
                                propDef.SubSetDatabaseDefaults(db);
                                propDef.Name = propertyName;
                                // Text type stores the value string exactly as given.
                                propDef.DataType = Autodesk.Aec.PropertyData.DataType.Text;
                                propSetDef.Definitions.Add(propDef);

                                // The record is added only when the name is not blank.
                                if (!string.IsNullOrWhiteSpace(propertySetName))
                                {
                                    dictPropSetDef.AddNewRecord(propertySetName, propSetDef);
                                    trans.AddNewlyCreatedDBObject(propSetDef, true);
                                }

                                trans.Commit();

                                // The id is read back from the dictionary after commit and cached,
                                // so later calls with this name take the fast path.
                                propSetNameId = dictPropSetDef.GetAt(propertySetName);
                                PSlist.Add(propertySetName, propSetNameId);
                            }
                            catch (System.Exception ex)
                            {
                                // propSetNameId stays Null, so nothing is attached, and because
                                // the name is not cached, the next call tries to create it again.
                                doc.Editor.WriteMessage("\nProperty set \"{0}\" not created: {1}", propertySetName, ex.Message);
                            }
                        }
                    }
                }
                if (propSetNameId != ObjectId.Null)
                {
                    // Opened read-only and forced open even on a locked layer. It is upgraded to
                    // write only if a set must be attached.
                    Autodesk.AutoCAD.DatabaseServices.DBObject obj = tr.GetObject(oId, OpenMode.ForRead, false, true);
                    try
                    {
                        if (!PropertyDataServices.GetPropertySetDefinitionsUsed(obj).Contains(propSetNameId))
                        {
                            obj.UpgradeOpen();
                            PropertyDataServices.AddPropertySet(obj, propSetNameId);
                        }
                        // The value is written through a separate nested transaction that reopens
                        // the property set for write.
                        SetPropertyValue(oId, propSetNameId, propertyName, value);

                    }
                    catch (System.Exception ex)
                    {
                        // If the set is already attached, the failure was in writing the value and
                        // is reported. Otherwise the set is attached and the write is tried once
                        // more.
                        if (PropertyDataServices.GetPropertySetDefinitionsUsed(obj).Contains(propSetNameId))
                            doc.Editor.WriteMessage("\nProperty \"{0}\" not set: {1}", propertyName, ex.Message);
                        else
                        {
                            obj.UpgradeOpen();
                            PropertyDataServices.AddPropertySet(obj, propSetNameId);
                            SetPropertyValue(oId, propSetNameId, propertyName, value);
                        }
                    }
                }
                // Committing the outer transaction keeps the attached property set.
                tr.Commit();
            }
        }

        private static void SetPropertyValue(ObjectId oId, ObjectId propSetId, string propertyName, string value)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectId psId = PropertyDataServices.GetPropertySet(tr.GetObject(oId, OpenMode.ForRead, false, true), propSetId);
                PropertySet ps = tr.GetObject(psId, OpenMode.ForWrite) as PropertySet;
                // Converts the property name to the set's internal property id that SetAt needs.
                int i = ps.PropertyNameToId(propertyName);
                ps.SetAt(i, value);
                tr.Commit();
            }
        }
    }
}
