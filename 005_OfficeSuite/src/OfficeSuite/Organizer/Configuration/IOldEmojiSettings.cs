using QuareFen.Configuration;
using System.ComponentModel;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
    public partial interface IOldEmojiSettings 
    {

		/// <summary>
		/// Gets or sets the recently used emojis.
		/// </summary>
		[DefaultValue("\uD83D\uDE00+\uD83E\uDD23+\uD83D\uDE42+\uD83D\uDE09+\uD83E\uDD70+\uD83D\uDE18+\uD83D\uDE0B+\uD83D\uDE10+\uD83D\uDC4B+\uD83D\uDC4D+\uD83E\uDD1D+\uD83D\uDC4F")]
		string RecentEmojis { get; set; }

	}
}
