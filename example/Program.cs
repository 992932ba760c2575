/*
 * Loads a client mod and the SampleLib mod, posts a fixed run of lifecycle events, then unloads
 * SampleLib directly. Once mods are loaded, the client greets through the registered greeter and
 * sends an echo request.
 */
using Kiln;
using SampleLib;
using SampleLib.Api;

ModInfo client = new("client", "0.1.0", []), lib = new("sample-lib", "1.2.0", ["SampleLib.Api"]);
var sampleLib = new SampleLibMod();
// Loaded first, so priority alone orders the ModsLoaded lines.
Mods.Load(new Client(), client);
Mods.Load(sampleLib, lib);
Mods.Post(new ModsLoadedEvent([client, lib], []));
Mods.Post(new ServerStartingEvent(1));
Mods.Post(new ServerStartedEvent(2, "console"));
Mods.Post(new ModReloadedEvent("sample-lib", "1.2.1", true, ["client"]));
Mods.Post(new ModDisabledEvent("client", 3, "errors", "crash.txt"));
Mods.Post(new ServerStoppingEvent(4, "shutdown"));
sampleLib.OnUnload();

class Client : Mod
{
    [Subscribe]
    void OnModsLoaded(ModsLoadedEvent e)
    {
        // Resolve gives null until something calls Register, so a greeter must be registered
        // before this event arrives.
        Log.Info(Greeters.Resolve().Greet("client"));
        Context.Messages.On("echo-reply", m => Log.Info($"reply from {m.Sender}: {m.Payload}"));
        Mods.Send("sample-lib", "echo", new EchoRequest("ping", 1));
    }
}
