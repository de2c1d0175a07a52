/*
 * A rank for each notification item, collected under one notification id by the root class.
 */
using System.Collections.Generic;

namespace EventApp.Core.Model
{
    public class RankingDialougeResponse
    {
        public int NotificationItemId { get; set; }
        public int NotificationItemRank { get; set; }
    }
    public class RankingDialougeResponseRoot
    {
        public List<RankingDialougeResponse> rankingDialougeResponses { get; set; }
        public int notificationId { get; set; }
    }
}
