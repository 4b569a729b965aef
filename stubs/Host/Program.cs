// Stand-in for the CAD host's start: opens a project file into the stand-in database, starts the
// add-in as the host does, lists the commands it registered, runs the window command and stops it.
using System;
using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using StandInHost;
using VersionControlConfigAddin;

static class Program
{
    [STAThread]
    static int Main(string[] args)
    {
        if(args.Length != 1)
        {
            Console.Error.WriteLine("usage: Host <project file>");
            return 2;
        }
        ProjectFile.Open(args[0]);
        CommandManager commandManager = new CommandManager();
        DependencyResolver resolver = new DependencyResolver();
        resolver.Register<IResourceManager>(new ResourceManager());
        resolver.Register<ICommandManager>(commandManager);

        IAddinInjected addin = new Addin();
        addin.Start(resolver);
        Console.WriteLine(addin.Name + " started: " + addin.Description);
        foreach(Command command in commandManager.Commands.Values)
            Console.WriteLine(command.Key + " " + command.GetState(null));
        Command windowCommand;
        if(commandManager.Commands.TryGetValue(ShowSubscriptionWindowCommand.CommandKey, out windowCommand))
            windowCommand.Execute();
        else
            Console.WriteLine("The window command is not registered.");
        addin.Stop();
        return 0;
    }
}
