using System;
using System.IO;
using AeccSurveyAttributeImport;
using Autodesk.Civil.ApplicationServices;
using Microsoft.Data.Sqlite;
using StandIn;
using Xunit;

public class CommandTests : IDisposable
{
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

    public void Dispose() => Directory.Delete(dir, true);

    private string Write(string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    // A survey database folder whose import events read the given point files.
    private string Survey(params string[] files)
    {
        // Its parent becomes the host's working folder, and MySurvey becomes the current project's
        // name.
        string survey = Directory.CreateDirectory(Path.Combine(dir, "MySurvey")).FullName;
        using (var conn = new SqliteConnection("Data Source=" + Path.Combine(survey, "Survey.sqlite")))
        {
            conn.Open();
            SqliteCommand cmd = conn.CreateCommand();
            cmd.CommandText = "CREATE TABLE ImportEvent (FilePath TEXT, PointFormatName TEXT)";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "INSERT INTO ImportEvent VALUES ($file, 'PNEZD')";
            SqliteParameter file = cmd.Parameters.Add("$file", SqliteType.Text);
            foreach (string f in files)
            {
                file.Value = f;
                cmd.ExecuteNonQuery();
            }
        }
        return survey;
    }

    // The host on the built plug-in, with a drawing holding the points given (by default 1 and ABC); returns what it prints for the typed input.
    private string Run(string input, string survey = null, Action before = null, string points = "1,100,200,10,A\nABC,110,210,11,B\n")
    {
        // The console is process-wide, so the original reader and writer go back in finally, even
        // when the host throws.
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            // Loads the assembly holding PropertySetTools and replaces the host's static active
            // drawing, so each Run starts from a new one.
            var host = new Host(typeof(PropertySetTools).Assembly.Location, Write("points.csv", points), survey);
            before?.Invoke();
            host.Run();
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
        }
        return output.ToString();
    }

    [Fact]
    public void HostReportsUnknownCommandAndShowsPoints()
    {
        string output = Run("NoSuchCommand\n");
        Assert.Contains("Command: Unknown command \"NoSuchCommand\".", output);
        // ABC has no number, so it becomes point 2; point 1 has no name, hence the trailing space.
        Assert.EndsWith("Point 1 \nPoint 2 ABC\n", output);
    }

    [Fact]
    public void ImportSetsAttributesFromEachImportEvent()
    {
        // The 99 line matches no drawing point, and abc differs from ABC only in case.
        string survey = Survey(
            Write("a.csv", "1,100,200,10,A,Material,Steel,Owner/Name,Bob,5.5,x\nabc,110,210,11,B,Material,Wood\n99,0,0,0,C,Material,Gold\n"),
            Write("b.csv", "1,100,200,10,A,Depth,deep\n"));

        string output = Run("AeccImportExtendedAttributes\n", survey);

        Assert.Contains("Property \"Owner/Name\" renamed to \"Owner_Name\"", output);
        Assert.Contains("Processed 2 points in", output);
        Assert.EndsWith("Point 1 \n  Material.Material = Steel\n  Owner_Name.Owner_Name = Bob\n  Depth.Depth = deep\n"
            + "Point 2 ABC\n  Material.Material = Wood\n", output);
    }

    [Fact]
    public void ImportCarriesOnPastPointsNamedAlikeAndSetsLackingTheProperty()
    {
        string survey = Survey(Write("a.csv", "1,100,200,10,A,Material,Steel,Owner,Bob\nabc,110,210,11,B,Owner,Ann\n"));
        // Point 1 first gets a Material set with only a Grade property, so the imported Material
        // value has nowhere to go.
        string output = Run("AeccImportExtendedAttributes\n", survey, () =>
        {
            PropertySetTools.Reset();
            PropertySetTools.SetProperty(CivilApplication.ActiveDocument.CogoPoints[0], "Material", "Grade", "A");
        }, "1,100,200,10,A\nABC,110,210,11,B\nabc,120,220,12,C\n");

        Assert.Contains("Processed 3 points in", output);
        Assert.EndsWith("Point 1 \n  Material.Grade = A\n  Owner.Owner = Bob\nPoint 2 ABC\nPoint 3 abc\n  Owner.Owner = Ann\n", output);
    }

    [Fact]
    public void ImportWithNoSurveyDatabaseOpenChangesNothing()
    {
        // No survey folder is given, so no project is current and no summary is printed.
        string output = Run("AeccImportExtendedAttributes\n");
        Assert.DoesNotContain("Processed", output);
        Assert.EndsWith("Point 1 \nPoint 2 ABC\n", output);
    }

    [Fact]
    public void SetPropertyNamesThePropertyApartFromItsSet()
    {
        string output = Run("", before: () =>
        {
            PropertySetTools.Reset();
            PropertySetTools.SetProperty(CivilApplication.ActiveDocument.CogoPoints[1], "Survey", "Owner", "Ann");
        });
        Assert.EndsWith("Point 2 ABC\n  Survey.Owner = Ann\n", output);
    }

    [Fact]
    public void EnhanceFieldbookFillsEmptyDescriptionsWithCodes()
    {
        string a = Write("a.fbk", "NE 1 100.0 200.0 \"\"\n!FC,1,FNTREE\nNE 2 110.0 210.0 \"\"\n!FC,2,FNCURB\n!AT,TNChain,TV3\n");
        string b = Write("b.fbk", "!FC,0,FNX\nNE 3 120.0 220.0 \"\"\n!FC,3,FNFENCE\n");

        // The blank line answers the file prompt and so cancels it.
        Run("AeccEnhanceFieldbook\n\n");
        Assert.Equal("NE 3 120.0 220.0 \"\"", File.ReadAllLines(b)[1]);

        Run("AeccEnhanceFieldbook\n" + a + ";" + b + "\n");
        // Each empty description takes the code of the !FC line for its point, without FN; the !AT
        // line adds _3 to point 2, and point 0's code changes nothing.
        Assert.Equal(new[] { "NE 1 100.0 200.0 \"TREE\"", "!FC,1,FNTREE", "NE 2 110.0 210.0 \"CURB_3\"", "!FC,2,FNCURB", "!AT,TNChain,TV3" },
            File.ReadAllLines(a));
        Assert.Equal(new[] { "!FC,0,FNX", "NE 3 120.0 220.0 \"FENCE\"", "!FC,3,FNFENCE" }, File.ReadAllLines(b));
    }
}
