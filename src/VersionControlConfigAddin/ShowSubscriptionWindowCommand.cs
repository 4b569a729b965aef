using Aveva.ApplicationFramework.Presentation;
using Aveva.Core.Utilities;

namespace VersionControlConfigAddin {
    /// <summary>
    /// Implementation of a Command for the task bar to shwo the team subscription window
    /// </summary>
    public class ShowSubscriptionWindowCommand : Command {

        #region Static Properties

        /// <summary>
        /// Final value to be read only
        /// </summary>
        public static string CommandKey = "Aveva.VersionControlConfigAddin.SubscriptionWindow";

        #endregion

        #region Private Fields

        /// <summary>
        /// Private reference to tbe Resource manager instance
        /// </summary>
        private IResourceManager _resourceManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor wiht explicit reference to the resource manager
        /// </summary>
        /// <param name="resourceManager">Manager that will store our icons for the lexicon application</param>
        public ShowSubscriptionWindowCommand(IResourceManager resourceManager) {
            // The key must match CommandKey because the addin removes and re-adds commands by that
            // key.
            this.Key = ShowSubscriptionWindowCommand.CommandKey;
            _resourceManager = resourceManager;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Create the form and the package the form is to be displayed in on the task bar
        /// </summary>
        public override void Execute() {
            // A new form is built on every execution, so no state carries over between openings.
            VCSubscriptionForm form = new VCSubscriptionForm();
            form.InitialiseVCSubscription(_resourceManager);
            // If initialisation failed the form is disposed without being shown, and the user is
            // pointed at the project administration data and the shared services instead.
            if(form.ErrorOnInitialisation) {
                form.DisplayErrorMessage("Failed To Load - please check project data in Administration and the Shared Services.");
                form.Dispose();
            } else {
               // Shown modally, so the command returns only once the form is closed.
               form.ShowDialog();
            }
        }

        #endregion

    }
}
