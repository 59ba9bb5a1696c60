/*
 * Keeps the newest Card for each case or message id in a dictionary. A later card with the same id
 * replaces the earlier one, and a card with neither id is ignored. RemoveOldCards evicts cards
 * created more than 24 hours before the current local time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Dashboard.Dtos;

namespace Telranor.eNet.Dashboard.Cards
{
	public class CardCache
	{
		private readonly Dictionary<int, Card> _cache = new Dictionary<int, Card>();

		public void Add(Card card)
		{
			if (!card.CaseOrMessageId.HasValue)
			{
				return;
			}
			if (_cache.ContainsKey(card.CaseOrMessageId.Value))
			{
				_cache[card.CaseOrMessageId.Value] = card;
			}
			else
			{
				_cache.Add(card.CaseOrMessageId.Value, card);
			}
		}

		public Card Get(int caseId)
		{
			return _cache.TryGetValue(caseId, out var c) ? c : null;
		}

		public void Remove(int caseId)
		{
			if (_cache.ContainsKey(caseId))
			{
				_cache.Remove(caseId);
			}
		}

		public void RemoveOldCards()
		{
			for (var i = _cache.Count - 1; i >= 0; i--)
			{
				var card = _cache.ElementAt(i).Value;
				// Example: a card created 25 hours ago is removed, while one created 23 hours ago
				// stays.
				if (DateTime.Now - card.CreatedTime > TimeSpan.FromHours(24))
				{
					if (card.CaseOrMessageId != null)
					{
						_cache.Remove(card.CaseOrMessageId.Value);	
					}
				}
			}
		}
	}
}
