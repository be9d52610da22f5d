/*
 * Exercises the MyGroups page: listing from the backend and, offline, from IndexedDB; adding,
 * editing and deleting groups; username search that adds users to the form; validation messages;
 * filtering by user and group name with the terms kept across a remount; and the groups limit.
 * Member accounts come from a separate context, the signed-in user's groups are made through
 * UserService, and results are checked against the backend store's groups owned by that user.
 * Remount swaps the page out and back inside the same CascadingState to see what state the page
 * keeps.
 */
using AngleSharp.Dom;
using Bunit;
using Landeza.Client.SharedComponents.Pages;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Shared;
using Landeza.Shared.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Landeza.Tests;

public class GroupsTests : AppTestContext
{
    /// <summary>
    /// Name of the signed-in user, set by SignedInWith and used by ServerGroups to select the
    /// backend's groups by owner.
    /// </summary>
    string me = "";

    /// <summary>
    /// Matches trimmed text, aria-label or title, since icon buttons carry only a label attribute;
    /// First takes the earliest match in Root's markup, so with several cards it hits the first
    /// card's button.
    /// </summary>
    IElement Button(string label) =>
        Root.FindAll("button").First(b => b.TextContent.Trim() == label || b.GetAttribute("aria-label") == label || b.GetAttribute("title") == label);

    /// <summary>
    /// Creates count accounts in a disposable context, leaving this context's browser anonymous.
    /// </summary>
    static async Task<string[]> Accounts(int count)
    {
        await using var elsewhere = new AppTestContext();
        // "U" and hex digits: a name never holds the placeholders m0 and m1 that the search tests replace.
        var names = Enumerable.Range(0, count).Select(_ => NewName("U")).ToArray();
        foreach (var name in names) await elsewhere.SignUpAsync(name);
        return names;
    }

    async Task SignedInWith(params (string Name, string[] Users)[] groups)
    {
        // Each group is upserted through UserService before any page renders, and every upsert
        // must be accepted.
        await SignInAsync(me = NewName());
        foreach (var (name, users) in groups)
            Assert.True((await Get<UserService>().UpsertUserGroup(new UpsertUserGroupForm { Name = name, Users = [.. users] })).IsValid);
    }

    List<global::Backend.Group> ServerGroups() =>
        BackendStore.Groups.Where(g => g.OwnerId == BackendStore.Find(me)!.Id).ToList();

    /// <summary>
    /// Waits until no progress indicator is left, so the first load has ended before the test acts.
    /// </summary>
    IRenderedComponent<MyGroups> Page()
    {
        var page = RenderPage<MyGroups>("/groups/main");
        page.WaitForAssertion(() => Assert.DoesNotContain("mud-progress", page.Markup));
        return page;
    }

    IRenderedComponent<MyGroups> Remount()
    {
        // Rendering other child content unmounts MyGroups; rendering it again mounts a new
        // instance that must rebuild its list from what was stored.
        Root.Render(p => p.AddChildContent("<p>away</p>"));
        Root.Render(p => p.AddChildContent<MyGroups>());
        return Root.FindComponent<MyGroups>();
    }

    static string[] Cards(IRenderedComponent<MyGroups> page) => page.FindAll("h3").Select(h => h.TextContent.Trim()).ToArray();

    [Fact]
    public async Task The_groups_are_listed_from_the_server_and_offline_from_IndexedDB()
    {
        var m = await Accounts(2);
        await SignedInWith(("Team A", [m[0]]), ("Team B", [m[0], m[1]]));
        var page = Page();
        page.WaitForAssertion(() => Assert.Equal(["Team A", "Team B"], Cards(page).Order()));
        // Team B has two members and Team A one, so a bold 2 can only come from Team B's card.
        Assert.Contains("2</b>", page.Markup);
        Assert.Contains(DateTime.Now.ToShortDateString(), page.Markup);

        var mine = ServerGroups();
        // With the user's groups gone from the backend, the list shown after going offline can
        // only come from the IndexedDB copy.
        BackendStore.Groups.RemoveAll(mine.Contains);
        await Root.InvokeAsync(() => Root.Instance.UpdateIsOnline(false));
        var offline = Remount();
        offline.WaitForAssertion(() => Assert.Equal(["Team A", "Team B"], Cards(offline).Order()));
    }

    [Fact]
    public async Task A_group_is_added_with_searched_and_ticked_users_then_edited()
    {
        var m = await Accounts(4);
        await SignedInWith(("Old", [m[0]]));
        var page = Page();
        Button("Add group").Click();
        page.Find("#UpsertMyGroupName").Change("Friends");
        // Two comma-separated names are searched at once by Enter; two remove buttons show both
        // were added.
        page.Find("#UsernameSearch").Input($"{m[1]}, {m[2]}");
        await page.Find("#UsernameSearch").KeyDownAsync(new KeyboardEventArgs { Key = "Enter" });
        page.WaitForAssertion(() => Assert.Equal(2, page.FindAll("button[aria-label='Remove user']").Count));
        // Removing the second found user and ticking the known m[0] leaves m[0] and m[1], which
        // the server check then expects.
        page.FindAll("button[aria-label='Remove user']")[1].Click();
        // The checkbox is picked by the text of its grandparent row, which holds the user name.
        page.FindAll("input[type=checkbox]").Single(c => c.ParentElement!.ParentElement!.TextContent.Contains(m[0])).Change(true);
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("Friends", Cards(page)));
        Assert.Equal(new[] { m[0], m[1] }.Order(), ServerGroups().Single(g => g.Name == "Friends").MemberIds.Select(id => BackendStore.FindById(id)!.UserName).Order());

        // Edit buttons follow the card order, so the position of "Friends" among the card titles
        // selects its edit button.
        page.FindAll("button[aria-label='Edit group']")[Cards(page).ToList().IndexOf("Friends")].Click();
        page.Find("#UpsertMyGroupName").Change("Best friends");
        page.FindAll("input[type=checkbox]").Single(c => c.ParentElement!.ParentElement!.TextContent.Contains(m[0])).Change(false);
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Equal(["Best friends", "Old"], Cards(page).Order()));
        Assert.Equal([m[1]], ServerGroups().Single(g => g.Name == "Best friends").MemberIds.Select(id => BackendStore.FindById(id)!.UserName));
    }

    [Fact]
    public async Task A_known_user_searched_by_name_joins_the_group_ticked()
    {
        var m = await Accounts(1);
        await SignedInWith(("Old", [m[0]]));
        var page = Page();
        Button("Add group").Click();
        page.Find("#UsernameSearch").Input(m[0]);
        await page.Find("#UsernameSearch").KeyDownAsync(new KeyboardEventArgs { Key = "Enter" });
        page.WaitForAssertion(() => Assert.Single(page.FindAll("button[aria-label='Remove user']")));
        // A user already known from an existing group comes back from the search ticked.
        Assert.True(page.FindAll("input[type=checkbox]").Single(c => c.ParentElement!.ParentElement!.TextContent.Contains(m[0])).HasAttribute("checked"));
    }

    [Fact]
    public async Task Enter_on_known_names_locks_the_submit_so_the_browser_does_not_submit()
    {
        var m = await Accounts(2);
        await SignedInWith(("Old", [m[0], m[1]]));
        var page = Page();
        Button("Add group").Click();
        page.Find("#UsernameSearch").Input($"{m[0]}, {m[1]}");
        // Key down and the check share one dispatcher call, so the disabled state is seen before
        // the search's asynchronous work ends.
        Act(() =>
        {
            page.Find("#UsernameSearch").KeyDown(new KeyboardEventArgs { Key = "Enter" });
            // A browser's Enter submits the form after the key's handlers, unless its submit button is disabled by then.
            Assert.True(page.Find("button[type=submit]").HasAttribute("disabled"));
        });
        // Once the search finishes, the submit button is enabled again.
        page.WaitForAssertion(() => Assert.False(page.Find("button[type=submit]").HasAttribute("disabled")));
    }

    [Fact]
    public async Task Mistakes_are_shown_in_the_form_and_nothing_is_saved()
    {
        // A group with no members is valid here and supplies the name for the duplicate-name
        // check.
        await SignedInWith(("Old", []));
        var page = Page();
        Button("Add group").Click();
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("The Group name field is required.", page.Markup));
        page.Find("#UpsertMyGroupName").Change("Old");
        await page.Find("form").SubmitAsync();
        page.WaitForAssertion(() => Assert.Contains("A group named 'Old' already exists.", page.Markup));
        page.Find("#UsernameSearch").Input("nobody-here");
        await page.Find("#UsernameSearch").KeyDownAsync(new KeyboardEventArgs { Key = "Enter" });
        page.WaitForAssertion(() => Assert.Contains("Username 'nobody-here' not found.", page.Markup));
        // After the three refused attempts only the starting group exists on the server.
        Assert.Single(ServerGroups());
    }

    [Fact]
    public async Task A_group_is_deleted_after_a_yes()
    {
        await SignedInWith(("Gone", []));
        var page = Page();
        Button("Delete group").Click();
        Root.WaitForAssertion(() => Assert.Contains("The group named 'Gone' is about to be deleted.", Root.Markup));
        // The confirmation dialog renders in Root, outside the page, so Yes is found there.
        await Button("Yes").ClickAsync(new());
        page.WaitForAssertion(() => Assert.Empty(Cards(page)));
        Assert.Empty(ServerGroups());
        // The deleted group is also gone from the fake IndexedDB store whose name ends in
        // UserGroups.
        Assert.Empty(Browser.Stores.Single(s => s.Key.EndsWith("/UserGroups")).Value.Rows);
    }

    /// <summary>
    /// Expected titles are sorted and comma-joined. "m0" and "m1" become the generated names. Rows
    /// show that commas and semicolons split terms, group terms match partly and regardless of
    /// case, an unknown term beside a known one adds nothing, and user and group filters apply
    /// together.
    /// </summary>
    [Theory]
    [InlineData("", "Team", "Team A,Team B")]
    [InlineData("", "team a; OTHER", "Other,Team A")]
    [InlineData("m0", "", "Other,Team A")]
    [InlineData("m1;zzz", "", "Other,Team B")]
    [InlineData("m1", "Team B", "Team B")]
    [InlineData("m0, m1", "Team A, Other", "Other,Team A")]
    [InlineData("nobody", "", "")]
    public async Task Search_by_user_and_group_name_and_the_terms_are_kept(string user, string group, string expected)
    {
        var m = await Accounts(2);
        await SignedInWith(("Team A", [m[0]]), ("Team B", [m[1]]), ("Other", [m[0], m[1]]));
        user = user.Replace("m0", m[0]).Replace("m1", m[1]);
        var page = Page();
        page.Find("input[placeholder='Search users']").Input(user);
        page.Find("input[placeholder='Search groups']").Input(group);
        Button("Search group").Click();
        page.WaitForAssertion(() => Assert.Equal(expected, string.Join(",", Cards(page).Order())));

        // The remounted page shows the same filtered list, so the search terms outlive the
        // component.
        var next = Remount();
        next.WaitForAssertion(() => Assert.Equal(expected, string.Join(",", Cards(next).Order())));
    }

    [Fact]
    public async Task Past_the_groups_limit_adding_warns_but_editing_stays_open()
    {
        await SignedInWith(("Only", []));
        // The limit changes only on the backend; signing in again brings it to the client, and the
        // one existing group already reaches it.
        BackendStore.Find(me)!.Settings.Limits.General_MaxAllowedGroups = 1;
        await SignInAsync(me);
        var page = Page();
        Button("Add group").Click();
        Root.WaitForAssertion(() => Assert.Contains("You've reached the limit of 1 max. groups.", Root.Markup));
        // The warning comes instead of the add form, yet Edit on the existing group still opens
        // the form.
        Assert.Empty(page.FindAll("#UsernameSearch"));
        Button("Edit group").Click();
        Assert.NotEmpty(page.FindAll("#UsernameSearch"));
    }
}
