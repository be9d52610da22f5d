/*
 * Observable holder for user groups and the current month's owned discussion count, where each
 * setter raises OnChange only when the value differs.
 */
using System;
using System.Collections.Generic;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Models;

public class SharedData
{
    List<ViewUserGroup> groups = [];
    public List<ViewUserGroup> Groups
    {
        get => groups;
        set
        {
            // Groups are compared by reference, so changing the same list in place raises no event
            // and only assigning a different list does.
            if (groups == value)
                return;
                
            groups = value;
            NotifyDataChanged();
        }
    }

    int currentMonthOwnedDiscussionsCount;
    
    public int CurrentMonthOwnedDiscussionsCount
    {
        get => currentMonthOwnedDiscussionsCount;
        set
        {
            if (currentMonthOwnedDiscussionsCount == value)
                return;
                
            currentMonthOwnedDiscussionsCount = value;
            NotifyDataChanged();
        }
    }
    
    public event Action? OnChange;

    protected void NotifyDataChanged() => OnChange?.Invoke();
}
