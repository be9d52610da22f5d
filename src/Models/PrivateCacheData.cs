/*
 * Per-user cache of session state: current discussion ids, last-cache markers stored as nullable
 * longs, search terms, timeline counts, invitation codes, log types and a user form.
 */
using System;
using System.Collections.Generic;
using Landeza.Shared.Data;
using Landeza.Shared.LogsModels;
using Landeza.Shared.User;

namespace Landeza.Client.SharedComponents.Models;

public class PrivateCacheData
{
    public string? CurrentDiscussionId { get; set; }
    public string? CurrentEDiscussionId { get; set; }
    public Guid? UpdatingDiscussionGroupId { get; set; }
    public long? LastCacheViewDiscussion { get; set; }
    public long? LastCacheViewEDiscussion { get; set; }
    public long? LastCacheViewLogs { get; set; }
    public long? LastCacheStoredFile { get; set; }
    public string? SearchUser { get; set; }
    public string? SearchGroup { get; set; }
    /// <summary>
    /// Counts of timeline events and categories are kept separately for local and synced data, and
    /// all four start at zero.
    /// </summary>
    public int LocalTimelinesEventsCount { get; set; }
    public int LocalTimelinesCategoriesCount { get; set; }
    public int SyncedTimelinesEventsCount { get; set; }
    public int SyncedTimelinesCategoriesCount { get; set; }
    /// <summary>
    /// Both invitation code lists start empty rather than null, so callers can add to them without
    /// a null check.
    /// </summary>
    public List<string> DiscussionsInvitationCodes { get; set; } = [];
    public List<string> ConfrontationInvitationCodes {get;set;} = [];
    public IReadOnlyList<LogType> LogTypes { get; set; } = [];
    public UserForm? UserForm { get; set; }
}
