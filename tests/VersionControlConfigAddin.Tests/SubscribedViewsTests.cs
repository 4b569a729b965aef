/*
 * Tests a team view-model's Subscribed list on its own, without opening the window. It covers
 * sorting by name, undoing a sort, inserting at an index while the model list stays in step, and
 * hashing separate wrappers around one DbView.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Aveva.Core.Database.View;
using VersionControlConfigAddin;
using Xunit;

/// <summary>The rules of a team's subscribed-view list and of the views in it.</summary>
public class SubscribedViewsTests : HostTest
{
    /// <summary>
    /// xUnit builds a new instance of the test class for each test, so every test starts with an
    /// empty list for team T.
    /// </summary>
    private readonly ProjectTeamViewModel team = new ProjectTeamViewModel(new ProjectTeamModel("=9/1", "T"));

    /// <summary>The sample project's view at the index, renamed.</summary>
    private static DbViewViewModel View(int index, string name)
    {
        DbView view = DefinitionSet.GetProjectSet().DbViews[index];
        // Setting UDNAME sets the name that the list shows as SubsciberName.
        view.UDNAME = name;
        return new DbViewViewModel(new DbViewModel(view));
    }

    private string[] References()
    {
        return team.Subscribed.Select(view => view.GetSubscriberModelObj.DbViewREF).ToArray();
    }

    [Fact]
    public void SortingPutsAnUnnamedViewFirstAndTheOthersByName()
    {
        team.Subscribed.Add(View(0, "PIPE-LIST"));
        team.Subscribed.Add(View(1, null));
        team.Subscribed.Add(View(2, "EQUIPMENT-LIST"));

        team.Subscribed.Sort(view => view.SubsciberName, ListSortDirection.Ascending);

        // In ascending order, a null name sorts before any string.
        Assert.Equal(new[] { null, "EQUIPMENT-LIST", "PIPE-LIST" }, team.Subscribed.Select(view => view.SubsciberName));
    }

    [Fact]
    public void RemovingTheSortRestoresTheOrderOfViewsWithTheSameName()
    {
        team.Subscribed.Add(View(0, "SAME"));
        team.Subscribed.Add(View(1, "SAME"));
        team.Subscribed.Sort(view => view.SubsciberName, ListSortDirection.Ascending);

        team.Subscribed.RemoveSort();

        // Indices 0 and 1 are =8193/101 and =8193/102, so the insertion order comes back.
        Assert.Equal(new[] { "=8193/101", "=8193/102" }, References());
    }

    [Fact]
    public void AViewInsertedAtAnIndexHasItsModelAtThatIndex()
    {
        team.Subscribed.Add(View(0, "PIPE-LIST"));

        team.Subscribed.Insert(0, View(1, "EQUIPMENT-LIST"));

        // Subscribed and the model list must hold the same references in the same order.
        Assert.Equal(References(), team.SLSubViews.ModelList.Select(view => view.DbViewREF));
    }

    [Fact]
    public void SeparateModelsOfOneViewAreOneKeyInAHashSet()
    {
        DbView view = DefinitionSet.GetProjectSet().DbViews[0];

        // For both the model and its view-model, equality follows the wrapped DbView rather than
        // the instance.
        Assert.Contains(new DbViewModel(view), new HashSet<DbViewModel> { new DbViewModel(view) });
        Assert.Contains(new DbViewViewModel(new DbViewModel(view)), new HashSet<DbViewViewModel> { new DbViewViewModel(new DbViewModel(view)) });
    }
}
