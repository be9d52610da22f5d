/*
 * Shows the signed-in user's groups and opens a form to add or edit one. MyGroups holds the full
 * list and TempMyGroups the filtered copy that is displayed. Online, groups come from UserService
 * and are copied into the "UserGroups" local store. Offline, they are read back from that store,
 * and adding, editing and deleting are skipped. The last search terms live in PrivateCacheData,
 * which is read at start and saved after each online load or search, so a saved search is replayed
 * after loading and after a group is saved.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Landeza.Client.SharedComponents.Components;
using Landeza.Client.SharedComponents.Helpers;
using Landeza.Client.SharedComponents.Models;
using Landeza.Client.SharedComponents.Models.Enums;
using Landeza.Client.SharedComponents.Models.User;
using Landeza.Client.SharedComponents.Services;
using Landeza.Client.SharedComponents.Storage;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Pages;

[Authorize(Policy = "isUser")]
public class MyGroupsBase : LocalizableComponentBase, IDisposable
{
    [Inject] private NavigationManager Navigation { get; set; } = default!;
    [Inject] protected AppStatusService Status { get; set; } = default!;
    [Inject] private UserService UserService { get; set; } = default!;
    [Inject] private IAuthenticationService AuthenticationService { get; set; } = default!;
    [Inject] private ILoggingService Logger { get; set; } = default!;
    [Inject] private IUpdatedStorage<DefaultDbDexieStorage> UpdatedStorage { get; set; } = default!;

    /// <summary>
    /// Full list of groups as loaded; Search only reads it, and DeleteGroup removes an entry after
    /// the server confirms the delete.
    /// </summary>
    protected List<ViewUserGroup> MyGroups = new();
    /// <summary>
    /// Filtered copy shown on the page; it is always replaced with a new list, never edited in
    /// place.
    /// </summary>
    protected List<ViewUserGroup> TempMyGroups = new();
    protected string? SearchGroup;
    protected string? SearchUser;
    /// <summary>
    /// Local record of the last search terms; Search writes into it, so it must be loaded by
    /// OnInitializedAsync before Search runs.
    /// </summary>
    private PrivateCacheData? PrivateCacheData;
    protected bool IsGroupFormOpen;
    protected UpsertUserGroupForm GroupForm = new();
    protected List<KnownUser> GroupAllUsers = new();
    /// <summary>
    /// True when the open form adds a new group, false when it edits an existing one.
    /// </summary>
    protected bool IsGroupFormInsert;

    protected override async Task OnInitializedAsync()
    {
        Logger.Process("INITIALIZING_ ASYNC {0}", nameof(MyGroupsBase));
        CascadingState.MainLayout?.Refresh();

        try
        {
            // Restores the terms from an earlier visit before any list is loaded, so the replayed
            // Search below filters with them.
            PrivateCacheData = await UpdatedStorage.GetLocal<PrivateCacheData>("PrivateCacheData");
            SearchUser = PrivateCacheData.SearchUser;
            SearchGroup = PrivateCacheData.SearchGroup;

            // Offline, only the local copy is read, and the method returns early.
            if (!CascadingState.State.IsOnline)
            {
                await loadViewGroupsOffline();

                // A search is replayed only when there are groups to filter and at least one term
                // is set; otherwise TempMyGroups stays the full list.
                if (MyGroups.Count > 0)
                    if (!string.IsNullOrEmpty(SearchUser) || !string.IsNullOrEmpty(SearchGroup))
                        await Search();

                IsLoading = false;
                return;
            }
            await LoadGroups();

            if (MyGroups.Count > 0)
                if ((!string.IsNullOrEmpty(SearchUser) || !string.IsNullOrEmpty(SearchGroup)))
                    await Search();
        }
        catch(Exception ex)
        {
            SUtility.AddException(Snackbar, ex);
            await Logger.ProcessError(ex, "MyGroupsBase.OnInitializedAsync");
        }
        finally
        {
            // Runs on every exit, including the early offline return and after an exception, so
            // the loading state is always cleared.
            IsLoading = false;
        }
    }

    public void Dispose()
    {
        Logger.Process("DISPOSING_ {0}", nameof(MyGroupsBase));
    }

    protected async Task LoadGroups()
    {
        try
        {
            if(!CascadingState.State.IsOnline)
                MyGroups = await UpdatedStorage.GetAll<ViewUserGroup>("UserGroups");

            else
            {
                MyGroups = await UserService.GetUserGroups();

                // A non-empty server list replaces the stored copy. An empty one clears the store,
                // and then its cache, so groups that no longer exist are not shown offline.
                if (MyGroups.Count > 0)
                    await UpdatedStorage.SetAll("UserGroups", MyGroups, false);
                else
                {
                    if(CascadingState.State.IsOnline)
                    {
                        if(await UpdatedStorage.DbStorage.DeleteAll("UserGroups"))
                            await UpdatedStorage.RefreshCacheOnly<ViewUserGroup>("UserGroups");
                    }
                    else
                        MyGroups = await UpdatedStorage.GetAll<ViewUserGroup>("UserGroups");
                }

                await UpdatedStorage.SetLocal("PrivateCacheData", PrivateCacheData);
            }
            // Resets the view to the unfiltered list; callers run Search afterwards when terms are
            // set.
            TempMyGroups = MyGroups.ToList();

            IsLoading = false;
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "MyGroupsBase.LoadGroups");
        }
    }

    protected async Task Search()
    {
        try
        {
            // Trimming lets a field that holds only spaces count as empty below.
            SearchGroup = SearchGroup?.Trim();
            SearchUser = SearchUser?.Trim();

            // When both fields are blank after trimming, the filter is removed and the saved terms
            // are cleared. Example: "  " in each box becomes "", so every group shows again.
            if (SearchUser == "" && SearchGroup == "")
            {
                TempMyGroups = MyGroups.ToList();
                PrivateCacheData!.SearchUser = null;
                PrivateCacheData!.SearchGroup = null;
                await UpdatedStorage.SetLocal("PrivateCacheData", PrivateCacheData);
                return;
            }

            var hasUsersToSearch = !String.IsNullOrEmpty(SearchUser);
            var hasGroupsToSearch = !String.IsNullOrEmpty(SearchGroup);
            // SUtility.IsList tells a list of names from a single name, which decides between
            // whole-name list matching and single-term matching below.
            var hasMultipleUsers = hasUsersToSearch ? SUtility.IsList(SearchUser!) : false;
            var hasMultipleGroups = hasGroupsToSearch ? SUtility.IsList(SearchGroup!) : false;

            // Terms are de-duplicated and lowercased once here, so the filter compares lowercased
            // names.
            var users = hasUsersToSearch ? SUtility.SplitList(SearchUser!).Distinct().Select(u => u.ToLower()).ToList() : new List<string>();
            var groups = hasGroupsToSearch ? SUtility.SplitList(SearchGroup!).Distinct().Select(g => g.ToLower()).ToList() : new List<string>();

            TempMyGroups = MyGroups.Where(ug =>
            {
                // With both fields set, a group's whole name must be in the group terms and at
                // least one member must be in the user terms. Example: the group term "ops" and
                // the user term "ann" keep "Ops" if "Ann" is a member, but not "Ops Team".
                if (hasUsersToSearch && hasGroupsToSearch)
                    return (groups.Contains(ug!.Name.ToLower()) && users.Any(u => ug!.Users.Any(uu => uu.UserName.ToLower() == u)));
                else if (hasUsersToSearch && !hasGroupsToSearch)
                {
                    // A single user term must equal a member's UserName exactly, including case.
                    // Several terms are compared lowercased.
                    if (!hasMultipleUsers)
                        return ug!.Users.Any(u => u.UserName == SearchUser);
                    else
                        return users.Any(u => ug!.Users.Any(uu => uu.UserName.ToLower() == u));      

                }
                else if (!hasUsersToSearch && hasGroupsToSearch)
                {
                    // A single group term matches any name that contains it, ignoring case, so
                    // "dev" finds "DevOps". Several terms need whole-name matches.
                    if(!hasMultipleGroups)
                        return ug!.Name.ToLower().Contains(SearchGroup!.ToLower());
                    else
                        return groups.Contains(ug!.Name.ToLower());
                }
                else
                    return true;        

            }).ToList();

            // Stores the trimmed terms so the same filter is restored on the next visit.
            PrivateCacheData!.SearchUser = SearchUser;
            PrivateCacheData!.SearchGroup = SearchGroup;
            await UpdatedStorage.SetLocal("PrivateCacheData", PrivateCacheData);
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "MyGroupsBase.Search");
        }
    }

    protected async Task UpsertGroup(Guid groupId = default)
    {
        try
        {
            if(!CascadingState.State.IsOnline)
                return;

            // Only a new group (default id) counts against the limit, so editing still works at
            // the cap. Example: with a limit of 5 and 5 groups loaded, adding is refused with a
            // warning.
            if(groupId == default && MyGroups.Count >= CascadingState.User.Settings.Limits.General_MaxAllowedGroups)
            {
                SUtility.AddWarning(Snackbar, Localizer["You've reached the limit of {0} max. groups.", CascadingState.User.Settings.Limits.General_MaxAllowedGroups]);
                return;
            }

            UpsertUserGroupForm form = new UpsertUserGroupForm();
            if (groupId != default)
            {
                // First throws if the id is not in MyGroups; the exception is caught and logged
                // below.
                var group = MyGroups.First(ugs => ugs.Id == groupId);
                form.Id = groupId;
                form.Name = group.Name;
                form.Users = group.Users.Select(u => u.UserName).ToList();
            }
            GroupForm = form;

            // Offers every distinct user name found across all loaded groups as a member
            // suggestion.
            GroupAllUsers = MyGroups.SelectMany(ugs => ugs.Users.Select(u => u.UserName)).Distinct().Select(user => new KnownUser() { UserName = user }).ToList();

            IsGroupFormInsert = groupId == default;
            IsGroupFormOpen = true;
            StateHasChanged();
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "MyGroupsBase.UpsertGroup");
        }
    }

    protected void CancelGroupForm()
    {
        IsGroupFormOpen = false;
    }

    protected async Task OnGroupUpserted()
    {
        IsGroupFormOpen = false;
        // Reloads from the server so the list shows the saved group, then replays the current
        // search.
        await LoadGroups();

        if (MyGroups.Count > 0)
            if ((!string.IsNullOrEmpty(SearchUser) || !string.IsNullOrEmpty(SearchGroup)))
                await Search();

        StateHasChanged();
    }

    protected async Task DeleteGroup(Guid groupId)
    {
        try
        {
            if(!CascadingState.State.IsOnline)
                return;

            // groupName is null when the id is not in the list; the popup is still shown.
            string? groupName = MyGroups.FirstOrDefault(ug => ug.Id == groupId)?.Name;

            var answer = await DialogService.ShowPopup(Localizer["The group named '{0}' is about to be deleted.<br>Do you confirm?", groupName], PopupType.YesNo, PopupStyle.Warning);

            if (answer == PopupAnswer.Cancel || answer == PopupAnswer.No)
                return;

            var deleteResult = await UserService.DeleteUserGroup(groupId);

            if (!deleteResult.IsValid)
            {
                await Logger.ProcessError(deleteResult.Exception ?? new Exception(deleteResult.ErrorMessage), "MyGroupsBase.DeleteGroup");
                SUtility.AddResponseError(Snackbar, deleteResult);
                return;
            }

            // The local list changes only after the server confirms the delete.
            MyGroups.RemoveAt(MyGroups.FindIndex(ug => ug.Id == groupId));

            // The displayed list is rebuilt only when the local store reports the row deleted.
            if(await UpdatedStorage.DbStorage.DeleteOne("UserGroups", groupId))
            {
                await UpdatedStorage.RefreshCacheOnly<ViewUserGroup>("UserGroups");
                TempMyGroups = MyGroups.ToList();
            }
        }
        catch (Exception ex)
        {
            await Logger.ProcessError(ex, "MyGroupsBase.DeleteGroup");
        }
    }

    /// <summary>
    /// Reads groups from the local store only and resets the view to that full list.
    /// </summary>
    private async ValueTask loadViewGroupsOffline()
    {
        try
        {
            MyGroups = await UpdatedStorage.GetAll<ViewUserGroup>("UserGroups");
            TempMyGroups = MyGroups.ToList();
        }
        catch(Exception ex)
        {
            await Logger.ProcessError(ex, "MyGroupsBase.loadViewGroupsOffline");
        }
    }
}
