// Stand-in for the CAD host's add-in framework (Aveva.ApplicationFramework and .Presentation): only the
// members that the add-in calls, plus the host-side classes (resolver, command and resource managers)
// that the stand-in host hands to the add-in. It is not the real framework.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Aveva.ApplicationFramework
{
    /// <summary>What the host calls on an add-in that it loads.</summary>
    public interface IAddinInjected
    {
        string Name { get; }
        string Description { get; }
        void Start(IDependencyResolver resolver);
        void Stop();
    }

    /// <summary>The host's older service locator, handed to the deprecated Start.</summary>
    public class ServiceManager
    {
    }

    public interface IDependencyResolver
    {
        T GetImplementationOf<T>();
    }

    /// <summary>The host's resolver: hands out the implementations registered by the host.</summary>
    public class DependencyResolver : IDependencyResolver
    {
        private readonly Dictionary<Type, object> implementations = new Dictionary<Type, object>();

        public void Register<T>(T implementation)
        {
            implementations[typeof(T)] = implementation;
        }

        public T GetImplementationOf<T>()
        {
            object implementation;
            return implementations.TryGetValue(typeof(T), out implementation) ? (T)implementation : default(T);
        }
    }
}

namespace Aveva.ApplicationFramework.Presentation
{
    public enum CommandState
    {
        None,
        Set
    }

    public class Command
    {
        public string Key { get; set; }

        public virtual void Execute()
        {
        }

        public virtual CommandState GetState(string context)
        {
            return CommandState.None;
        }
    }

    /// <summary>The host's commands by key; adding a key that is already there throws.</summary>
    public class CommandCollection : Dictionary<string, Command>
    {
        public void Add(Command command)
        {
            Add(command.Key, command);
        }
    }

    public interface ICommandManager
    {
        CommandCollection Commands { get; }
    }

    public class CommandManager : ICommandManager
    {
        private readonly CommandCollection commands = new CommandCollection();

        public CommandCollection Commands
        {
            get { return commands; }
        }
    }

    public interface IResourceManager
    {
        /// <summary>Loaded resource sets by name, each with the file it came from.</summary>
        Dictionary<string, string> ResourceSets { get; }
        void LoadResourceFile(string name);
        Icon GetIcon(string iconKey, string resourceSet);
    }

    /// <summary>The host's resource manager. The host's icon files are not here: every icon is a blank placeholder.</summary>
    public class ResourceManager : IResourceManager
    {
        private readonly Dictionary<string, string> resourceSets = new Dictionary<string, string>();

        public Dictionary<string, string> ResourceSets
        {
            get { return resourceSets; }
        }

        public void LoadResourceFile(string name)
        {
            resourceSets.Add(name, name + ".resources");
        }

        public Icon GetIcon(string iconKey, string resourceSet)
        {
            using(Bitmap blank = new Bitmap(16, 16))
            {
                return Icon.FromHandle(blank.GetHicon());
            }
        }
    }

    /// <summary>
    /// The host's message box. It shows a real WinForms message box and returns its answer, unless a
    /// test has set Answer, which then gives the answer (from the text and caption) instead.
    /// </summary>
    public static class MessageBoxEx
    {
        public static Func<string, string, DialogResult> Answer { get; set; }

        public static DialogResult Show(string text, bool isError)
        {
            return Show(null, text, string.Empty, MessageBoxButtons.OK, isError ? MessageBoxIcon.Error : MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if(Answer != null)
                return Answer(text, caption);
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
