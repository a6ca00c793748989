using System;
using System.Collections.Generic;

/// <summary>
/// Holiday campaigns by name, each active from one day of the year to another (local time, both days
/// included).
/// </summary>
public class HolidayEventRewardManager
{
	private class Period
	{
		public int FromMonth, FromDay, ToMonth, ToDay;
	}

	private readonly Dictionary<string, Period> campaigns = new Dictionary<string, Period>
	{
		{ "Holloween", new Period { FromMonth = 10, FromDay = 1, ToMonth = 10, ToDay = 31 } },
	};

	public bool IsCampaignActive(string campaignName)
	{
		Period period;
		if (!campaigns.TryGetValue(campaignName, out period))
		{
			return false;
		}

		DateTime today = DateTime.Now.Date;
		DateTime from = new DateTime(today.Year, period.FromMonth, period.FromDay);
		DateTime to = new DateTime(today.Year, period.ToMonth, period.ToDay);
		return today >= from && today <= to;
	}
}
