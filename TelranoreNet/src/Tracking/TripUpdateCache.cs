/*
 * Keeps the latest trip update per linked message id, so a later update for the same id replaces
 * the earlier one. Lookups of unknown ids return null, and removals of null or unknown ids are
 * ignored.
 */
using System.Collections.Generic;
using NLog;
using PubNubSdk.Messages;

namespace Telranor.eNet.Tracking
{
    public class TripUpdateCache
    {
        private readonly Dictionary<int, TripUpdate> _cache = new Dictionary<int, TripUpdate>();

        public void Add(TripUpdate update)
        {
            // Updates not flagged to update their linked message are never stored.
            if (!update.UpdateLinkedMessageId)
            {
                return;
            }

            if (_cache.ContainsKey(update.LinkedMessageId))
            {
                _cache[update.LinkedMessageId] = update;
            }
            else
            {
                _cache.Add(update.LinkedMessageId, update);
            }
        }

        public TripUpdate Get(int linkedMessageId)
        {
            if (_cache.ContainsKey(linkedMessageId))
            {
                return _cache[linkedMessageId];
            }

            return null;
        }

        public void Remove(int? linkedMessageId)
        {
            if (!linkedMessageId.HasValue)
            {
                return;
            }

            if (_cache.ContainsKey(linkedMessageId.Value))
            {
                _cache.Remove(linkedMessageId.Value);
            }
        }
    }
}
