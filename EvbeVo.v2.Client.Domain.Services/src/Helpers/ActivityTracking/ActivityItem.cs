/*
 * Immutable record of one tracked activity: what kind it was, when it happened, the id it targets
 * and any related objects as type and id pairs.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Services.Helpers.ActivityTracking{
    public struct ActivityItem {
        public ActivityType ActivityType { get; }
        public DateTimeOffset ActivityTimestamp { get; }
        public string TargetId { get; }
        public (RelatedObjectType objectType, string Id)[] Related { get; }

        /// <summary>
        /// Called with no related pairs, Related is an empty array rather than null.
        /// </summary>
        public ActivityItem(ActivityType activityType, DateTimeOffset activityTimestamp, string targetId, params (RelatedObjectType objectType, string Id) [] related){
            ActivityType = activityType;
            ActivityTimestamp = activityTimestamp;
            TargetId = targetId;
            Related = related;
        }
    }
}
