/*
 * A value for each notification item, collected under one notification id by the root class.
 */
using System.Collections.Generic;

namespace EventApp.Core.Model
{
    public class ScalingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemValue { get; set; }
    }

    public class ScalingDialougeResponseRoot
    {
        public List<ScalingDialougeResponse> scalingDialougeResponses { get; set; }
        public int notificationId { get; set; }
    }
}
