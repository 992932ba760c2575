/*
 * Registers a greeter carrying this mod's version, answers "echo" messages by sending the payload
 * back to their sender, and logs a startup summary. Methods marked with Subscribe at High priority
 * log each lifecycle event they receive, with the server stopping event also noting whether it
 * arrived on the tick thread.
 */
using System.Linq;
using System.Runtime.Loader;
using System.Text.Json;
using Kiln;
using SampleLib.Api;

namespace SampleLib;

public sealed class SampleLibMod : Mod
{
    public override void OnLoad()
    {
        // The version passed here is the one every later greeting reports.
        Greeters.Register(new Greeter(Context.Info.Version));

        Context.Messages.On("echo", m =>
        {
            Log.Info($"IMC echo from {m.Sender}: {m.Payload}");
            // The reply goes only to the original sender, under "echo-reply", with the payload
            // unchanged.
            Mods.Send(m.Sender, "echo-reply", m.Payload);
        });

        // The record comes from the API assembly, so other mods see the same type.
        string probe = JsonSerializer.Serialize(new EchoRequest("probe", 1));
        // The null-conditional leaves home null when no load context is found, so the log shows an
        // empty name rather than throwing.
        string home = AssemblyLoadContext.GetLoadContext(typeof(Greeters).Assembly)?.Name;
        Log.Info($"sample-lib {Context.Info.Version} up: exports " +
                 $"{string.Join(", ", Context.Info.Exports)} (loaded in {home}); " +
                 $"phase {Lifecycle.Phase}; {probe}");
    }

    [Subscribe(EventPriority.High)]
    void OnModsLoaded(ModsLoadedEvent e) =>
        Log.Info($"lifecycle ModsLoaded: {e.Loaded.Count} loaded " +
                 $"({string.Join(", ", e.Loaded.Select(x => x.Id))}), {e.NotLoaded.Count} not loaded");

    [Subscribe(EventPriority.High)]
    void OnStarting(ServerStartingEvent e) =>
        Log.Info($"lifecycle ServerStarting at step {e.Step}");

    [Subscribe(EventPriority.High)]
    void OnStarted(ServerStartedEvent e) =>
        Log.Info($"lifecycle ServerStarted at step {e.Step} ({e.Source})");

    [Subscribe(EventPriority.High)]
    void OnStopping(ServerStoppingEvent e) =>
        Log.Info($"lifecycle ServerStopping at step {e.Step} ({e.Reason}); " +
                 $"tick thread {Game.IsTickThread}");

    [Subscribe(EventPriority.High)]
    void OnReloaded(ModReloadedEvent e) =>
        Log.Info($"lifecycle ModReloaded {e.Id} {e.Version} ok={e.Ok}"
                 + (e.Cascade.Count > 0 ? " with " + string.Join(", ", e.Cascade) : ""));

    [Subscribe(EventPriority.High)]
    void OnDisabled(ModDisabledEvent e) =>
        Log.Warn($"lifecycle ModDisabled {e.Id} after {e.Faults} faults ({e.Reason}); report {e.CrashReport}");

    public override void OnUnload() => Log.Info("sample-lib unloading");

    // Implemented here, resolved by other mods through the API assembly.
    sealed class Greeter(string version) : IGreeter
    {
        /// <summary>
        /// For example, Greet("bob") with version 1.2 returns "hello bob, from sample-lib 1.2".
        /// </summary>
        public string Greet(string who) => $"hello {who}, from sample-lib {version}";
    }
}
