using Aveva.Core.Database.View;
using System;
using System.Collections.Generic;

namespace VersionControlConfigAddin
{
    /// <summary>
    /// Presenter for the WinForm Controller. Contains logic to work 
    /// </summary>
        public class SubscriptionPresenter
    {
        #region private members
        ///<Summary>
        ///Store a reference to the Subscription form so we can call methods on 
        ///the form or its controls
        ///</Summary>
        private VCSubscriptionForm vcSubscriptionForm;

        /// <summary>
        /// Create a new instance of the vod data model
        /// </summary>
        private SubscriptionData subscriptionDataModel;

        /// <summary>
        /// Instance to filter the dbviews for Vod Config and Master points only
        /// </summary>
        private DbViewsModel dbvFilter;

        /// <summary>
        /// Instance to filter the teams for Vc team only
        /// </summary>
        private ProjectTeamsViewModel prjTeamsVM;

        /// <summary>
        /// Instance to filter the teams for Vc team only
        /// </summary>
        private ProjectTeamsModel prjTeamsM;


        /// <summary>
        /// A Boolean flag to determine if there were errors while creating the view
        /// </summary>
        private bool errorCreatingControls;
        #endregion

        public SubscriptionPresenter(VCSubscriptionForm form)
        {
            errorCreatingControls = false;
            vcSubscriptionForm = form;
            subscriptionDataModel = new SubscriptionData();
            // The view is loaded in the constructor, so the form controls are populated as soon as
            // the presenter exists.
            LoadView();
        }

        public void LoadView()
        {
            prjTeamsVM = ProjectTeamsViewModel.GetInstance;
            prjTeamsM = ProjectTeamsModel.GetInstance();
            dbvFilter = new DbViewsModel();
            // The project view set is filtered through the model before being wrapped in view
            // models for display.
            IEnumerable<DbViewModel> filteredDBViewModels = dbvFilter.ResolveDbModelArray(dbvFilter.PrjDefinitionSet.DbViews);
            IEnumerable<DbViewViewModel> dbViewViewModels = ResolveViewModelArray(filteredDBViewModels);
            // The form reports through this value whether loading its controls failed; it is
            // exposed as ErrorCreatingControls.
            errorCreatingControls = vcSubscriptionForm.LoadControls(prjTeamsVM, dbvFilter, dbViewViewModels);
        }

        /// <summary>
        /// iterates through the GridControls getting all the Teams that have been modified
        /// and adds them to a list, and passes out to the SubscriptionData
        /// </summary>
        /// <returns></returns>
        public bool CreateSubscription(out List<Tuple<string, string>> failedSubscriptions)
        {
            List<ProjectTeamModel> teamsModifiedOrRemoved = new List<ProjectTeamModel>();
            foreach(var team in prjTeamsM.AllModelProjectTeams)
            {
                // Only teams with uncommitted view changes are sent, so unchanged teams cause no
                // service calls.
                if(team.UncommittedViewChanges)
                {
                    teamsModifiedOrRemoved.Add(team);
                }
            }

            if(subscriptionDataModel.CreateTeamViewSubscription(teamsModifiedOrRemoved, out failedSubscriptions))
            {
                // The uncommitted flag is cleared only when every team succeeded; any failure
                // leaves it set, which blocks RemoveAllSubscriptionsOnAllTeams.
                prjTeamsVM.ProjectTeamsWithUncommittedChanges = false;
                return true;
            }
            else
            {
                prjTeamsVM.ProjectTeamsWithUncommittedChanges = true;
                return false;
            }

        }
       

        /// <summary>
        /// iterates through all the teams and subscriptions, removing all our commited subscriptions
        /// from the service and resetting the subscription record in the db
        /// </summary>
        /// <returns></returns>
        public bool RemoveAllSubscriptionsOnAllTeams()
        {
            try
            {
                // Removal is refused while changes are still uncommitted, so pending edits are not
                // mixed with a full clear.
                if(!prjTeamsVM.ProjectTeamsWithUncommittedChanges)
                {
                    foreach(ProjectTeamViewModel item in prjTeamsVM.GetProjectTeamsVM)
                    {
                        // Stops at the first team that fails, so teams earlier in the list are
                        // already cleared while later ones keep their subscriptions.
                        if(!item.RemoveAllCommittedSubscriptionsFromService(subscriptionDataModel))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lazy: view models are created only when the form enumerates the sequence, and a new set
        /// is made on each enumeration.
        /// </summary>
        private IEnumerable<DbViewViewModel> ResolveViewModelArray(IEnumerable<DbViewModel> projectDbViews)
        {

            foreach(DbViewModel item in projectDbViews)
            {
                // resolve model into view model and return amended list
                yield return new DbViewViewModel(item);
            }
        }


        /// <summary>
        /// Boolean flag to check if there has been an error loading the control
        /// </summary>
        public bool ErrorCreatingControls
        {
            get
            {
                return errorCreatingControls;
            }

            set
            {
                this.errorCreatingControls = value;
            }
        }

        #region Dispose methods
        public void Dispose()
        {
            if(this.subscriptionDataModel != null)
            {
                // Fields are set to null after disposal so a second Dispose call does nothing.
                subscriptionDataModel.Dispose();
                subscriptionDataModel = null;
            }
            if(this.prjTeamsVM != null)
            {
                prjTeamsVM.Dispose();
                prjTeamsVM = null;
                // The teams model is dropped together with the view model without being disposed
                // itself.
                prjTeamsM = null;
            }
            if(this.dbvFilter != null)
            {
                dbvFilter.Dispose();
                dbvFilter = null;
            }
        }
        #endregion


    }
}
