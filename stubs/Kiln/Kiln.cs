// A plain stand-in for the Kiln mod loader: only what SampleLib calls.
using System.Reflection;

namespace Kiln;

public record ModInfo(string Id, string Version, string[] Exports);
public record Message(string Sender, object Payload);
public record ModsLoadedEvent(List<ModInfo> Loaded, List<ModInfo> NotLoaded);
public record ServerStartingEvent(int Step);
public record ServerStartedEvent(int Step, string Source);
public record ServerStoppingEvent(int Step, string Reason);
public record ModReloadedEvent(string Id, string Version, bool Ok, List<string> Cascade);
public record ModDisabledEvent(string Id, int Faults, string Reason, string CrashReport);

public enum EventPriority { Normal, High }

public class SubscribeAttribute(EventPriority priority = default) : Attribute
{
    public EventPriority Priority => priority;
}

public class Messages : Dictionary<string, Action<Message>>
{
    public void On(string kind, Action<Message> handler) => this[kind] = handler;
}

public record ModContext(ModInfo Info, Messages Messages);

public abstract class Mod
{
    public ModContext Context { get; internal set; }
    public virtual void OnLoad() { }
    public virtual void OnUnload() { }
}

public static class Log
{
    public static void Info(string line) => Console.WriteLine(line);
    public static void Warn(string line) => Info("WARN " + line);
}

public static class Lifecycle
{
    public static string Phase = "Loading";
}

public static class Game
{
    [field: ThreadStatic] public static bool IsTickThread { get; internal set; }
}

public static class Mods
{
    static readonly Dictionary<string, Mod> loaded = [];
    // The mod whose code runs: the sender of what it sends.
    static Mod running;

    public static void Load(Mod mod, ModInfo info)
    {
        mod.Context = new(info, new());
        loaded[info.Id] = mod;
        Game.IsTickThread = true;
        Run(mod, mod.OnLoad);
    }

    public static void Post(object e)
    {
        var handlers =
            from mod in loaded.Values
            from method in mod.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
            let subscribe = method.GetCustomAttribute<SubscribeAttribute>()
            where subscribe != null && method.GetParameters()[0].ParameterType == e.GetType()
            orderby subscribe.Priority descending
            select (mod, method);
        foreach (var (mod, method) in handlers)
            Run(mod, () => method.Invoke(mod, [e]));
    }

    public static void Send(string to, string kind, object payload)
    {
        var message = new Message(running.Context.Info.Id, payload);
        Run(loaded[to], () => loaded[to].Context.Messages[kind](message));
    }

    static void Run(Mod mod, Action action)
    {
        var caller = running;
        running = mod;
        action();
        running = caller;
    }
}
