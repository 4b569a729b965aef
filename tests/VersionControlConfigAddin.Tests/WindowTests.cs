/*
 * Drives the Team-View Subscriptions window through RunWindow on the sample project and Store. It
 * covers opening and refusing to open, filtering teams by pattern and views by database type, and
 * subscribing and unsubscribing. It also covers Apply, OK, Cancel and the close box, a commit that
 * fails for one team, and Delete All. Assertions read the lists through the Window constants,
 * along with enabled states, the form title, the messages gathered in Shown and the Store lines
 * left after the window closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aveva.ApplicationFramework.Presentation;
using Aveva.Core.Database;
using AVEVA.SharedServices.Client;
using VersionControlConfigAddin;
using Xunit;

public class WindowTests : HostTest
{
    [Fact]
    public void TheWindowOpensOnTheTeamsAndViewsWithTheStoredSubscriptionsOfViewsThatExist()
    {
        // =9999/1 is not a view of the sample project, so ELECTRICAL shows only =8193/105,
        // DRAWING-SHEETS, and the other five of the six views are available.
        Store = new[] { "ELECTRICAL\t=9999/1\tSHEE=1", "ELECTRICAL\t=8193/105\tSHEE=1", "PIPING\t=8193/101\tPIPE=1" };
        // The panels are kept so they can be checked for disposal after the window has closed.
        Control[] panels = null;
        Assert.True(RunWindow(window =>
        {
            panels = new Control[] { window.Get<ProjectTeamsPanel>("ProjectTeamsPanel"), window.Get<AssignViewSubscriptionPanel>("AssignViewSubscriptionPanel") };
            Assert.Equal("Team-View Subscriptions", window.Form.Text);
            Assert.Equal(new[] { "ELECTRICAL", "INSTRUMENTS", "PIPING", "STRUCTURAL" }, window.Items(Window.Teams));
            // On opening, the first team in name order is selected.
            Assert.Equal(new[] { "ELECTRICAL" }, window.Selected(Window.Teams));
            Assert.Equal(new[] { "DRAWING-SHEETS" }, window.Items(Window.Subscribed));
            Assert.Equal(new[] { "ALL-ELEMENTS", "CATALOGUE-PARTS", "EQUIPMENT-LIST", "PIPE-LIST", "STEEL-MEMBERS" }, window.Items(Window.Available));
            Assert.False(window.Enabled("ApplyButton"));
        }));
        // Opening raises no message box.
        Assert.Empty(Shown);
        Assert.All(panels, panel => Assert.True(panel.IsDisposed));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void WithNoTeamsOrAStoreThatCannotBeReadTheWindowDoesNotOpen(bool storeFails)
    {
        // One case points the store setting at the temp directory, which cannot be read as a
        // store; the other opens a project with no TEAM element. Both cases give the same message,
        // and RunWindow returns false.
        if(storeFails)
            Environment.SetEnvironmentVariable(ServiceSideCommunication.StoreSetting, Path.GetTempPath());
        else
            OpenProject("PROJECT P; WORLD DESIGN /D; ELEMENT ENGCWL /CWL CORCON=/D; VIEW =1/1 V DESIGN EQUI");

        Assert.False(RunWindow(window => { }));
        Assert.Equal(new[] { "Failed To Load - please check project data in Administration and the Shared Services." }, Shown);
    }

    [Fact]
    public void FilteringTeamsShowsTheMatchesWithTheFirstSelected()
    {
        Store = new[] { "PIPING\t=8193/101\tPIPE=1" };
        RunWindow(window =>
        {
            // The lower-case pattern still matches PIPING, and the first match is selected, so its
            // subscription shows.
            window.FilterTeams("*ing");
            Assert.Equal(new[] { "PIPING" }, window.Items(Window.Teams));
            Assert.Equal(new[] { "PIPE-LIST" }, window.Items(Window.Subscribed));
        });
    }

    [Fact]
    public void TheTeamFilterTakesAWildcardOrASubstringAndAllOrNothingShowsEveryTeam()
    {
        string[] everyTeam = { "ELECTRICAL", "INSTRUMENTS", "PIPING", "STRUCTURAL" };
        RunWindow(window =>
        {
            // Each ? takes one character, and text without wildcards matches as a substring.
            window.FilterTeams("?i?ING");
            Assert.Equal(new[] { "PIPING" }, window.Items(Window.Teams));
            window.FilterTeams("TRUC");
            Assert.Equal(new[] { "STRUCTURAL" }, window.Items(Window.Teams));
            // With no match, the team list, the subscribed list and the subscribe button are
            // disabled.
            window.FilterTeams("NOTHING");
            Assert.Empty(window.Items(Window.Teams));
            Assert.False(window.Enabled(Window.Teams));
            Assert.False(window.Enabled(Window.Subscribed));
            Assert.False(window.Enabled("SubscribeViewToTeamButton"));
            // An empty filter, like All in any case, shows every team and writes all back into the
            // box.
            window.FilterTeams("");
            Assert.Equal(everyTeam, window.Items(Window.Teams));
            Assert.Equal("all", window.Get<TextBox>("TeamsFilter").Text);
            Assert.True(window.Enabled(Window.Teams));
            Assert.True(window.Enabled(Window.Subscribed));
            window.FilterTeams("PIPING");
            window.FilterTeams("All");
            Assert.Equal(everyTeam, window.Items(Window.Teams));
        });
    }

    [Fact]
    public void PickingADatabaseTypeLeavesTheViewsRelevantToIt()
    {
        RunWindow(window =>
        {
            ComboBox types = window.Get<ComboBox>("ViewsFilterComboBox");
            // The filter lists all first, then the database types.
            Assert.Equal(new[] { "all", "DESIGN", "CATALOGUE", "DRAFT", "SYSTEM" }, types.Items.Cast<string>());
            types.SelectedItem = "DRAFT";
            Assert.Equal(new[] { "ALL-ELEMENTS", "DRAWING-SHEETS", "STEEL-MEMBERS" }, window.Items(Window.Available));
            types.SelectedItem = "all";
            // The sample project has six views in all.
            Assert.Equal(6, window.Items(Window.Available).Length);
        });
    }

    [Fact]
    public void TheDatabaseTypeFilterRescansOnlyForANewTypeAndRefusesAnUnknownOne()
    {
        DbViewsModel views = new DbViewsModel();
        List<string> matches;
        bool rebuilt;
        // The first call for CATALOGUE returns the matching references =8193/104 and =8193/106.
        Assert.True(views.GetFilteredDbViewsListForType("CATALOGUE", false, out matches, out rebuilt));
        Assert.Equal(new[] { "=8193/104", "=8193/106" }, matches);
        // Asking again for the current type does not rebuild and gives no list.
        Assert.True(views.GetFilteredDbViewsListForType("CATALOGUE", false, out matches, out rebuilt));
        Assert.False(rebuilt);
        Assert.Null(matches);
        // An unknown type throws and leaves the selected filter unchanged.
        Assert.Throws<ArgumentException>(() => views.GetFilteredDbViewsListForType("NOPE", true, out matches, out rebuilt));
        Assert.Equal(DbType.CATALOGUE, views.SelectedDbTypeFilter);
    }

    [Fact]
    public void SelectingATeamShowsItsViewsByNameAndTheOthersAsAvailable()
    {
        // Store lists =8193/103 first, but the subscribed list shows the views by name.
        Store = new[] { "PIPING\t=8193/103\tSCTN=1", "PIPING\t=8193/101\tPIPE=1" };
        RunWindow(window =>
        {
            window.Select(Window.Teams, "PIPING");
            Assert.Equal(new[] { "PIPE-LIST", "STEEL-MEMBERS" }, window.Items(Window.Subscribed));
            Assert.Equal(new[] { "ALL-ELEMENTS", "CATALOGUE-PARTS", "DRAWING-SHEETS", "EQUIPMENT-LIST" }, window.Items(Window.Available));
        });
    }

    [Fact]
    public void SubscribingAndUnsubscribingMovesViewsAndMarksTheChange()
    {
        RunWindow(window =>
        {
            // ELECTRICAL is the team selected on opening, so both views go to it.
            window.Subscribe("EQUIPMENT-LIST", "PIPE-LIST");
            Assert.Equal(new[] { "EQUIPMENT-LIST", "PIPE-LIST" }, window.Items(Window.Subscribed));
            Assert.Equal(new[] { "ALL-ELEMENTS", "CATALOGUE-PARTS", "DRAWING-SHEETS", "STEEL-MEMBERS" }, window.Items(Window.Available));
            // The trailing * on the team and on the title marks uncommitted changes; while they
            // are pending, Apply is enabled and Delete All is disabled.
            Assert.Equal("ELECTRICAL*", window.Items(Window.Teams)[0]);
            Assert.Equal("Team-View Subscriptions*", window.Form.Text);
            Assert.True(window.Enabled("ApplyButton"));
            Assert.False(window.Enabled("DeleteAllButton"));
            window.Unsubscribe("EQUIPMENT-LIST", "PIPE-LIST");
            Assert.Empty(window.Items(Window.Subscribed));
            Assert.Equal(6, window.Items(Window.Available).Length);
        });
    }

    [Fact]
    public void UnsubscribingAfterTheTeamsViewsWereSortedRemovesThatViewFromTheTeam()
    {
        RunWindow(window =>
        {
            // Switching to PIPING and back to ELECTRICAL, now named with its *, re-sorts the
            // views. The unsubscribe that follows must then remove EQUIPMENT-LIST from the model
            // list too, leaving =8193/103.
            window.Subscribe("STEEL-MEMBERS");
            window.Subscribe("EQUIPMENT-LIST");
            window.Select(Window.Teams, "PIPING");
            window.Select(Window.Teams, "ELECTRICAL*");
            window.Unsubscribe("EQUIPMENT-LIST");
            Assert.Equal(new[] { "STEEL-MEMBERS" }, window.Items(Window.Subscribed));
            Assert.Equal(new[] { "=8193/103" }, ProjectTeamsViewModel.GetInstance.SelectProjectTeam.SLSubViews.ModelList.Select(view => view.DbViewREF));
            window.Click("ApplyButton");
        });
        Assert.Equal(new[] { "=8193/103" }, StoredViews("ELECTRICAL"));
    }

    [Fact]
    public void ApplyCommitsEachViewWithTheTopicsOfItsColumns()
    {
        RunWindow(window =>
        {
            window.Subscribe("CATALOGUE-PARTS", "EQUIPMENT-LIST", "PIPE-LIST");
            window.Click("ApplyButton");
            Assert.Equal("ELECTRICAL", window.Items(Window.Teams)[0]);
            Assert.Equal("Team-View Subscriptions", window.Form.Text);
            Assert.False(window.Enabled("ApplyButton"));
        });
        // Each topic is an element type and an attribute hash, with the topics of a view joined by
        // ; on one line, and the lines come in reference order.
        int name = new DbAttribute("NAME").HashValue, description = new DbAttribute("DESC").HashValue;
        Assert.Equal(new[]
        {
            "ELECTRICAL\t=8193/101\tPIPE=" + name + ";BRAN=" + name + ";PIPE=48213;BRAN=48213",
            "ELECTRICAL\t=8193/102\tEQUI=" + name + ";EQUI=" + description,
            "ELECTRICAL\t=8193/104\tSCOM=" + description
        }, Store);
    }

    [Theory]
    [InlineData("ApplyButton")]
    [InlineData("OkButton")]
    public void AViewWithNoUsableColumnFailsItsTeamWhileTheOthersCommitAndDeleteAllIsThenRefused(string button)
    {
        // Team A, selected first, gets NOTES, whose only column is an expression; team B gets
        // GOOD, whose column gives EQUI=7.
        OpenProject("PROJECT P; WORLD DESIGN /D; ELEMENT ENGCWL /CWL CORCON=/D; ELEMENT TEAM A; ELEMENT TEAM B; "
            + "VIEW =1/1 GOOD DESIGN EQUI; COLUMN VIEW NAME=7; VIEW =1/2 NOTES DESIGN EQUI; COLUMN EXPR DESC NAME OF OWNER");
        RunWindow(window =>
        {
            window.Subscribe("NOTES");
            window.Select(Window.Teams, "B");
            window.Subscribe("GOOD");
            window.Click(button);
            // Only A fails. Even after OK the window stays open, A keeps its * and B is committed.
            Assert.Equal(new[] { "Failed to commit the subscriptions of:\nA" }, Shown);
            Assert.False(window.Closed);
            Assert.Equal(new[] { "A*", "B" }, window.Items(Window.Teams));
            Assert.Equal("Team-View Subscriptions*", window.Form.Text);
            // The controls are enabled again after the failed commit.
            Assert.True(window.Enabled(Window.Available) && window.Enabled("TeamsFilter") && window.Enabled("OkButton") && window.Enabled("CancelButton"));
            // Delete All is then refused with a message and the window closes, so Store keeps B's
            // line.
            window.Click("DeleteAllButton");
            Assert.StartsWith("Failed to delete all subscriptions!", Shown.Last());
            Assert.True(window.Closed);
        });
        Assert.Equal(new[] { "B\t=1/1\tEQUI=7" }, Store);
    }

    /// <summary>
    /// None marks the OK row, which commits without a question. Cancel and the close box ask
    /// whether to save: Yes commits and closes, No closes without committing, and Cancel keeps the
    /// window open.
    /// </summary>
    [Theory]
    [InlineData("OkButton", DialogResult.None, true, true)]
    [InlineData("CancelButton", DialogResult.Yes, true, true)]
    [InlineData("CancelButton", DialogResult.No, true, false)]
    [InlineData("CancelButton", DialogResult.Cancel, false, false)]
    [InlineData("close box", DialogResult.Yes, true, true)]
    [InlineData("close box", DialogResult.No, true, false)]
    [InlineData("close box", DialogResult.Cancel, false, false)]
    public void LeavingTheWindowCommitsOrDropsTheChangesOrStaysAsTheUserAnswers(string how, DialogResult answer, bool closes, bool commits)
    {
        RunWindow(window =>
        {
            window.Subscribe("PIPE-LIST");
            // Reply is the answer given to the save question.
            Reply = answer;
            if(how == "close box")
                window.Form.Close();
            else
                window.Click(how);
            Assert.Equal(closes, window.Closed);
            Assert.Equal(answer == DialogResult.None ? new string[0] : new[] { "Do you want to save your latest changes?" }, Shown);
        });
        Assert.Equal(commits ? new[] { "=8193/101" } : new string[0], StoredViews("ELECTRICAL"));
    }

    [Fact]
    public void DeleteAllClearsEveryTeamsSubscriptionsAndReportsIt()
    {
        Store = new[] { "ELECTRICAL\t=8193/105\tSHEE=1", "PIPING\t=8193/101\tPIPE=1" };
        List<bool> subscribable = new List<bool>();
        RunWindow(window =>
        {
            // While Delete All runs the panels stay locked, even as the first team is reselected.
            MessageBoxEx.Answer = (text, caption) => { Shown.Add(text); subscribable.Add(window.Enabled("SubscribeViewToTeamButton")); return Reply; };
            window.Click("DeleteAllButton");
            Assert.Equal(new[] { true, false }, subscribable);
            // The lock is released once Delete All has finished.
            Assert.True(window.Enabled("SubscribeViewToTeamButton"));
            Assert.Empty(window.Items(Window.Subscribed));
            Assert.Equal(6, window.Items(Window.Available).Length);
            // PIPING is cleared too, not only the selected team.
            window.Select(Window.Teams, "PIPING");
            Assert.Empty(window.Items(Window.Subscribed));
        });
        Assert.Equal(new[] { "Do you want to delete all existing\nsubscriptions for this project?", "All subscriptions for this project have been deleted." }, Shown);
        Assert.Empty(Store);
    }
}
