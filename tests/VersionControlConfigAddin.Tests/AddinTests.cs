using System;
using System.Reflection;
using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using VersionControlConfigAddin;
using Xunit;

public class AddinTests : HostTest
{
    [Fact]
    public void StartLoadsTheIconSetOnceAndRegistersBothCommandsOnAProjectWithAConfigurationContainer()
    {
        ResourceManager resources = new ResourceManager();
        CommandManager commands = null;
        // Both starts share one resource manager, whose LoadResourceFile adds to a dictionary and
        // throws on a name already loaded. A failed start writes its error to the output, so empty
        // output shows that the second start did not load the icon set again.
        string output = Output(() => { StartAddin(resources); commands = StartAddin(resources); });

        Assert.Equal("", output);
        Assert.True(resources.ResourceSets.ContainsKey("AvevaSharedIcons"));
        // Dictionary keys come back in the order they were added as long as nothing is removed, so
        // this also checks that the menu command is registered before the window command.
        Assert.Equal(new[] { SubscriptionWindowMenuCommand.CommandKey, ShowSubscriptionWindowCommand.CommandKey }, commands.Commands.Keys);
        IAddinInjected addin = new Addin();
        Assert.Equal("Version Control Configuration", addin.Name);
        Assert.Equal("Version Control Configuration", addin.Description);
    }

    [Fact]
    public void TheMenuCommandIsSet()
    {
        // The base Command gives None, so Set here comes from the menu command's own GetState.
        Assert.Equal(CommandState.Set, StartAddin().Commands[SubscriptionWindowMenuCommand.CommandKey].GetState(null));
    }

    [Theory]
    [InlineData("WORLD DESIGN /D; ELEMENT ENGCWL /CWL CORCON=/NONE,/C; ELEMENT VERCON /C", true)]
    [InlineData("WORLD DESIGN /D1; ELEMENT EQUI /E; WORLD DESIGN /D2; ELEMENT ENGCWL /CWL CORCON=/E", true)]
    [InlineData("WORLD DESIGN /D; ELEMENT ENGCWL /CWL CORCON=/NONE; ELEMENT VERCON /Tags", true)]
    [InlineData("WORLD DESIGN /D; ELEMENT ENGCWL /CWL CORCON=/NONE; ELEMENT EQUI /Tags", false)]
    [InlineData("WORLD DRAFT /D; ELEMENT ENGCWL /CWL CORCON=/C; ELEMENT VERCON /C", false)]
    public void CommandsFollowTheConfigurationContainer(string project, bool registered)
    {
        OpenProject("PROJECT P; " + project);
        CommandManager commands = new CommandManager();
        // Both commands are added before the start, so the test sees whether Start leaves them in
        // place or removes them. The rows differ in the world's database type, whether CORCON
        // names a valid element, and whether the element named Tags is a VERCON.
        commands.Commands.Add(new SubscriptionWindowMenuCommand());
        commands.Commands.Add(new ShowSubscriptionWindowCommand(null));

        StartAddin(commands: commands);

        Assert.Equal(registered, commands.Commands.ContainsKey(SubscriptionWindowMenuCommand.CommandKey));
        Assert.Equal(registered, commands.Commands.ContainsKey(ShowSubscriptionWindowCommand.CommandKey));
    }

    [Fact]
    public void AFailedStartIsReportedAsAnErrorAndASystemMessage()
    {
        DependencyResolver resolver = new DependencyResolver();
        // Only the command manager is registered, so the resolver gives null for IResourceManager.
        // Start meets a NullReferenceException, which it reports rather than throws, since Output
        // would otherwise let it escape the test.
        resolver.Register<ICommandManager>(new CommandManager());

        string output = Output(() => new Addin().Start(resolver));

        Assert.Contains("(ERROR) Error starting the Version Control Configuration addin. See System messages for details.", output);
        Assert.Contains("(SYSTEM) Error starting the Version Control Configuration addin: System.NullReferenceException" + Environment.NewLine, output);
        Assert.Contains(" at VersionControlConfigAddin.Addin.Start", output);
    }

    [Fact]
    public void TheAssemblyCarriesTheVersionStrings()
    {
        Assembly addin = typeof(Addin).Assembly;
        Assert.Equal(new Version(1, 2, 2, 0), addin.GetName().Version);
        Assert.Equal("1.2.2.21", addin.GetCustomAttribute<AssemblyFileVersionAttribute>().Version);
        Assert.Equal("1.2.2.21[C12221-11]", addin.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
        Assert.Equal("VersionControlConfigAddin", addin.GetCustomAttribute<AssemblyProductAttribute>().Product);
        Assert.Equal("Contoso Software Ltd", addin.GetCustomAttribute<AssemblyCompanyAttribute>().Company);
        Assert.StartsWith("Copyright 2012 to current year.", addin.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright);
        Assert.Equal("Version Control Configuration Addin", addin.GetCustomAttribute<AssemblyDescriptionAttribute>().Description);
        Assert.Equal("Version Control Configuration Addin", addin.GetCustomAttribute<AssemblyTitleAttribute>().Title);
    }
}
