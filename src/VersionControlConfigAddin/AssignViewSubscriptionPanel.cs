/*
 * Shows two lists for one subscription owner: on the left, the views in the owner's Subscribed
 * collection; on the right, the project views that match the chosen DbType filter and are not yet
 * subscribed. Two buttons move the selected views between the lists. The filter name goes to
 * DbViewsModel, which returns the REF strings of matching views. These are mapped back to the
 * project views passed in, sorted by name and cached in m_AllViewsMatchingCurrentFilter, and the
 * right-hand BindingList is rebuilt from that cache minus the subscribed views. Button enablement
 * is recomputed from the list counts after changes, LockControl and UnlockControls freeze and
 * restore the editing controls, and UpdateSubscriptionList switches to another owner.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.ComponentModel;
using Aveva.ApplicationFramework.Presentation;

namespace VersionControlConfigAddin
{
    public partial class AssignViewSubscriptionPanel : UserControl
    {
        /// <summary>
        /// Supplies the filter names and, for a given filter, the REFs of matching views. It also
        /// remembers the last DbType it applied, so an unchanged filter is not rebuilt unless
        /// forced.
        /// </summary>
        DbViewsModel dbViewFilters;
        private List<string> m_allFilters;
        /// <summary>
        /// Bound once to UnsubscribedViewsListBox and afterwards only cleared and refilled, so the
        /// list box follows it without rebinding. Its Contains and Remove go through
        /// DbViewViewModel.Equals, so any wrapper with the same REF counts as the same view.
        /// </summary>
        private BindingList<DbViewViewModel> m_DisplayedUnsubscribedViews;
        private ISubscriptionOwnerVM m_SubscriptionOwner;        
        /// <summary>
        /// A private copy made with ToList. The REFs returned by the filter are resolved back to
        /// view objects from this pool.
        /// </summary>
        private List<DbViewViewModel> m_AllProjectViews { get; set; }

        public AssignViewSubscriptionPanel(ISubscriptionOwnerVM subscriptionOwnerVM, DbViewsModel viewFilters, IEnumerable<DbViewViewModel> projectViews)
        {
            InitializeComponent();
            m_SubscriptionOwner = subscriptionOwnerVM;
            m_AllProjectViews = projectViews.ToList();
            dbViewFilters = viewFilters;
            m_allFilters = dbViewFilters.GetDbTypeFilterList();
            // GetDbTypeFilterList always puts "all" first, so the panel starts unfiltered.
            m_SelectedDBFilterName = m_allFilters[0];
            ViewsFilterComboBox.DataSource =m_allFilters;
            m_DisplayedUnsubscribedViews = new BindingList<DbViewViewModel>();
            // Forced because a new DbViewsModel already holds the default DbType, which is what
            // "all" maps to. Unforced, it would report no change and return no REFs, leaving the
            // list empty.
            GenerateUnsubscribedViewsForAppliedFilter(true);            
            UnsubscribedViewsListBox.DataSource = m_DisplayedUnsubscribedViews;
            SubscribedViewsListBox.DataSource = m_SubscriptionOwner.Subscribed;

            UnsubscribedViewsListBox.SelectedValueChanged += new EventHandler(UnsubscribedViews_SelectedValueChanged);
            SubscribedViewsListBox.SelectedValueChanged += new EventHandler(SubscribedViewsListBox_SelectedValueChanged);
            SubscribeViewToTeamButton.EnabledChanged += new EventHandler(SubscribeViewToTeamButton_EnabledChanged);
            UnsubscribeViewFromTeamButton.EnabledChanged += new EventHandler(UnsubscribeViewFromTeamButton_EnabledChanged);
            // Attached only after the combo's DataSource and the initial list are in place, so the
            // handler never runs against a half-built panel.
            ViewsFilterComboBox.SelectedValueChanged += new EventHandler(ViewsFilterComboBox_SelectedValueChanged);
            ControlLocked=false;
        }        

        private void SubscribeViewToTeamButton_EnabledChanged(object sender, EventArgs e)
        {
        }

        private void UnsubscribeViewFromTeamButton_EnabledChanged(object sender, EventArgs e)
        {
        }        

        private bool m_ControlLocked;
        public bool ControlLocked
        {
            get { return m_ControlLocked; }
            private set { m_ControlLocked = value; }
        }        

        /// <summary>
        /// Disables the filter, the unsubscribed list and both buttons, but leaves the subscribed
        /// list usable. The flag makes repeated calls do nothing.
        /// </summary>
        public void LockControl()
        {
            if (!ControlLocked)
            {
                UnsubscribedViewsListBox.Enabled = false;
                ViewsFilterComboBox.Enabled = false;
                if (SubscribeViewToTeamButton.Enabled)
                {
                    SubscribeViewToTeamButton.Enabled = false;
                }
                if (UnsubscribeViewFromTeamButton.Enabled)
                {
                    UnsubscribeViewFromTeamButton.Enabled = false;
                }
                ControlLocked = true;
            }
        }

        /// <summary>
        /// The buttons are not restored to their earlier state; they are recomputed from the
        /// current list counts.
        /// </summary>
        public void UnlockControls()
        {
            if (ControlLocked)
            {
                UnsubscribedViewsListBox.Enabled = true;
                ViewsFilterComboBox.Enabled = true;
                ResetAllowedUseOfAssignButtons();
                ControlLocked = false;
            }
        }
        private void ViewsFilterComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            try
            {
                // Only the filter name changes here. Regeneration is not forced, so reselecting
                // the filter already applied leaves the lists untouched.
                m_SelectedDBFilterName = (string)(sender as ComboBox).SelectedItem;
                GenerateUnsubscribedViewsForAppliedFilter(false);              
            }
            catch (Exception except)
            {
                MessageBoxEx.Show(except.Message,true);
            }
        }

        private string m_SelectedDBFilterName;

        private List<DbViewViewModel> m_AllViewsMatchingCurrentFilter { get; set; }        
        /// <summary>
        /// Returns false only when an exception was shown to the user. When the filter reports no
        /// change, the cached matches and the displayed list stay as they were and only the buttons
        /// are refreshed.
        /// </summary>
        private bool GenerateUnsubscribedViewsForAppliedFilter(bool reapplyFilter)
        {
            try
            {
                List<DbViewViewModel> result;
                if (AllViewsMatchingAppliedFilter(reapplyFilter, out result))
                {
                    if (result != null)
                    {
                        m_AllViewsMatchingCurrentFilter = result;
                        // Cleared and refilled rather than replaced, so the list box binding stays
                        // attached to the same instance.
                        m_DisplayedUnsubscribedViews.Clear();
                        // filter by selected filter and project subscription
                        if (m_SubscriptionOwner != null)
                        {
                            foreach (DbViewViewModel item in result)
                            {
                                // Views the owner already subscribes to are left out, so a
                                // subscribed view is not offered again.
                                if (!m_SubscriptionOwner.Subscribed.Contains(item))
                                {
                                    m_DisplayedUnsubscribedViews.Add(item);
                                }
                            }
                        }
                        else if (m_SubscriptionOwner == null)
                        {
                            // filter by selected filter and with no project subscription
                            foreach (DbViewViewModel item in result)
                            {
                                m_DisplayedUnsubscribedViews.Add(item);
                            }
                        }
                    }
                }
                // While locked the buttons stay disabled; UnlockControls resets them.
                if (m_DisplayedUnsubscribedViews != null && !ControlLocked)
                {
                    ResetAllowedUseOfAssignButtons();
                }
               
                return true;
            }
            catch (Exception except)
            {
                MessageBoxEx.Show(except.Message,true);
                return false;
            }
        }

        /// <summary>
        /// Returns true with a sorted list only when DbViewsModel actually rebuilt its REF list. An
        /// unchanged filter, an empty filter name or any exception gives false with a null list,
        /// which the caller treats as "keep the current display".
        /// </summary>
        private bool AllViewsMatchingAppliedFilter(bool reapplyFilterifSame, out List<DbViewViewModel> alphabeticalMatchingFilteredViews)
        {
            alphabeticalMatchingFilteredViews = null;
            List<DbViewViewModel> filteredViews = null;
            try
            {
                List<string> filterMatchingDbViewsRefNo;
                bool applieFilterNameChanged;
                if (dbViewFilters.GetFilteredDbViewsListForType(m_SelectedDBFilterName, reapplyFilterifSame, out filterMatchingDbViewsRefNo, out applieFilterNameChanged))
                {
                    if (applieFilterNameChanged)
                    {
                        filteredViews = new List<DbViewViewModel>();
                        foreach (string refNo in filterMatchingDbViewsRefNo)
                        {
                            foreach (var view in m_AllProjectViews)
                            {
                                // refNo is typed string, so this binds to the Equals(string)
                                // overload, which compares against DbViewREF. Example: REFs [r2,
                                // r1] with project views A(r1), B(r2), C(r3) give [B, A] before
                                // sorting. C is dropped, and a REF with no matching project view
                                // adds nothing.
                                if (view.Equals(refNo))
                                {
                                    filteredViews.Add(view);
                                }
                            }
                        }
                        // Sorted by display name, so the order no longer follows the REF order
                        // returned by the filter.
                        alphabeticalMatchingFilteredViews =filteredViews.OrderBy(T => T.SubsciberName).ToList();                
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }

        }

        private void SubscribeViewToTeamButton_Click(object sender, EventArgs e)
        {           
            // The selected items are copied first because each subscription removes its item from
            // the bound list, which would change SelectedItems while it is being iterated.
            DbViewViewModel[] viewsToSubscribe = new DbViewViewModel[UnsubscribedViewsListBox.SelectedItems.Count];
            UnsubscribedViewsListBox.SelectedItems.CopyTo(viewsToSubscribe, 0);
            foreach (DbViewViewModel viewToSubscribe in viewsToSubscribe)
            {
                addViewToTeamSubscriptionList(viewToSubscribe);
            }
        }
        /// <summary>
        /// Acts only on views currently shown as unsubscribed and returns false otherwise, so a
        /// view that is already subscribed or hidden by the filter is not added twice.
        /// </summary>
        public bool addViewToTeamSubscriptionList(DbViewViewModel _newViewToAdd)
        {
            if (m_DisplayedUnsubscribedViews.Contains(_newViewToAdd))
            {
                m_DisplayedUnsubscribedViews.Remove(_newViewToAdd);
                // The subscribe button is enabled only with an owner, so m_SubscriptionOwner is set.
                m_SubscriptionOwner.Subscribed.Add(_newViewToAdd);
                ResetAllowedUseOfAssignButtons();
                return true;
            }
            return false;
        }

        private void UnsubscribeViewFromTeam_Click(object sender, EventArgs e)
        {
            // Copied before the loop so the removals below do not alter the selection being
            // enumerated.
            DbViewViewModel[] viewsToUnSubscribe = new DbViewViewModel[SubscribedViewsListBox.SelectedItems.Count];
            SubscribedViewsListBox.SelectedItems.CopyTo(viewsToUnSubscribe, 0);
            foreach (DbViewViewModel viewToUnsubscribe in viewsToUnSubscribe)
            {
                removeViewFromTeamSubscriptionList(viewToUnsubscribe);
            }
        }
        /// <summary>
        /// The view returns to the right-hand list only if it matches the filter now applied. It is
        /// appended at the end rather than in name order. A view outside the current filter
        /// reappears only when a later regeneration includes it.
        /// </summary>
        public bool removeViewFromTeamSubscriptionList(DbViewViewModel _viewToRemove)
        {
            if (m_SubscriptionOwner.Subscribed.Contains(_viewToRemove))
            {
                m_SubscriptionOwner.Subscribed.Remove(_viewToRemove);
                //if it is in our global all views list
                // and not in the currently displayed available list
                if (m_AllViewsMatchingCurrentFilter.Contains(_viewToRemove) && !m_DisplayedUnsubscribedViews.Contains(_viewToRemove))
                {
                    m_DisplayedUnsubscribedViews.Add(_viewToRemove);
                }
                ResetAllowedUseOfAssignButtons();
                return true;
            }
            return false;
        }
        private void ResetAllowedUseOfAssignButtons()
        {
           
            // Each button is enabled whenever its source list is non-empty, whatever is selected;
            // subscribing also needs an owner to subscribe to.
            if (m_DisplayedUnsubscribedViews != null)
            {
                SubscribeViewToTeamButton.Enabled = (m_SubscriptionOwner != null && m_DisplayedUnsubscribedViews.Count > 0);                               
            }
            // With no owner, or no Subscribed collection, the unsubscribe button keeps whatever
            // state it had. That is why UpdateSubscriptionList disables it explicitly in the
            // no-owner case.
            if (m_SubscriptionOwner!=null && 
                m_SubscriptionOwner.Subscribed!=null)
            {
                UnsubscribeViewFromTeamButton.Enabled = (m_SubscriptionOwner.Subscribed.Count > 0);
            }
           
        }
               
        private void UnsubscribedViews_SelectedValueChanged(object sender, EventArgs e)
        {
            DbViewViewModel dbView = (sender as ListBox).SelectedItem as DbViewViewModel;
            if (dbView != null)
            {
            }
        }

        private void SubscribedViewsListBox_SelectedValueChanged(object sender, EventArgs e)
        {
            DbViewViewModel dbView = (sender as ListBox).SelectedItem as DbViewViewModel;
            if (dbView != null)
            {
            }
        }

        public string SelectedUnSubscribedView { get; set; }

        /// <summary>
        /// Switches the panel to another owner, or to none when subOwner is null.
        /// </summary>
        public void UpdateSubscriptionList(object sender, ISubscriptionOwnerVM subOwner)
        {
            try
            {
                if (subOwner != null)
                {
                    // The owner is replaced before regenerating because the exclusion of
                    // subscribed views reads m_SubscriptionOwner.
                    m_SubscriptionOwner = subOwner;
                    GenerateUnsubscribedViewsForAppliedFilter(true);
                    if (m_SubscriptionOwner.Subscribed.Count > 0)
                    {
                        // Sorting before rebinding makes the subscribed list show in ascending
                        // name order.
                        m_SubscriptionOwner.Subscribed.Sort(e => e.SubsciberName, ListSortDirection.Ascending);
                    }
                    SubscribedViewsListBox.DataSource = m_SubscriptionOwner.Subscribed;
                    SubscribedViewsListBox.Enabled = true;
                    if (!ControlLocked)
                    {
                        ResetAllowedUseOfAssignButtons();
                    }
                }
                else
                { 
                    
                    // With no owner, the subscribed list is unbound and disabled, and the
                    // unsubscribed list shows every view that matches the filter.
                    SubscribedViewsListBox.DataSource = null;
                    SubscribedViewsListBox.Enabled = false;
                    UnsubscribeViewFromTeamButton.Enabled = false;
                    SubscribeViewToTeamButton.Enabled = false;
                    m_SubscriptionOwner = subOwner;
                    // GenerateUnsubscribedViewsForAppliedFilter calls
                    // ResetAllowedUseOfAssignButtons, which keeps the subscribe button disabled
                    // while there is no owner.
                    GenerateUnsubscribedViewsForAppliedFilter(true);                   
                    return;
                }
                
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(e.Message,true);
            }
            
        }

        /// <summary>
        /// Clears and releases the panel's own lists, then the control itself.
        /// </summary>
        public void Dispose() {
         // This Dispose hides Component.Dispose rather than overriding it, so it runs only when
         // called through an AssignViewSubscriptionPanel reference. Its base.Dispose() call then
         // reaches the designer's Dispose(bool).
         m_SubscriptionOwner = null;
            if (m_AllProjectViews != null)
            {
                // Clears only the panel's own copy made in the constructor, not the caller's
                // sequence.
                m_AllProjectViews.Clear();
                m_AllProjectViews=null;
            }
            if (m_allFilters != null)
            {
                m_allFilters.Clear();
                m_allFilters = null;
            }
            dbViewFilters=null;
            if (m_DisplayedUnsubscribedViews != null)
            {
                // Clearing the bound BindingList also empties the unsubscribed list box.
                m_DisplayedUnsubscribedViews.Clear();
                m_DisplayedUnsubscribedViews = null;
            }
            base.Dispose();
        }               
       
    }
}
