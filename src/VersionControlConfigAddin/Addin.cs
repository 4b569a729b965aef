using System;

using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;

namespace VersionControlConfigAddin {
    /// <summary>
    /// Addin that creates a separate menu item in the Task Bar
    /// that displays a list of all the DbWiews in the Admin Project. The User can then subscribe, or
    /// unsubscribe, teams to/from the avilable Dbviews in the Project
    /// </summary>
    public class Addin :Aveva.ApplicationFramework.IAddinInjected {

        #region Static Properties

        internal const string ApplicationName = "Version Control Configuration";
        internal const string ResourceFile = "AvevaSharedIcons";

        #endregion

        #region Private Fields

        /// <summary>
        /// Application command manager.
        /// </summary>
        private ICommandManager commandManager;

        /// <summary>
        /// Application resource manager.
        /// </summary>
        private IResourceManager resourceManager;

        #endregion

        #region Public Properties

        /// <summary>
        /// Addin description.
        /// </summary>
        public string Description {
            get {
                return Addin.ApplicationName;
            }
        }

        /// <summary>
        /// Addin name.
        /// </summary>
        public string Name {
            get {
                return Addin.ApplicationName;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Deprecated - Start method is called at application startup via dependency injection.
        /// </summary>
        /// <param name="serviceManager">A reference to the service manager.</param>
        public void Start(ServiceManager serviceManager) {
        }



        /// <summary>
        /// Start method is called at application startup.
        /// </summary>
        /// <param name="resolver">A reference to the dependency injection resolver.</param>
        public void Start(IDependencyResolver resolver) {
            try {
            // Resolve explicit addin types and references to needed objects.
            resourceManager = resolver.GetImplementationOf<IResourceManager>();
            commandManager = resolver.GetImplementationOf<ICommandManager>();
            // The shared icon set is loaded only when it is missing, so a second addin using the
            // same resource file does not load it twice.
            if(!resourceManager.ResourceSets.ContainsKey(Addin.ResourceFile))
                resourceManager.LoadResourceFile(Addin.ResourceFile);
            //if the Configuration database has not been created then we should not load the task bar item.

            if(ConfigurationContainer.Exists) {
                this.CreateLexiconCommands();    
            
            }
            else {
                if(commandManager.Commands.ContainsKey(SubscriptionWindowMenuCommand.CommandKey))
                                    commandManager.Commands.Remove(SubscriptionWindowMenuCommand.CommandKey);    
                if(commandManager.Commands.ContainsKey(ShowSubscriptionWindowCommand.CommandKey))
                                commandManager.Commands.Remove(ShowSubscriptionWindowCommand.CommandKey);
            }
            }
            catch(System.Exception ex) {
                // Two messages are sent: a short one to the user as an error, and the full
                // exception type, message and stack trace to the system messages.
                UserMessage um=new UserMessage("Error starting the Version Control Configuration addin. See System messages for details.");
                um.SendAsError();
                um=new UserMessage("Error starting the Version Control Configuration addin: " + ex.GetType().ToString()
                                        +System.Environment.NewLine+ex.Message+System.Environment.NewLine +ex.StackTrace);
                um.SendAsSystem();
            }

                

        }

        /// <summary>
        /// Stop method is called at application shutdown.
        /// </summary>
        public void Stop() {
        }
        #endregion

        #region Private Methods

       
        /// <summary>
        /// Each command is removed before being added, so calling this more than once never leaves
        /// a duplicate key in the command collection.
        /// </summary>
        private void CreateLexiconCommands() {
            if(commandManager.Commands.ContainsKey(SubscriptionWindowMenuCommand.CommandKey))
                commandManager.Commands.Remove(SubscriptionWindowMenuCommand.CommandKey);
            commandManager.Commands.Add(new SubscriptionWindowMenuCommand());

            if(commandManager.Commands.ContainsKey(ShowSubscriptionWindowCommand.CommandKey))
                commandManager.Commands.Remove(ShowSubscriptionWindowCommand.CommandKey);
            // The show command gets the resource manager because the subscription form it opens
            // loads its icons from it.
            commandManager.Commands.Add(new ShowSubscriptionWindowCommand(resourceManager));

        }




        #endregion

       
    }
}
