/*
 * Checks the service layer that stores team-view subscriptions: it clears every team's views,
 * commits only the teams with uncommitted view changes, and carries on after one team's commit
 * fails. Each test seeds Store with tab-separated lines of team, view reference and topics. It
 * then reads the result back from Store or from the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Aveva.Core.Database.View;
using VersionControlConfigAddin;
using Xunit;

public class ServiceTests : HostTest
{
    [Fact]
    public void DeleteAllExistingSubscriptionsClearsEveryViewOfEveryTeamThatTheModelHolds()
    {
        Store = new[] { "ELECTRICAL\t=8193/105\tSHEE=1", "PIPING\t=8193/101\tPIPE=1", "PIPING\t=8193/103\tSCTN=1" };
        // ToList enumerates the result, so the model holds the teams read from Store before the
        // delete runs.
        ProjectTeamsModel.GetInstance().ResolveModelArray().ToList();

        Assert.True(ServiceCommunication.GetInstance().DeleteAllExistingSubscriptions());

        ProjectTeamsModel.GetInstance().Dispose();
        Assert.Empty(Store);
    }

    [Fact]
    public void CommittingATeamClearsTheViewsItNoLongerHas()
    {
        Store = new[] { "PIPING\t=8193/101\tPIPE=1", "PIPING\t=8193/103\tSCTN=1" };
        ProjectTeamViewModel piping = ProjectTeamsViewModel.GetInstance.CreateAllProjectTeamVMs().Single(team => team.TeamName == "PIPING");
        // =8193/103 is STEEL-MEMBERS, so PIPING should be left with only =8193/101.
        piping.Subscribed.Remove(piping.Subscribed.Single(view => view.SubsciberName == "STEEL-MEMBERS"));
        List<Tuple<string, string>> failed;

        // Only the teams flagged with uncommitted view changes are passed to the commit.
        Assert.True(new SubscriptionData().CreateTeamViewSubscription(ProjectTeamsModel.GetInstance().AllModelProjectTeams.Where(team => team.UncommittedViewChanges).ToList(), out failed));

        ProjectTeamsViewModel.GetInstance.Dispose();
        Assert.Equal(new[] { "=8193/101" }, StoredViews("PIPING"));
        RunWindow(window =>
        {
            window.Select(Window.Teams, "PIPING");
            Assert.Equal(new[] { "PIPE-LIST" }, window.Items(Window.Subscribed));
        });
    }

    [Fact]
    public async Task AViewThatCannotBeReadFailsItsTeamAndTheNextCommitStillRuns()
    {
        ProjectTeamModel broken = new ProjectTeamModel("=9/1", "BROKEN"), piping = new ProjectTeamModel("=9/2", "PIPING");
        // The null view is what makes BROKEN's commit fail.
        broken.SubscribedViews.Add(new DbViewModel(null));
        piping.SubscribedViews.Add(new DbViewModel(DefinitionSet.GetProjectSet().DbViews[0]));
        string error;

        Assert.False(ServiceCommunication.GetInstance().CreateTeamViewSubscription(broken, out error));

        // The failed commit's thread must not be left waiting to take the next commit's views.
        Task<bool> next = Task.Run(() => ServiceCommunication.GetInstance().CreateTeamViewSubscription(piping, out error));
        // If the second commit hangs, the 10-second delay finishes first and Assert.Same fails
        // instead of blocking the test run.
        Assert.Same(next, await Task.WhenAny(next, Task.Delay(10000)));
        Assert.True(await next);
        Assert.Equal(new[] { "=8193/101" }, StoredViews("PIPING"));
    }
}
