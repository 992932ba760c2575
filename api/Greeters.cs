/*
 * Holds one process-wide greeter that one piece of code registers and another resolves, plus an
 * echo request record.
 */
namespace SampleLib.Api;

public interface IGreeter
{
    string Greet(string who);
}

public static class Greeters
{
    static IGreeter registered;

    public static void Register(IGreeter greeter) => registered = greeter;

    public static IGreeter Resolve() => registered;
}

public record EchoRequest(string Text, int Seq);
