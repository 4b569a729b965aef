/*
 * Reads, creates and clears team view subscriptions through the ServiceCommunication instance that
 * GetInstance returns. Reading turns the service's team key to reference strings map into team key
 * to project DbView lists. Creating and clearing also update each team's local committed state,
 * but only after the service reports success. Dispose disposes that shared service instance.
 */
using Aveva.Core.Database.View;
using System;
using System.Collections.Generic;

namespace VersionControlConfigAddin
{
    public class SubscriptionData
    {
        #region public methods
        /// <summary>
        /// Get all existing subscriptions
        /// </summary>
        /// <param name="teamDBViewSub">out parameter of a [Team Ref -> List of subscribed Db Views]</param>
        /// <returns></returns>
        public static bool GetAllExistingSubscriptions(out Dictionary<string, List<DbView>> teamDBViewSub)
        {
            // Null is left in place when the service call fails, so callers get null together with
            // false.
            teamDBViewSub = null;
            Dictionary<String, List<String>> dictCommittedRefLists = null;
            if(ServiceCommunication.GetInstance().GetAllExistingSubscriptions(out dictCommittedRefLists))
            {
                teamDBViewSub = new Dictionary<string, List<DbView>>();
                // An empty service result returns an empty dictionary and true without loading the
                // project views.
                if(dictCommittedRefLists.Count == 0)
                {
                    return true;
                }
                var projectDbCollection = new DbViewsModel();
                ExtBindingList<DbView> projectDbViews = projectDbCollection.PrjDefinitionSet.DbViews;
                foreach(var item in dictCommittedRefLists)
                {
                    var listDbViews = new List<DbView>();
                    // Each reference is compared by exact string equality against every project
                    // view. References with no matching view are dropped, and a reference listed
                    // twice adds its view twice. For example, a team with references r1 and r9,
                    // where only r1 exists in the project, maps to a one-view list.
                    foreach(string refNumber in item.Value)
                    {
                        foreach(DbView dbView in projectDbViews)
                        {
                            if(string.Equals(refNumber, dbView.REF))
                            {
                                listDbViews.Add(dbView);
                            }
                        }
                    }
                    teamDBViewSub.Add(item.Key, listDbViews);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates the view subscriptions of the given teams on the service
        /// </summary>
        /// <param name="subTeams">Teams whose subscriptions are to be created</param>
        /// <param name="subscriptionFailedList">Team names and messages of the subscriptions that failed</param>
        /// <returns></returns>
        public bool CreateTeamViewSubscription(System.Collections.Generic.List<ProjectTeamModel> subTeams, out List<Tuple<string, string>> subscriptionFailedList)
        {
            // A failure does not stop the loop. With three teams where only the second fails, the
            // first and third are marked committed, the failure list holds one entry, and the
            // result is false. An empty team list returns true.
            bool result = true;
            string strOutPutMessage = null;
            subscriptionFailedList = new List<Tuple<string, string>>();
            foreach(var subTeam in subTeams)
            {
                if(ServiceCommunication.GetInstance().CreateTeamViewSubscription(subTeam, out strOutPutMessage))
                {
                    subTeam.TeamChangesCommitted();
                }
                else
                {
                    // The message recorded is the one set by this team's failed call, since the
                    // variable is reused across iterations.
                    subscriptionFailedList.Add(new Tuple<string, string>(subTeam.TeamName, strOutPutMessage));
                    result = false;
                }
            }
            return result;
        }



        /// <summary>
        /// Clear all the subscription for the specific team
        /// </summary>
        /// <param name="teamToRemoveSubscriptionsFor">Team to Clear subscriptions for</param>
        /// <returns></returns>
        public bool RemoveTeamSubscriptions(ProjectTeamModel teamToRemoveSubscriptionsFor)
        {
            // Any exception becomes false, and the local committed references are cleared only
            // after the service reports success.
            try
            {
                if(ServiceCommunication.GetInstance().ClearTeamSubscriptions(teamToRemoveSubscriptionsFor))
                {
                    teamToRemoveSubscriptionsFor.RefNumOfCommittedViews.Clear();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Dispose methods
        public void Dispose()
        {
            ServiceCommunication.GetInstance().Dispose();
        }
        #endregion
    }
}
