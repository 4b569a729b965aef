/*
 * Lists the project's teams alphabetically in a list box, lets the user filter them, and reports
 * the chosen team to listeners through SelectedTeamChanged, passing null when nothing is selected.
 * The constructor sorts the teams from a ProjectTeamsViewModel once and binds a BindingList to the
 * list box. Every filter refills that BindingList from the sorted array. User selections and
 * SetSelectedTeamToIndex also store the team in the view model's SelectProjectTeam. LockControl
 * makes the panel ignore list selections until UnlockControls is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;

using Aveva.ApplicationFramework.Presentation;

using Aveva.Core.Database.View;
using Aveva.Core.Database.View.UI;

namespace VersionControlConfigAddin
{
  public class ProjectTeamsPanel : UserControl 
  {

    #region Update Event
    /// <summary>
    /// Listeners get the newly selected team as an ISubscriptionOwnerVM, or null when the list is
    /// empty or the selection is cleared.
    /// </summary>
    public delegate void UpdateOnTeamChangeHandler(object sender, ISubscriptionOwnerVM subOwner);
    public event UpdateOnTeamChangeHandler SelectedTeamChanged;
    #endregion

    #region Private Class Members
    private BindingList<ProjectTeamViewModel> m_listTeamNames = null;
    private ProjectTeamsViewModel m_prjTeamsViewModel = null;
    /// <summary>
    /// Teams are sorted by TeamName once. Filters always start from the full sorted array, so
    /// clearing a filter restores every team.
    /// </summary>
    private IOrderedEnumerable<ProjectTeamViewModel> alphaOrderedTeams = null;
    private ProjectTeamViewModel[] alphaOrderedUnfilteredTeamArray = null;
    private Boolean m_ControlLocked = false;
    private ProjectTeamViewModel selectedTeam;
    private DbView selectedView;
    #endregion

    #region Construction
    public ProjectTeamsPanel(ProjectTeamsViewModel prjTeamsViewModel)
    {
        m_prjTeamsViewModel = prjTeamsViewModel;

        alphaOrderedTeams = prjTeamsViewModel.CreateAllProjectTeamVMs().OrderBy(a => a.TeamName);
        List<ProjectTeamViewModel> sortedPrjTeams = alphaOrderedTeams.ToList();

        // The BindingList below wraps sortedPrjTeams instead of copying it, so a Clear during
        // filtering also empties that list; this separate array keeps every team.
        alphaOrderedUnfilteredTeamArray = new ProjectTeamViewModel[sortedPrjTeams.Count];
        sortedPrjTeams.CopyTo(alphaOrderedUnfilteredTeamArray);

        m_listTeamNames = new BindingList<ProjectTeamViewModel>(sortedPrjTeams);
        InitializeComponent();
        
        // No event is raised here because no one can have subscribed yet. With no teams,
        // SelectedTeam stays null, which VCSubscriptionForm.LoadControls treats as a failure.
        if (m_listTeamNames.Count > 0)
        {
           this.SelectedTeam = m_listTeamNames[0];
        }
        

        ProjectTeamsListBox.DataSource = m_listTeamNames;
        // Mono's ListBox does not repaint an item that the list reports changed, such as a team's '*'.
        m_listTeamNames.ListChanged += (sender, e) => ProjectTeamsListBox.Invalidate();
        // This handler is attached after DataSource is set, so the selection change caused by
        // binding is not handled.
        ProjectTeamsListBox.SelectedValueChanged += ProjectTeamsListBox_SelectedValueChanged;

        this.TeamsFilter.Text = "all";
        this.TeamsFilter.KeyDown += TeamsFilter_KeyDown;

        m_ControlLocked = false;
    }
    #endregion

    /// <summary>
    /// Picks the team at index in the list as currently filtered, stores it in the view model and
    /// raises SelectedTeamChanged. Returns false only for an empty list. An index outside the list
    /// makes the BindingList indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public Boolean SetSelectedTeamToIndex(int index)
    {
       if (m_listTeamNames.Count > 0)
       {
           this.SelectedTeam = m_listTeamNames[index];
           m_prjTeamsViewModel.SelectProjectTeam = this.SelectedTeam;
           if (this.SelectedTeam != null)
           {
             this.OnTeamChanged();
           }
       }
       else return false;

       return true;
    }

    #region Locking Mechanism
    /// <summary>
    /// Disables the filter box and makes list selections ignored; the list box itself stays
    /// enabled.
    /// </summary>
    public void LockControl()
    {
        m_ControlLocked = true;
        this.TeamsFilter.Enabled = false;
    }

    public void UnlockControls()
    {
        m_ControlLocked = false;
        this.TeamsFilter.Enabled = true;
    }
    #endregion

    private void ProjectTeamsListBox_SelectedValueChanged(object sender, EventArgs e)
    {
      if (m_ControlLocked) return;

      ListBox listBoxAsSender = (ListBox)sender;
      ProjectTeamViewModel selectedTeamVM = listBoxAsSender.SelectedItem as ProjectTeamViewModel;
      this.UpdateSelectedTeam(selectedTeamVM);
    }

    /// <summary>
    /// A non-null team that differs (by Equals) from the current one is stored, pushed to the view
    /// model and announced. Reselecting the current team does nothing. Null clears SelectedTeam and
    /// announces null.
    /// </summary>
    private void UpdateSelectedTeam(ProjectTeamViewModel selectedTeamToUpdateTo)
    {
      if (selectedTeamToUpdateTo != null) 
      {
         if (!selectedTeamToUpdateTo.Equals(this.SelectedTeam))
         {
           this.SelectedTeam = selectedTeamToUpdateTo;
           m_prjTeamsViewModel.SelectProjectTeam = this.SelectedTeam;
           if (this.SelectedTeam != null)
           {
             this.OnTeamChanged();
           }
         }
      }
      else if (selectedTeamToUpdateTo == null)
      {
        this.SelectedTeam = null;
        this.OnTeamChanged();
      }
    }

    /// <summary>
    /// Acts only on Return. The text is uppercased, so "all", "All" or an empty box restore every
    /// team, and an empty box is rewritten to "all". Any other text keeps the teams whose
    /// MatchFilter accepts it, still in name order. An exception shows an error box.
    /// </summary>
    private void TeamsFilter_KeyDown(object sender, KeyEventArgs e)
    {
      try
      {
        if(e.KeyCode == Keys.Return)
        { 
          string filtertextapplied = this.TeamsFilter.Text.ToUpper();
          
          if (filtertextapplied != null)
          {
            List<ProjectTeamViewModel> filteredTeams = null;
            if (filtertextapplied == "ALL" || 
                filtertextapplied == "")
            {
                filteredTeams = alphaOrderedUnfilteredTeamArray.ToList();
                if (filtertextapplied == "") this.TeamsFilter.Text = "all";
                
            }
            else
            {
               var matchingTeams = from d in alphaOrderedUnfilteredTeamArray where d.MatchFilter(filtertextapplied) select d;
               filteredTeams = matchingTeams.ToList();
            }

            ProjectTeamsListBox.BeginUpdate();
            m_listTeamNames.Clear();

            foreach (ProjectTeamViewModel filteredTeam in filteredTeams)
            {
              m_listTeamNames.Add(filteredTeam);
            }
            ProjectTeamsListBox.EndUpdate();

            // If nothing matches, the list box is disabled and a null team is announced; otherwise
            // the first match becomes SelectedTeam and is announced.
            if (m_listTeamNames.Count == 0)
            {
              selectedTeam = null;
              ProjectTeamsListBox.Enabled = false;
              OnTeamChanged();
            }
            else if (m_listTeamNames.Count > 0)
            {
              selectedTeam = m_listTeamNames[0];
              ProjectTeamsListBox.Enabled = true;
              OnTeamChanged();
            } 
          }
        }
      }
      catch
      {
        MessageBoxEx.Show("Error occurred whilst filtering target teams.", "Error", 
                               MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    protected void OnTeamChanged()
    {
      if (SelectedTeamChanged != null)
      {
        SelectedTeamChanged(this, this.SelectedTeam);
      }
    }

    /// <summary>
    /// SelectedView becomes null when the selected object is not a DbView; a sender that is not a
    /// ViewSet_View_TabCntrl throws InvalidCastException.
    /// </summary>
    private void vstc_SelectedObjectChanged(object sender, EventArgs e)
    {
        ViewSet_View_TabCntrl vsViewTabCntrl = (ViewSet_View_TabCntrl)sender;
        this.SelectedView = vsViewTabCntrl.SelectedObject as DbView;
    }

    /// <summary>
    /// Only the property changes here: no event is raised and the view model is not told.
    /// </summary>
    private void TeamNamesComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        ComboBox cbAsSender = (ComboBox)sender;
        this.SelectedTeam = cbAsSender.SelectedItem as ProjectTeamViewModel;
    }

    #region Get/Set Properties
    public ProjectTeamViewModel SelectedTeam
    {
        get { return selectedTeam; }
        set { selectedTeam = value; }
    }

    public DbView SelectedView
    {
        get { return selectedView; }
        set { selectedView = value; }
    }

    #endregion
    #region Destructor
    /// <summary>
    /// A public Dispose that hides Component.Dispose. It drops references and clears the team
    /// list, then releases the control itself. The form calls this one.
    /// </summary>
    public void Dispose()
    {
      m_prjTeamsViewModel = null;

      if (m_listTeamNames != null)
      {
        m_listTeamNames.Clear();
        m_listTeamNames = null;
      }

      alphaOrderedUnfilteredTeamArray = null;
      selectedView = null;
      selectedTeam = null;
      // Component.Dispose() calls the Dispose(bool) override below with true.
      base.Dispose();
    }
    #endregion

    #region Windows Form Generated Code

    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Must run before the constructor uses ProjectTeamsListBox and TeamsFilter, which are created
    /// here.
    /// </summary>
    private void InitializeComponent()
    {
            this.ViewContainer = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ultraGroupBox1 = new Infragistics.Win.Misc.UltraGroupBox();
            this.TeamsFilter = new System.Windows.Forms.TextBox();
            this.ProjectTeamsListBox = new System.Windows.Forms.ListBox();
            this.ViewContainer.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ViewContainer
            // 
            this.ViewContainer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ViewContainer.Controls.Add(this.groupBox1);
            this.ViewContainer.Location = new System.Drawing.Point(3, 3);
            this.ViewContainer.Name = "ViewContainer";
            this.ViewContainer.Size = new System.Drawing.Size(209, 481);
            this.ViewContainer.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ProjectTeamsListBox);
            this.groupBox1.Controls.Add(this.TeamsFilter);
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(201, 474);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Project Teams";
            // 
            // ultraGroupBox1
            // 
            this.ultraGroupBox1.ForeColor = System.Drawing.Color.Transparent;
            this.ultraGroupBox1.Location = new System.Drawing.Point(3, 3);
            this.ultraGroupBox1.MaximumSize = new System.Drawing.Size(300, 50);
            this.ultraGroupBox1.MinimumSize = new System.Drawing.Size(250, 50);
            this.ultraGroupBox1.Name = "ultraGroupBox1";
            this.ultraGroupBox1.Size = new System.Drawing.Size(275, 50);
            this.ultraGroupBox1.TabIndex = 0;
            this.ultraGroupBox1.Text = "Teams";
            // 
            // TeamsFilter
            // 
            this.TeamsFilter.Location = new System.Drawing.Point(7, 20);
            this.TeamsFilter.Name = "TeamsFilter";
            this.TeamsFilter.Size = new System.Drawing.Size(185, 20);
            this.TeamsFilter.TabIndex = 2;
            // 
            // ProjectTeamsListBox
            // 
            this.ProjectTeamsListBox.FormattingEnabled = true;
            this.ProjectTeamsListBox.Location = new System.Drawing.Point(7, 47);
            this.ProjectTeamsListBox.Name = "ProjectTeamsListBox";
            this.ProjectTeamsListBox.Size = new System.Drawing.Size(186, 420);
            this.ProjectTeamsListBox.TabIndex = 3;
            // 
            // ProjectTeamsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ViewContainer);
            this.Name = "ProjectTeamsPanel";
            this.Size = new System.Drawing.Size(216, 487);
            this.ViewContainer.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGroupBox1)).EndInit();
            this.ResumeLayout(false);
        }

    #endregion

    private System.Windows.Forms.Panel ViewContainer;
    private Infragistics.Win.Misc.UltraGroupBox ultraGroupBox1;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.TextBox TeamsFilter;
    private System.Windows.Forms.ListBox ProjectTeamsListBox;
  }
}
