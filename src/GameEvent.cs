using System;

namespace Renlenia
{
    /// <summary>
    /// 開催イベント (gv が持つイベント一覧の一件)
    /// </summary>
    public class GameEvent
    {
        public string EventId { get; set; }

        /// <summary>Text id of the event's name.</summary>
        public string Name { get; set; }

        /// <summary>Text id of the event's description.</summary>
        public string Description { get; set; }

        /// <summary>Asset id of the banner sprite (AssetBundleManager.load).</summary>
        public string EventBannerId { get; set; }

        public bool IsCollabo { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

    }
}
