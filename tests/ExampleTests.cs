/*
 * Runs the Example program's entry point once with console output captured, then checks selected
 * output lines by index against exact text.
 */
using System.Reflection;
using Xunit;

public class ExampleTests
{
    /// <summary>
    /// The static initializer runs once, so every theory case reads the same captured output.
    /// </summary>
    static readonly string[] Lines = Run();

    static string[] Run()
    {
        StringWriter output = new();
        Console.SetOut(output);
        Assembly.Load("Example").EntryPoint.Invoke(null, [Array.Empty<string>()]);
        // Splitting on the platform newline leaves an empty last element after the final line.
        return output.ToString().Split(Environment.NewLine);
    }

    [Theory]
    [InlineData(0, "sample-lib 1.2.0 up: exports SampleLib.Api (loaded in Default); phase Loading; {\"Text\":\"probe\",\"Seq\":1}")]
    [InlineData(2, "hello client, from sample-lib 1.2.0")]
    [InlineData(4, "reply from sample-lib: EchoRequest { Text = ping, Seq = 1 }")]
    [InlineData(8, "WARN lifecycle ModDisabled client after 3 faults (errors); report crash.txt")]
    [InlineData(10, "sample-lib unloading")]
    public void LogsJobLine(int at, string line) => Assert.Equal(line, Lines[at]);
}
