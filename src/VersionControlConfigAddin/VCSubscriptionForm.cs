/*
 * Hosts the team list (ProjectTeamsPanel) beside the view-subscription editor
 * (AssignViewSubscriptionPanel) and drives saving, discarding and deleting team-view subscriptions
 * through a SubscriptionPresenter. InitialiseVCSubscription must run after construction: it builds
 * the child controls, creates the presenter with this form, and listens to the
 * ProjectTeamsViewModel singleton, whose uncommitted-change event toggles the title's '*', Apply
 * and Delete All. LoadControls places both panels and links team changes in the list to the
 * editor. Cancel and the window's close button ask about unsaved changes through
 * CommitUnSavedChanges. Paths that have already saved or decided detach the closing handler before
 * Close, so the question is not asked twice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Aveva.ApplicationFramework;
using Aveva.ApplicationFramework.Presentation;

using Aveva.Core.Database;
using Aveva.Core.Database.View;
using Aveva.Core.Database.View.UI;
using Aveva.Core.Utilities.Diagnostics;

using Infragistics.Win.Misc;
using AVEVA.SharedServices.Client;

namespace VersionControlConfigAddin
{
    public class VCSubscriptionForm : Form, IDisposable
    {
        private DbViewsModel dbViewsFilter = null;
        private SubscriptionPresenter subscriptionPresenter;
        private bool errorOnInitialisation;
        private ProjectTeamsPanel projectTeamsPanel = null;
        private AssignViewSubscriptionPanel assignViewSubscriptionPanel = null;

        public VCSubscriptionForm()
        {
        }

        /// <summary>
        /// InitializeComponent runs here rather than in the constructor, so the form has no buttons
        /// or containers until this is called; LoadControls depends on FormViewContainer and
        /// ViewSubscriptionsContainer existing. A null resourceManager leaves the default icon.
        /// </summary>
        public void InitialiseVCSubscription(IResourceManager resourceManager)
        {
            InitializeComponent();

            FormBorderStyle = FormBorderStyle.FixedSingle;

            if (resourceManager != null)
            {
                Icon = resourceManager.GetIcon("ID_ICON_AVEVA", "Aveva.Core.Editors");
            }

            this.Text = "Team-View Subscriptions";

            subscriptionPresenter = new SubscriptionPresenter(this);

            // The presenter's ErrorCreatingControls is copied once; later changes to it do not
            // reach ErrorOnInitialisation.
            errorOnInitialisation = subscriptionPresenter.ErrorCreatingControls;

            FormClosing += VCSubscriptionForm_FormClosing;
            FormClosed += VCSubscriptionForm_FormClosed;

            // Apply starts disabled; UIUpdateForCommittedChanges enables it once the view model
            // reports uncommitted changes.
            ApplyButton.Enabled = false;

            ProjectTeamsViewModel.GetInstance.UnCommittedChangeEvent += this.UIUpdateForCommittedChanges;
        }

        /// <summary>
        /// Runs for every close that still has this handler attached, including the title-bar
        /// close. Commit saves first and cancels the close if saving fails. Cancel keeps the form
        /// open. Drop and NoChange let it close.
        /// </summary>
        private void VCSubscriptionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
           UserCancelChoice clickResult = this.CommitUnSavedChanges();

           if (clickResult == UserCancelChoice.Commit)
           {
              if (!this.CreateSubscriptions())
              {
                  // try again to commit before closing
                  DisplayErrorMessage("Error committing subscriptions - outstanding changes to subscriptions may not be saved!");
                  e.Cancel = true;
              }
           }
           else if (clickResult == UserCancelChoice.Cancel)
           {
               e.Cancel = true;
           }
        }

        /// <summary>
        /// True adds '*' to the title, enables Apply and disables Delete All, so all subscriptions
        /// can be deleted only when nothing is pending; false reverses each of these.
        /// </summary>
        private void UIUpdateForCommittedChanges(bool uncommittedChanges)
        {
            if (uncommittedChanges == false)
            {
                this.Text = "Team-View Subscriptions";
                ApplyButton.Enabled = false;
                DeleteAllSubscriptions.Enabled = true;
            }
            else
            {
                this.Text = "Team-View Subscriptions*";
                ApplyButton.Enabled = true;
                DeleteAllSubscriptions.Enabled = false;
            }
        }

        /// <summary>
        /// Calls this class's public Dispose, which releases the presenter and both panels once the
        /// form has closed.
        /// </summary>
        private void VCSubscriptionForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dispose();
        }

        public Boolean ErrorOnInitialisation
        {
            get { return errorOnInitialisation; }
            set { errorOnInitialisation = value; }
        }

        public void DisplayErrorMessage(string userErrorMessage)
        {
            MessageBoxEx.Show(userErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Returns true when the panels could not be built: no team to select, no filter model, or
        /// no views. In that case neither panel is added and assignViewSubscriptionPanel stays null.
        /// </summary>
        public Boolean LoadControls(ProjectTeamsViewModel prjTeamsViewModel,
                                    DbViewsModel filterObj,
                                    IEnumerable<DbViewViewModel> dbViews)
        {

            dbViewsFilter = filterObj;

            // The panel's constructor preselects the first team, so a null SelectedTeam here means
            // the project has no teams.
            projectTeamsPanel = new ProjectTeamsPanel(prjTeamsViewModel);

            if (( projectTeamsPanel.SelectedTeam == null) || (dbViewsFilter == null) || (dbViews == null))
            {
                return true;
            }

            assignViewSubscriptionPanel = new AssignViewSubscriptionPanel(projectTeamsPanel.SelectedTeam,
                                           dbViewsFilter,
                                           dbViews);

            // Every team change in the list, including a null team from an empty filter result,
            // refreshes the editor's subscription list.
            projectTeamsPanel.SelectedTeamChanged += assignViewSubscriptionPanel.UpdateSubscriptionList;

            FormViewContainer.Controls.Add(projectTeamsPanel);
            ViewSubscriptionsContainer.Controls.Add(assignViewSubscriptionPanel);

            return false;
        }

        /// <summary>
        /// Returns false if the presenter reports failure or throws. The teams that failed, or the
        /// exception's message, are shown here.
        /// </summary>
        private Boolean CreateSubscriptions()
        {

            List<Tuple<string, string>> errorList;
            try
            {
                // errorList is read only when CreateSubscription returns false. Each entry holds a
                // name in Item1 and an optional reason in Item2. For example, ("A", null) and
                // ("B", "locked") display as "A" and "B: locked" on separate lines.
                if (this.subscriptionPresenter.CreateSubscription(out errorList))
                {
                    return true;
                }
                DisplayErrorMessage("Failed to commit the subscriptions of:\n" + string.Join("\n", errorList.ConvertAll(failure => failure.Item2 == null ? failure.Item1 : failure.Item1 + ": " + failure.Item2)));
            }
            catch (Exception createSubExp)
            {
                // An exception is shown by its message only, owned by this form, and counted as a
                // failure.
                MessageBoxEx.Show(this, createSubExp.Message, "Error",
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
            return false;
        }

        /// <summary>
        /// Every action control is locked while the save runs and unlocked in finally. Apply is not
        /// re-enabled here; it follows the view model's uncommitted-change event.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            this.projectTeamsPanel.LockControl();
            this.assignViewSubscriptionPanel.LockControl();
            this.OkButton.Enabled = false;
            this.ApplyButton.Enabled = false;
            this.CancelActionButton.Enabled = false;
            this.DeleteAllSubscriptions.Enabled = false;

            try
            {
                if (this.CreateSubscriptions())
                {
                }
            }
            finally
            {
                this.projectTeamsPanel.UnlockControls();
                this.assignViewSubscriptionPanel.UnlockControls();
                this.OkButton.Enabled = true;
                this.CancelActionButton.Enabled = true;
                this.DeleteAllSubscriptions.Enabled = true;
            }

        }

        /// <summary>
        /// On success the closing handler is detached before Close, so the already-saved changes do
        /// not trigger the save prompt. On failure the form is unlocked as after Apply.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            this.projectTeamsPanel.LockControl();
            this.assignViewSubscriptionPanel.LockControl();
            this.OkButton.Enabled = false;
            this.ApplyButton.Enabled = false;
            this.CancelActionButton.Enabled = false;
            this.DeleteAllSubscriptions.Enabled = false;

            try
            {
                if (this.CreateSubscriptions())
                {
                    // A newly built delegate removes the handler added in
                    // InitialiseVCSubscription, because delegates with the same target and method
                    // compare equal. As a result, Close() does not ask about unsaved changes.
                    this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.VCSubscriptionForm_FormClosing);
                    Close();
                }
                else
                {
                    // Unlocks the same controls as Apply does; Apply stays disabled until pending
                    // changes are reported again.
                    this.projectTeamsPanel.UnlockControls();
                    this.assignViewSubscriptionPanel.UnlockControls();
                    this.OkButton.Enabled = true;
                    this.CancelActionButton.Enabled = true;
                    this.DeleteAllSubscriptions.Enabled = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancel asks about unsaved changes itself, then closes with the closing handler detached.
        /// Commit closes only if saving succeeds, and otherwise keeps the form open with an error.
        /// Drop and NoChange close at once without saving. Cancel does nothing.
        /// </summary>
        private void CancelButton_Click(object sender, EventArgs e)
        {
            UserCancelChoice clickResult = this.CommitUnSavedChanges();

            if (clickResult == UserCancelChoice.Commit)
            {
               if (this.CreateSubscriptions())
               {
                  this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.VCSubscriptionForm_FormClosing);
                  Close();
               }
               else
               {
                  DisplayErrorMessage("Error committing subscriptions - outstanding changes to subscriptions may not be saved!");
               }
            }
            else if (clickResult == UserCancelChoice.Drop || clickResult == UserCancelChoice.NoChange)
            {
                this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.VCSubscriptionForm_FormClosing);
                Close();
            }
        }

        /// <summary>
        /// The outcome of the unsaved-changes prompt, which appears only when the
        /// ProjectTeamsViewModel singleton reports uncommitted changes: NoChange when nothing is
        /// pending, Commit for Yes, Drop for No, and Cancel for any other answer.
        /// </summary>
        enum UserCancelChoice { NoChange, Commit, Drop, Cancel }

        private UserCancelChoice CommitUnSavedChanges()
        {
           if (ProjectTeamsViewModel.GetInstance.ProjectTeamsWithUncommittedChanges)
           {
              DialogResult result = MessageBoxEx.Show(this, "Do you want to save your latest changes?", 
                                                      "Unsaved Changes",
                                                      MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
              if (result == DialogResult.Yes)
              {
                 return UserCancelChoice.Commit;
              }
              else if (result == DialogResult.No)
              {
                 return UserCancelChoice.Drop;
              }
              return UserCancelChoice.Cancel;
           }

           return UserCancelChoice.NoChange;
        }

        /// <summary>
        /// After confirmation, locks the form and asks the presenter to remove every subscription
        /// on every team. Success reselects the first listed team so the editor reloads it. Failure
        /// or an exception shows an error and closes the form without the unsaved-changes prompt.
        /// </summary>
        private void DeleteAllSubscriptions_Click(object sender, EventArgs e)
        {
           DialogResult result = MessageBoxEx.Show(this, "Do you want to delete all existing\nsubscriptions for this project?", 
                                                      "Delete All Subscriptions",
                                                      MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
           if (result == DialogResult.Yes)
           {
            this.projectTeamsPanel.LockControl();
            this.assignViewSubscriptionPanel.LockControl();
            this.OkButton.Enabled = false;
            this.ApplyButton.Enabled = false;
            this.CancelActionButton.Enabled = false;
            this.DeleteAllSubscriptions.Enabled = false;

            try
            {
                if (this.subscriptionPresenter.RemoveAllSubscriptionsOnAllTeams())
                {
                  // Index 0 of the list as currently filtered; with an empty list this returns
                  // false and nothing is announced.
                  projectTeamsPanel.SetSelectedTeamToIndex(0);
                  MessageBoxEx.Show(this, "All subscriptions for this project have been deleted.", 
                                    "Deleted All Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                  MessageBoxEx.Show(this, "Failed to delete all subscriptions!\nPlease reopen the subscription form to return to a known state.", 
                                    "Error Deleting Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.VCSubscriptionForm_FormClosing);
                  Close();
                }
            }
            catch (Exception exp)
            {
               string errMsg = "Error occurred when deleting subscriptions!\n" + exp.Message;
               MessageBoxEx.Show(this, errMsg, 
                                 "Error Deleting Subscriptions", MessageBoxButtons.OK, MessageBoxIcon.Error);
               
               this.FormClosing -= new System.Windows.Forms.FormClosingEventHandler(this.VCSubscriptionForm_FormClosing);
               Close();
            }
            finally
            {
                // Close() above may already have run FormClosed, whose Dispose releases the panels.
                this.projectTeamsPanel?.UnlockControls();
                this.assignViewSubscriptionPanel?.UnlockControls();
                this.OkButton.Enabled = true;
                this.CancelActionButton.Enabled = true;
                this.DeleteAllSubscriptions.Enabled = true;
            }
              
           }
        }

        /// <summary>
        /// IDisposable is redeclared on this class, so calls through that interface reach this
        /// public Dispose rather than Component.Dispose. It releases the presenter and then both
        /// panels, nulling each so that a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (subscriptionPresenter != null)
            {
                subscriptionPresenter.Dispose();
                subscriptionPresenter = null;
            }

            if (projectTeamsPanel != null)
            {
                projectTeamsPanel.Dispose();
                projectTeamsPanel = null;
            }

            if (assignViewSubscriptionPanel != null)
            {
                assignViewSubscriptionPanel.Dispose();
                assignViewSubscriptionPanel = null;
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer components = null;

        /// <summary>
        /// Places the teams container on the left, the subscription container to its right,
        /// OK/Apply/Cancel at the bottom right and Delete All at the bottom left. The Name strings
        /// "CancelButton" and "DeleteAllButton" differ from the fields CancelActionButton and
        /// DeleteAllSubscriptions, so lookups by control name must use those strings.
        /// </summary>
        private void InitializeComponent()
        {
            this.FormViewContainer = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ApplyButton = new Infragistics.Win.Misc.UltraButton();
            this.OkButton = new Infragistics.Win.Misc.UltraButton();
            this.ViewSubscriptionsContainer = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.DeleteAllSubscriptions = new Infragistics.Win.Misc.UltraButton();
            this.CancelActionButton = new Infragistics.Win.Misc.UltraButton();

            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();

            this.SuspendLayout();
            // 
            // FormViewContainer
            // 
            this.FormViewContainer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.FormViewContainer.Location = new System.Drawing.Point(3, 3);
            this.FormViewContainer.Name = "FormViewContainer";
            this.FormViewContainer.Padding = new System.Windows.Forms.Padding(3);
            this.FormViewContainer.Size = new System.Drawing.Size(212, 487);
            this.FormViewContainer.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panel1.Controls.Add(this.CancelActionButton);
            this.panel1.Controls.Add(this.ApplyButton);
            this.panel1.Controls.Add(this.OkButton);
            this.panel1.Location = new System.Drawing.Point(424, 492);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(299, 38);
            this.panel1.TabIndex = 1;
            // 
            // ApplyButton
            // 
            this.ApplyButton.Location = new System.Drawing.Point(134, 6);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(75, 23);
            this.ApplyButton.TabIndex = 1;
            this.ApplyButton.Text = "Apply";
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // CancelActionButton
            // 
            this.CancelActionButton.Location = new System.Drawing.Point(215, 6);
            this.CancelActionButton.Name = "CancelButton";
            this.CancelActionButton.Size = new System.Drawing.Size(75, 23);
            this.CancelActionButton.TabIndex = 2;
            this.CancelActionButton.Text = "Cancel";
            this.CancelActionButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(53, 6);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 0;
            this.OkButton.Text = "OK";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // ViewSubscriptionsContainer
            // 
            this.ViewSubscriptionsContainer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ViewSubscriptionsContainer.Location = new System.Drawing.Point(218, 3);
            this.ViewSubscriptionsContainer.Name = "ViewSubscriptionsContainer";
            this.ViewSubscriptionsContainer.Padding = new System.Windows.Forms.Padding(3);
            this.ViewSubscriptionsContainer.Size = new System.Drawing.Size(500, 487);
            this.ViewSubscriptionsContainer.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.panel2.Controls.Add(this.DeleteAllSubscriptions);
            this.panel2.Location = new System.Drawing.Point(3, 492);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(166, 38);
            this.panel2.TabIndex = 3;
            // 
            // DeleteAllSubscriptions
            // 
            this.DeleteAllSubscriptions.Location = new System.Drawing.Point(9, 5);
            this.DeleteAllSubscriptions.Name = "DeleteAllButton";
            this.DeleteAllSubscriptions.Size = new System.Drawing.Size(150, 23);
            this.DeleteAllSubscriptions.TabIndex = 0;
            this.DeleteAllSubscriptions.Text = "Delete All Subscriptions";
            this.DeleteAllSubscriptions.Click += new System.EventHandler(this.DeleteAllSubscriptions_Click);
            // 
            // Form
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(723, 534);
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.ViewSubscriptionsContainer);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.FormViewContainer);
            this.Name = "VCSubscriptionForm";
            this.ShowIcon = true;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private System.Windows.Forms.Panel panel1;
        private Infragistics.Win.Misc.UltraButton CancelActionButton;
        private Infragistics.Win.Misc.UltraButton ApplyButton;
        private Infragistics.Win.Misc.UltraButton OkButton;
        private System.Windows.Forms.Panel ViewSubscriptionsContainer;
        private System.Windows.Forms.Panel panel2;
        private UltraButton DeleteAllSubscriptions;
        private System.Windows.Forms.Panel FormViewContainer;
    }
}
