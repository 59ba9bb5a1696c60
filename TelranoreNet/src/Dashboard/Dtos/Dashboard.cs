/*
 * Pairs a list of cards with the order to show them in.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Dashboard.Dtos
{
    public class Dashboard
    {
		public CardSortOrder CardSortOrder { get; set; }
		public List<Card> Cards { get; set; } = new List<Card>();
    }
}
