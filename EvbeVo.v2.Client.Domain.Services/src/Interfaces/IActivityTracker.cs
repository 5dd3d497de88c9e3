/*
 * Contract for the activity tracker. Init sets up the list and the timers, the AddActivity
 * overloads record entries, and the Get methods filter them. Load, Save, Rollover and Delete
 * handle storage and pruning, and each reports success as a bool.
 */
using EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.Interfaces
{
	public interface IActivityTracker
	{
		/// <summary>
		/// ActivityTracker creates Activities here, so this must be awaited before any other member
		/// is used.
		/// </summary>
		Task Init(bool checkRollover = false);
		/// <summary>
		/// The live list itself, not a copy, so changes made by callers affect the tracker.
		/// </summary>
		List<ActivityItem> Activities { get; }
		DateTimeOffset InitializationTimestamp { get; }
		Dictionary<string, ActivityType> ObjectsToTrack { get; }
		void AddActivity(ActivityItem activityItem);
		void AddActivity(ActivityType activityType, DateTimeOffset activityTimestamp, string targetId, RelatedObjectType relatedObjectType, string relatedObjectKey);
		void AddActivity(ActivityType activityType, string targetId);
		bool Delete();
		List<ActivityItem> GetActiviesOnObject(string targetId);
		List<ActivityItem> GetActivitiesOnObject(ActivityType type, string TargetId);
		List<ActivityItem> GetRelatedActivities(RelatedObjectType relatedObjectType, string relatedObjectKey);
		List<ActivityItem> GetRelatedActivities(RelatedObjectType relatedObjectType);
		Task<bool> Load();
		Task<bool> Rollover();
		Task<bool> Save();
	}
}
