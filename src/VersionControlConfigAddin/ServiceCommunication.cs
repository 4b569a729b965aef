/*
 * Talks to the shared subscription service on behalf of project teams: it reads existing
 * subscriptions into a team-to-views map, clears one team's or every team's view subscriptions,
 * and creates a team's subscriptions from the attribute columns of its views. Creating runs two
 * threads in lockstep: the calling thread builds one view's subscription list at a time into a
 * single shared field, and a COMMIT_TO_SERVICES thread sends each list to the service before the
 * next is built. lockReadWrite, canCommitSharedDataFlag and SuccessCommittingLast coordinate that
 * handoff, so both loops must walk the same SubscribedViews list. Callers reach it through a
 * lazily created static instance.
 */
using System;
using System.Collections.Generic;

// AVEVA.SharedServices.Client.dll reference
using AVEVA.SharedServices.Client;
// AVEVA.SharedServices.Data.dll Reference
using AVEVA.SharedServices.Data.Notifications;
using System.Threading;
// Need Database Dll for accessing info stored in DB
using Aveva.Core.Database;

namespace VersionControlConfigAddin
{
    public class ServiceCommunication
    {
        #region - Singleton Implementation -
        private static object lockObject = new object();
        private static ServiceCommunication _instance = null;

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each creating one.
        /// </summary>
        public static ServiceCommunication GetInstance()
        {
            if (_instance == null)
                lock (lockObject)
                    if (_instance == null)
                    {
                        _instance = new ServiceCommunication();
                    }
            return _instance;
        }
        #endregion

        /// <summary>
        /// The constructor is public, so instances other than the one GetInstance hands out can
        /// still be made.
        /// </summary>
        public ServiceCommunication() { }

        //Dictionary<Teams, List<ViewByRef>>
        public bool GetAllExistingSubscriptions(out Dictionary<string, List<string>> teamViewDictionary)
        {
            // The map is created before the try, so the out value is never null, even when the
            // method returns false with only part of the subscriptions added.
            teamViewDictionary = new Dictionary<string, List<string>>();


            try
            {
                //Get all of the team subscriptions services 
                List<AvailableSubscriptions> subscriptionsList = ServiceSideCommunication.GetInstance().GetSubscriptions(Project.CurrentProject.Aduuid);


                // Each subscription's Target is taken as the team and its Handle as a view
                // reference, and a view is added once per team: subscriptions (A, v1), (A, v1),
                // (B, v2) give A -> [v1] and B -> [v2]. A Target that is not a string becomes
                // null, ContainsKey throws, and the method returns false.
                foreach (AvailableSubscriptions subscription in subscriptionsList)
                {
                    string views = subscription.Handle as string;
                    string team = subscription.Target as string;
                    //1) add to dictionary - eg. Team == key, views == value in a list (as the value)
                    // 2) IMPORTANT - need to ensure that if there is a key (team) already that this method adds the value (views) to the relating key (team)!!!!

                    if (teamViewDictionary.ContainsKey(team))
                    {
                        if (!teamViewDictionary[team].Contains(views))
                        {
                            teamViewDictionary[team].Add(views);
                        }
                    }
                    else
                    {
                        List<string> newNames = new List<string>();
                        newNames.Add(views);
                        teamViewDictionary.Add(team, newNames);
                    }
                }
                //return true on success
                return true;
            }
            catch
            {
            }
            //return false if it fails
            return false;
        }

        /// <summary>
        /// Create a subscription for team that includes all of its subscribed views
        /// </summary>
        public bool CreateTeamViewSubscription(ProjectTeamModel team, out string errorMessage)
        {

            // Returns false with errorMessage still null for a null team, a null view list or a
            // failed clear; an empty view list is handled by clearing alone.
            Thread commsThread;
            errorMessage = null;
            try
            {
                if (team != null)
                {
                    if (team.SubscribedViews != null && team.SubscribedViews.Count > 0)
                    {
                        // The team's committed views are cleared first, so those it no longer has do
                        // not stay on the service.
                        if (!ClearTeamSubscriptions(team)) { return false; }
                        // The commit thread runs CommitAllViewSubscriptionData and leaves its
                        // result in SuccessfullyCommittedAllViews, which is read only after Join.
                        commsThread = new Thread(delegate()
                        {
                            SuccessfullyCommittedAllViews = CommitAllViewSubscriptionData(team);
                        });
                        commsThread.Name = "COMMIT_TO_SERVICES";
                        try
                        {
                            // Set before the thread starts so the first handoff is not turned away
                            // by a false left over from an earlier run.
                            SuccessCommittingLast = true;
                            commsThread.Start();
                            // The producer's return value is not checked: it returns false only
                            // after a commit has failed, which the commit thread already reports
                            // in SuccessfullyCommittedAllViews.
                            GenerateAllViewsSubscriptionData(team);
                            // Wait for all of the comms to start to die down
                            commsThread.Join();
                            return SuccessfullyCommittedAllViews;
                        }
                        catch (Exception ex)
                        {
                            errorMessage = ex.Message;
                            // Hands the waiting commit thread nothing to commit, so it stops, then
                            // waits for it.
                            lock (lockReadWrite)
                            {
                                SharedSubscriptions = null;
                                canCommitSharedDataFlag = true;
                                Monitor.Pulse(lockReadWrite);
                            }
                            commsThread.Join();
                        }
                        return false;
                    }
                    else if (team.SubscribedViews != null && team.SubscribedViews.Count == 0)
                    {
                        // Just clear that team subscription
                        return ClearTeamSubscriptions(team);

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the clear, or from outside the inner try, land here with their
                // message kept for the caller.
                errorMessage = ex.Message;
            }
            return false;
        }

        #region - vars/properties -
        private bool m_SuccessfullyCommittedAllViews;

        private bool SuccessfullyCommittedAllViews
        {
            get { return m_SuccessfullyCommittedAllViews; }
            set { m_SuccessfullyCommittedAllViews = value; }
        }

        /// <summary>
        /// Result of the latest commit; the producer checks it before and after waiting and stops
        /// building lists once it is false.
        /// </summary>
        private bool m_SuccessCommittingLast;

        private bool SuccessCommittingLast
        {
            get { return m_SuccessCommittingLast; }
            set { m_SuccessCommittingLast = value; }
        }        
        #endregion


        #region - Calls that Create Subscription -
         //Parent Committing Sub..
        private bool CommitAllViewSubscriptionData(ProjectTeamModel team)
        {
            // One commit per subscribed view, matching the producer's one handoff per view; the
            // first failed commit ends the loop and makes the whole result false.
            foreach (DbViewModel view in team.SubscribedViews)
            {
                if (!ReadSharedAndCommitToSharedService()) { return false; }               
            }

            return true;            
        }

        //Critical Section that needs to block
        private object lockReadWrite = new object();
        /// <summary>
        /// Consumer half of the handoff: if no built list is waiting, the thread waits for the
        /// producer's pulse, then commits SharedSubscriptions, clears the flag and pulses the
        /// producer to build the next list.
        /// </summary>
        private bool ReadSharedAndCommitToSharedService()
        {
            bool success = false;
            lock (lockReadWrite)
            {
                if (!canCommitSharedDataFlag)
                {
                    try
                    {
                        Monitor.Wait(lockReadWrite);
                    }
                    catch { }
                }

                success = CommitSubscriptionDataToService(SharedSubscriptions);
                // Recorded inside the lock so the producer sees it as soon as it wakes.
                SuccessCommittingLast = success;

                // Signal so that other thread starts executing
                canCommitSharedDataFlag = false;
                Monitor.Pulse(lockReadWrite);

            }

            return success;
        }

        private bool CommitSubscriptionDataToService(List<SubscriptionTopic> viewsSubList)
        {
            // A null or empty list is not sent and counts as a failure, so a view whose columns
            // yield no topics makes the whole create return false.
            if (viewsSubList != null && viewsSubList.Count > 0)
                return ServiceSideCommunication.GetInstance().CreateSubscriptions(viewsSubList);
            return false;
        }

        #endregion

        #region - Shared Data handling -
        /// <summary>
        /// Guards only the field; the handoff order comes from lockReadWrite, under which every
        /// read and write of SharedSubscriptions in the create path happens.
        /// </summary>
        private object lockShared = new object();

        /// <summary>
        /// Single Shared piece of Data!
        /// </summary>
        List<SubscriptionTopic> m_SharedSubscriptions;

        private List<SubscriptionTopic> SharedSubscriptions
        {
            get
            {
                lock (lockShared)
                {
                    return m_SharedSubscriptions;
                }
            }
            set
            {
                lock (lockShared)
                {
                    m_SharedSubscriptions = value;
                }
            }
        }
        #endregion

        #region - Calls to Init Shared Data -
        /// <summary>
        /// True while a built list waits to be committed, false once it has been taken; it defaults
        /// to false, so the commit thread's first call waits for the first list.
        /// </summary>
        private bool canCommitSharedDataFlag { get; set; }

        /// <summary>
        /// Builds and hands over one list per subscribed view in order, and returns false as soon
        /// as a handoff is refused because the last commit failed.
        /// </summary>
        private bool GenerateAllViewsSubscriptionData(ProjectTeamModel team)
        {
            foreach (DbViewModel view in team.SubscribedViews)
            {
               if (!GenerateAndShareViewSubscriptionData(view, team)) { return false; }

            }

            return true;
        }
        private bool GenerateAndShareViewSubscriptionData(DbViewModel subView, ProjectTeamModel team)
        {
            lock (lockReadWrite)
            {
                // If the previous commit failed, nothing more is built and the caller gets false.
                if (SuccessCommittingLast)
                {
                    // Wait while shared data has not been committed yet
                    if (canCommitSharedDataFlag)
                    {
                        try
                        {
                            // Waits while the previous list has not yet been taken by the commit
                            // thread.
                            Monitor.Wait(lockReadWrite);
                        }
                        catch { }
                    }
                    // Checked again after waking, because the commit that just finished may have
                    // failed.
                    if (SuccessCommittingLast)
                    {
                        // Using a shared resource
                        SharedSubscriptions = GenerateViewSubscriptionData(subView, team);

                        // Signal so that other thread starts executing
                        canCommitSharedDataFlag = true;
                        Monitor.Pulse(lockReadWrite);
                    }
                }
                else
                {
                    // Exit because there was a failure in committing the last list
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region - Executed Once for each View -
        /// <summary>
        /// Example: two attribute columns sourced from the view, with an ELEL of two element types,
        /// add four topics, each pairing an element type name with that column attribute's hash
        /// value.
        /// </summary>
        private List<SubscriptionTopic> GenerateViewSubscriptionData(DbViewModel subView, ProjectTeamModel team)
        {
            // One Team per Client
            string teamName = team.TeamName;

            List<SubscriptionTopic> viewsSubList = new List<SubscriptionTopic>();
            List<TopicDetails> topicsList = new List<TopicDetails>();


            //  Read the view definition
            var cols = subView.DbViewRepresented.Columns;

            foreach (Aveva.Core.Database.View.IColumn iColObj in cols)
            {
                // Only attribute columns with a source element and an attribute contribute; other
                // column kinds are skipped.
                if (iColObj is Aveva.Core.Database.View.AttributeColumn)
                {
                    Aveva.Core.Database.View.AttributeColumn listColObj = iColObj as Aveva.Core.Database.View.AttributeColumn;
                    if (listColObj != null && iColObj.SourceElement() != null)
                    {
                        if (listColObj.ATTRIBUTE != null)
                        {
                            // The attribute is identified by its hash value in text form, which
                            // becomes the second part of each topic.
                            string attrHvalue = listColObj.ATTRIBUTE.HashValue.ToString();
                            if (!String.IsNullOrEmpty(attrHvalue))
                            {
                                if (listColObj.SourceElement().TYPE == Aveva.Core.Database.DbElementTypeInstance.DBVW)
                                {
                                    // A column sourced from the view itself yields one topic per
                                    // element type in the view's ELEL.
                                    Aveva.Core.Database.DbElementType[] dbviewElements = subView.DbViewRepresented.ELEL;		// Get the Element list
                                    foreach (Aveva.Core.Database.DbElementType ele in dbviewElements)
                                    {
                                        string type = ele.Name;
                                        topicsList.Add(TopicDetails.CreateTopic<string, string>(type, attrHvalue));
                                    }
                                }
                                else if (listColObj.SourceElement().TYPE == Aveva.Core.Database.DbElementTypeInstance.SRCELEMENT)
                                {
                                    // A column sourced from an expression yields one topic only
                                    // when a type can be read from the expression text; otherwise
                                    // the column adds nothing.
                                    string expressionSrc = listColObj.SourceElement().EXPRESSION;
                                    string type;
                                    if (GetTypeFromExpression(expressionSrc, out type))
                                    {
                                        topicsList.Add(TopicDetails.CreateTopic<string, string>(type, attrHvalue));
                                    }

                                }

                            }
                        }
                    }
                }
            }
            // For Each view
            // Topics = one Subscription
            //        = Multiple Subscriptions
            if (topicsList.Count > 0)
            {
                // All topics of the view go into one subscription for the team name and view
                // reference; with no topics the returned list is empty.
                viewsSubList.Add(SubscriptionTopic.CreateSubscriptions<List<TopicDetails>, string, string>(topicsList, teamName, subView.DbViewREF));
            }

            return viewsSubList;
        }

        private bool GetTypeFromExpression(string expression, out string type)
        {
            type = null;
            try
            {
                // Get type from an expression.
                // Might not match all expression as user can write expressions in multiple ways.
                if (!String.IsNullOrEmpty(expression))
                {
                    // Captures the text after TYPENAME and any whitespace, up to the next comma,
                    // space or closing parenthesis, ignoring case; for "TYPENAME ABC)" the type is
                    // "ABC", and only the first match is used.
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("TYPENAME\\s*([^, \\)]+)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    System.Text.RegularExpressions.Match match = regex.Match(expression);
                    if (match.Success)
                    {
                        type = match.Groups[1].Captures[0].Value;
                        return true;
                    }
                }
            }
            catch { }

            // An empty expression, no match or a regex exception all give false with type null.
            return false;
        }
        #endregion

        
       #region - Clear Subscription by Team -
        /// <summary>
        /// Sends one CreateSubscriptions call holding an empty-topic subscription for each
        /// committed view reference of the team. Returns true without a call when the team has no
        /// committed views, and false for a null team, an empty reference list or any exception.
        /// </summary>
        public bool ClearTeamSubscriptions(ProjectTeamModel teamToClearSubscriptions)
        {
            try
            {
                if (teamToClearSubscriptions != null)
                {
                    string teamName = teamToClearSubscriptions.TeamName;
                    List<SubscriptionTopic> viewsSubList2Clear = new List<SubscriptionTopic>();

                    // Only if Team was committed
                    if (teamToClearSubscriptions.TeamHasCommittedViews)
                    {
                        List<TopicDetails> subscribedTopics;

                        foreach (string viewREF in teamToClearSubscriptions.RefNumOfCommittedViews)
                        {
                            subscribedTopics = new List<TopicDetails>();
                            viewsSubList2Clear.Add(SubscriptionTopic.CreateSubscriptions<List<TopicDetails>, string, string>(subscribedTopics, teamName, viewREF));
                        }
                        if (viewsSubList2Clear.Count > 0)
                            return ServiceSideCommunication.GetInstance().CreateSubscriptions(viewsSubList2Clear);

                    }
                    else
                    {
                        // nothing to do as no subscriptions for team existed
                        return true;
                    }
                }

            }
            catch
            {
                return false;
            }
            return false;
        }
        #endregion
        #region - Clear Subscriptions -
        /// <summary>
        /// During Tear Down or at the Start
        /// Clear All Team and their views
        /// </summary>
        public bool DeleteAllExistingSubscriptions()
        {
            // This walks each team's current SubscribedViews, not its committed views, and sends
            // every empty-topic subscription in one call; with no views at all it returns true
            // without calling the service.
            try
            {
                List<SubscriptionTopic> viewsSubList2Clear = new List<SubscriptionTopic>();

                foreach (ProjectTeamModel team in ProjectTeamsModel.GetInstance().AllModelProjectTeams)
                {
                    string teamName = team.TeamName;

                    foreach (DbViewModel view in team.SubscribedViews)
                    {
                        List<TopicDetails> subscribedTopics = new List<TopicDetails>();

                        viewsSubList2Clear.Add(SubscriptionTopic.CreateSubscriptions<List<TopicDetails>, string, string>(subscribedTopics, teamName, view.DbViewREF));
                    }
                }
                if (viewsSubList2Clear.Count > 0)
                    return ServiceSideCommunication.GetInstance().CreateSubscriptions(viewsSubList2Clear);
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Only drops the static reference, so the next GetInstance creates a fresh instance.
        /// </summary>
        public void Dispose()
        {
            if (_instance != null)
            {
                _instance = null;
            }
        }

    }
}
