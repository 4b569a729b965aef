using Aveva.ApplicationFramework.Presentation;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// Menu-level command registered under its own key; it always reports the Set state.
    /// </summary>
    public class SubscriptionWindowMenuCommand : Command
    {
        #region Static Properties
        /// <summary>
        /// Final value of teh command key to be read only
        /// </summary>
        public static string CommandKey = "Aveva.VersionControlConfigAddin.SubscriptionMenu";
        #endregion

        public SubscriptionWindowMenuCommand()
        {
            this.Key = CommandKey;
        }

        #region Public Methods
        /// <summary>
        /// Excute command on host class
        /// </summary>
        public override void Execute()
        {
            base.Execute();
        }

        /// <summary>
        /// Check if the command is set or not
        /// </summary>
        /// <param name="context">Aveva recommends the use of 'null' for context</param>
        /// <returns></returns>
        public override CommandState GetState(string context)
        {
            // State does not depend on the context, so the command is always shown as set.
            return CommandState.Set;
        }
        #endregion
    }
}
