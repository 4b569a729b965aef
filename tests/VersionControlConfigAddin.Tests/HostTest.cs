using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;
using AVEVA.SharedServices.Client;
using StandInHost;
using VersionControlConfigAddin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets the sample project, an empty subscription store of its own, and message boxes that
/// are answered with Reply and recorded in Shown.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string StorePath = Path.GetTempFileName();
    protected readonly List<string> Shown = new List<string>();
    protected DialogResult Reply = DialogResult.Yes;

    protected HostTest()
    {
        Environment.SetEnvironmentVariable(ServiceSideCommunication.StoreSetting, StorePath);
        MessageBoxEx.Answer = (text, caption) => { Shown.Add(text); return Reply; };
        ProjectFile.Open("Sample.project");
        // Drops the add-in's team models that a test which failed midway may have left behind.
        ProjectTeamsViewModel.GetInstance.Dispose();
    }

    public void Dispose()
    {
        MessageBoxEx.Answer = null;
        File.Delete(StorePath);
    }

    /// <summary>Opens a project written out in the text, its lines split by "; ".</summary>
    protected static void OpenProject(string text)
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text.Replace("; ", "\n"));
        ProjectFile.Open(path);
        File.Delete(path);
    }

    protected string[] Store
    {
        get { return File.ReadAllLines(StorePath).OrderBy(line => line).ToArray(); }
        set { File.WriteAllLines(StorePath, value); }
    }

    /// <summary>A team's stored view references.</summary>
    protected string[] StoredViews(string team)
    {
        return Store.Select(line => line.Split('\t')).Where(line => line[0] == team).Select(line => line[1]).ToArray();
    }

    protected static CommandManager StartAddin(IResourceManager resources = null, CommandManager commands = null)
    {
        commands = commands ?? new CommandManager();
        DependencyResolver resolver = new DependencyResolver();
        resolver.Register<IResourceManager>(resources ?? new ResourceManager());
        resolver.Register<ICommandManager>(commands);
        new Addin().Start(resolver);
        return commands;
    }

    /// <summary>What the host's output shows while the action runs.</summary>
    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// Runs the window command as the host does and drives the window once it shows. A window that the
    /// drive leaves open is closed without saving. Returns whether the window was shown.
    /// </summary>
    protected bool RunWindow(Action<Window> drive)
    {
        Command command = StartAddin().Commands[ShowSubscriptionWindowCommand.CommandKey];
        bool shown = false;
        ExceptionDispatchInfo failure = null;
        EventHandler idle = null;
        idle = (sender, e) =>
        {
            VCSubscriptionForm form = Application.OpenForms.OfType<VCSubscriptionForm>().FirstOrDefault();
            if(form == null || !form.Visible)
                return;
            Application.Idle -= idle;
            shown = true;
            Window window = new Window(form);
            try { drive(window); }
            catch(Exception exception) { failure = ExceptionDispatchInfo.Capture(exception); }
            if(!window.Closed)
            {
                Reply = DialogResult.No;
                form.Close();
            }
        };
        Application.Idle += idle;
        try { command.Execute(); }
        finally { Application.Idle -= idle; }
        if(failure != null)
            failure.Throw();
        return shown;
    }
}

/// <summary>The open Team-View Subscriptions window, its controls found by name.</summary>
public class Window
{
    public const string Teams = "ProjectTeamsListBox", Subscribed = "SubscribedViewsListBox", Available = "UnsubscribedViewsListBox";

    public Window(VCSubscriptionForm form)
    {
        Form = form;
        form.FormClosed += (sender, e) => Closed = true;
    }

    public VCSubscriptionForm Form { get; private set; }

    public bool Closed { get; private set; }

    public T Get<T>(string name) where T : Control
    {
        return (T)Form.Controls.Find(name, true).Single();
    }

    public bool Enabled(string name)
    {
        return Get<Control>(name).Enabled;
    }

    public void Click(string button)
    {
        Get<Button>(button).PerformClick();
    }

    public string[] Items(string listBox)
    {
        ListBox list = Get<ListBox>(listBox);
        return list.Items.Cast<object>().Select(list.GetItemText).ToArray();
    }

    public string[] Selected(string listBox)
    {
        ListBox list = Get<ListBox>(listBox);
        return list.SelectedItems.Cast<object>().Select(list.GetItemText).ToArray();
    }

    public void Select(string listBox, params string[] items)
    {
        ListBox list = Get<ListBox>(listBox);
        list.ClearSelected();
        foreach(string item in items)
            list.SetSelected(Array.IndexOf(Items(listBox), item), true);
    }

    /// <summary>Moves views to the team's subscribed list ("<").</summary>
    public void Subscribe(params string[] views)
    {
        Select(Available, views);
        Click("SubscribeViewToTeamButton");
    }

    /// <summary>Moves views back to the project's list (">").</summary>
    public void Unsubscribe(params string[] views)
    {
        Select(Subscribed, views);
        Click("UnsubscribeViewFromTeamButton");
    }

    /// <summary>Types the text into the team filter and presses Enter.</summary>
    public void FilterTeams(string text)
    {
        TextBox filter = Get<TextBox>("TeamsFilter");
        filter.Text = text;
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(filter, new object[] { new KeyEventArgs(Keys.Return) });
    }
}
