using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using StandInHost;
using VersionControlConfigAddin;
using Xunit;

public class AddinTests
{
    [Fact]
    public void StartRegistersBothCommandsOnAProjectWithAConfigurationContainer()
    {
        ProjectFile.Open("Sample.project");
        var commands = new CommandManager();
        var resolver = new DependencyResolver();
        resolver.Register<IResourceManager>(new ResourceManager());
        resolver.Register<ICommandManager>(commands);
        new Addin().Start(resolver);
        Assert.True(commands.Commands.ContainsKey(SubscriptionWindowMenuCommand.CommandKey));
        Assert.True(commands.Commands.ContainsKey(ShowSubscriptionWindowCommand.CommandKey));
    }
}
