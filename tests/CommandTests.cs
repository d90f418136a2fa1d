using System;
using System.IO;
using AeccSurveyAttributeImport;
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

    // The host on the built plug-in, with a drawing holding points 1 and ABC; returns what it prints for the typed input.
    private string Run(string input, string survey = null)
    {
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        try
        {
            new Host(typeof(PropertySetTools).Assembly.Location, Write("points.csv", "1,100,200,10,A\nABC,110,210,11,B\n"), survey).Run();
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
        Assert.EndsWith("Point 1 \nPoint 2 ABC\n", output);
    }
}
