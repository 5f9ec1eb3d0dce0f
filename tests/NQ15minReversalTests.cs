/*
 * Runs NQ15minReversal through the stub host as Program does: each case builds a fresh strategy,
 * calls SetDefaults, changes settings, calls Configure, sets the shared NQ instrument and runs it
 * over bars from Build. The assertions then read what the stubs recorded: orders, trades, drawings
 * by tag, painted bars, chart indicators and added series. Settings change before Configure, since
 * the series added there depend on them. Build gives every series the same bars at the same times,
 * and Run updates equal times in series order, so each minute reaches the primary series first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.NinjaScript.Strategies;
using Xunit;

namespace Tests
{
	public class NQ15minReversalTests
	{
		/// <summary>
		/// One point on one contract is worth $20 in the stub's trade profit, and a tick is 0.25 of
		/// a point, so 4 ticks make one point.
		/// </summary>
		private static readonly Instrument Nq = new Instrument { FullName = "NQ", MasterInstrument = new MasterInstrument { TickSize = 0.25, PointValue = 20 } };

		// 200 flat 1-minute bars at 100 up to `from` (the strategy's warm-up), then the given open, high,
		// low, close quadruples from `from` on; one Bars for each series.
		private static Bars[] Build(int series, string from, string bars = "")
		{
			double[] ohlc = bars.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			DateTime start = new DateTime(2024, 3, 4) + TimeSpan.Parse(from);
			Bars[] result = new Bars[series];
			for (int s = 0; s < series; s++)
			{
				result[s] = new Bars();
				for (int i = -200; i < 0; i++)
					result[s].Add(start.AddMinutes(i), 100, 100, 100, 100);
				// i / 4 is the bar's minute offset: "110 112 104 105 103 109 102 108" from 10:00
				// gives bar 200 at 10:00 (open 110, close 105) and bar 201 at 10:01 (open 103,
				// close 108), after warm-up bars 0 to 199.
				for (int i = 0; i < ohlc.Length; i += 4)
					result[s].Add(start.AddMinutes(i / 4), ohlc[i], ohlc[i + 1], ohlc[i + 2], ohlc[i + 3]);
			}
			return result;
		}

		[Fact]
		public void SetupGivesDefaultsSeriesAndChartIndicators()
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			Assert.Equal(new object[] { 1, 8, 17, 19, 140, 140, 1000.0, "09:30", "14:15", "BottomRight", "CornflowerBlue" },
				new object[] { s.Qty, s.EMA1Period, s.EMA2Period, s.EMA3Period, s.ProfitTargetLong, s.FixedStopShort, s.Max_Loss, s.StartTime.ToString("HH:mm"), s.EndTime.ToString("HH:mm"), s.DrawType.ToString(), s.BackGroundColor.ToString() });
			Assert.True(s.UseFixedStop && !s.UseTrailingStop && !s.UseATR && !s.UseEMACrossFilter && !s.UseMicroCrossover);
			Assert.Equal(s.Name, s.DisplayName);
			// The added series are known right after Configure, but chart indicators only after
			// Run, which moves the strategy to DataLoaded; two Bars are built because one series
			// is added.
			s.SetState(State.Configure);
			Assert.Equal(new[] { "Minute 1" }, s.AddedDataSeries);
			s.Instrument = Nq;
			s.Run(Build(2, "10:00"));
			Assert.Equal(new[] { "EMA 8 Blue" }, s.ChartIndicators.Select(i => i.GetType().Name + " " + i.Period + " " + i.Plots[0].Brush));

			s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			// With these two options on, Configure adds a 15-tick MNQ series and Run adds two more
			// EMAs, so three Bars are built.
			s.UseMicroCrossover = true;
			s.UseEMACrossFilter = true;
			s.SetState(State.Configure);
			Assert.Equal(new[] { "Minute 1", "MNQ xx-xx Tick 15" }, s.AddedDataSeries);
			s.Instrument = Nq;
			s.Run(Build(3, "10:00"));
			Assert.Equal(new[] { "EMA 8 Blue", "EMA 17 Red", "EMA 19 Green" }, s.ChartIndicators.Select(i => i.GetType().Name + " " + i.Period + " " + i.Plots[0].Brush));
		}

		[Fact]
		public void ReversalBarDrawsArrowPaintsBarAndEntersAboveTheHigh()
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.SetState(State.Configure);
			s.Instrument = Nq;
			// Bar 200 falls from 110 to 105 and bar 201 rises from 103 to 108; the tag Long201
			// names the signal bar, and the expected arrow at 101.5 sits two ticks under its low
			// of 102.
			s.Run(Build(2, "10:00", "110 112 104 105 103 109 102 108 108 110 107 109"));
			Assert.Equal(101.5, ((ArrowUp)s.DrawObjects["Long201"]).Y);
			Assert.Equal(new[] { "10:01 Lime" }, s.BarBrushes.Select(b => b.Key.ToString("HH:mm") + " " + b.Value));
			Order order = s.Orders.Single();
			// The stop of 109.25 is one tick over the signal bar's high of 109; bar 202 reaches
			// 110, so the stub fills it.
			Assert.Equal(new object[] { "Long Entry", OrderType.StopLimit, 109.25, 109.25, OrderState.Filled },
				new object[] { order.Name, order.OrderType, order.LimitPrice, order.StopPrice, order.OrderState });
		}

		// Each near miss breaks one condition of the rule; every case runs with and without the EMA cross filter.
		[Theory]
		[InlineData("10:00", "Long Entry StopLimit 109.25", "110 112 104 105 103 109 102 108")]
		[InlineData("10:00", "Long Entry Market 0", "110 112 104 105 103 108 102 108")]
		[InlineData("10:00", "Short Entry StopLimit 90.75", "90 96 88 95 97 98 91 92")]
		[InlineData("10:00", "Short Entry Market 0", "90 96 88 95 97 98 92 92")]
		[InlineData("09:28", "", "110 112 104 105 103 109 102 108")]
		[InlineData("09:29", "Long Entry StopLimit 109.25", "110 112 104 105 103 109 102 108")]
		[InlineData("14:14", "Long Entry StopLimit 109.25", "110 112 104 105 103 109 102 108")]
		[InlineData("14:15", "", "110 112 104 105 103 109 102 108")]
		[InlineData("09:29", "Short Entry StopLimit 90.75", "90 96 88 95 97 98 91 92")]
		[InlineData("14:14", "Short Entry StopLimit 90.75", "90 96 88 95 97 98 91 92")]
		[InlineData("10:00", "", "105 112 104 110 103 109 102 108")]
		[InlineData("10:00", "", "110 112 104 105 108.5 109 102 108")]
		[InlineData("10:00", "", "110 112 104 105 105 109 104 108")]
		[InlineData("10:00", "", "110 112 104 105 101 104 100 104")]
		[InlineData("10:00", "", "110 110 110 110 110 110 110 110 110 110 110 110 112 113 100 101 100 104 99 103.5")]
		[InlineData("10:00", "", "110 112 104 105 103 112 102 108")]
		[InlineData("10:00", "", "95 96 88 90 97 98 91 92")]
		[InlineData("10:00", "", "90 96 88 95 91.5 98 91 92")]
		[InlineData("10:00", "", "90 96 88 95 95 96 91 92")]
		[InlineData("10:00", "", "90 96 88 95 99 100 96 96")]
		[InlineData("10:00", "", "90 90 90 90 90 90 90 90 90 90 90 90 88 100 87 99 100 101 96 96.5")]
		[InlineData("10:00", "", "90 96 88 95 97 98 88 92")]
		public void EntryRule(string from, string expected, string bars)
		{
			foreach (bool filter in new[] { false, true })
			{
				NQ15minReversal s = new NQ15minReversal();
				s.SetState(State.SetDefaults);
				s.UseEMACrossFilter = filter;
				s.SetState(State.Configure);
				s.Instrument = Nq;
				s.Run(Build(2, from, bars));
				// Market orders show a stop of 0 because Submit stores 0 for both prices. The
				// signal bar comes a minute after from: 09:30 and 14:15 trade, 09:29 and 14:16
				// don't, so both ends of the default window count. A signal high equal to its
				// close, 108, gives a market order instead of a stop-limit.
				Assert.Equal(expected, string.Join(" | ", s.Orders.Select(o => o.Name + " " + o.OrderType + " " + o.StopPrice)));
			}
		}

		// A reversal in a falling market (long) or a rising one (short): the slow EMA is on the wrong side.
		[Theory]
		[InlineData("90 90 90 90 90 90 90 90 90 90 90 90 96 97 91 92 91 95 90 95")]
		[InlineData("110 110 110 110 110 110 110 110 110 110 110 110 104 109 103 108 109 110 105 105")]
		public void EmaCrossFilterBlocksEntriesAgainstTheCross(string bars)
		{
			foreach (bool filter in new[] { false, true })
			{
				NQ15minReversal s = new NQ15minReversal();
				s.SetState(State.SetDefaults);
				s.UseEMACrossFilter = filter;
				s.SetState(State.Configure);
				s.Instrument = Nq;
				s.Run(Build(2, "10:00", bars));
				// With the filter off each pattern gives its one entry, so a count of 0 with it on
				// shows the filter alone blocked it.
				Assert.Equal(filter ? 0 : 1, s.Orders.Count);
			}
		}

		[Fact]
		public void MicroCrossoverEntersOnMicroBarsAboveTheLatestMinuteBar()
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.UseMicroCrossover = true;
			s.SetState(State.Configure);
			s.Instrument = Nq;
			Bars[] primaryAndMinute = Build(2, "10:00", "100 100 100 100 100 111 99 100 100 112 99 100");
			// The third series has no bar after 10:01, so the fill comes from a 10:02 bar of the
			// first two series, whose high of 112 passes 111.25. That stop is one tick over 111,
			// the high of the minute series' 10:01 bar, which has already updated when the third
			// series' 10:01 bar arrives.
			s.Run(primaryAndMinute[0], primaryAndMinute[1], Build(1, "10:00", "110 112 104 105 103 109 102 108")[0]);
			Assert.Equal(new[] { "Long Entry StopLimit 111.25 Filled" }, s.Orders.Select(o => o.Name + " " + o.OrderType + " " + o.StopPrice + " " + o.OrderState));
		}

		// The signal bar's stop-limit entry, then the next primary bar.
		[Theory]
		[InlineData(OrderState.Cancelled, "110 112 104 105 103 109 102 108 108 109 107 107.5")]
		[InlineData(OrderState.Cancelled, "110 112 104 105 103 109 102 108 100 101 99 100.5")]
		[InlineData(OrderState.Working, "110 112 104 105 103 109 102 108 108 109 107 108.5")]
		[InlineData(OrderState.Cancelled, "90 96 88 95 97 98 91 92 92 93 91 92.5")]
		[InlineData(OrderState.Cancelled, "90 96 88 95 97 98 91 92 100 101 99 99.5")]
		[InlineData(OrderState.Working, "90 96 88 95 97 98 91 92 92 93 91 91.5")]
		public void WorkingEntryIsCancelledByADownBarOrACloseAcrossTheEma(OrderState expected, string bars)
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.SetState(State.Configure);
			s.Instrument = Nq;
			s.Run(Build(2, "10:00", bars));
			// No third bar reaches the stop, since long highs stay under 109.25 and short lows
			// over 90.75, so the order is either still Working or cancelled, and no trade exists.
			Assert.Equal(expected, s.Orders.Single().OrderState);
			Assert.Empty(s.SystemPerformance.AllTrades);
		}

		// A market entry at the signal bar's close, then the bars that take it out.
		[Theory]
		[InlineData("Fixed", 143, 700, "110 112 104 105 103 108 102 108 108 112 106 111 111 114 105 106 106 145 106 140")]
		[InlineData("Trailing", 105.75, -45, "110 112 104 105 103 108 102 108 108 112 106 111 111 114 105 106 106 145 106 140")]
		[InlineData("Trailing", 101.75, -125, "110 112 104 105 103 108 102 108 108 110 102 109 109 110 101 102")]
		[InlineData("Trailing", 73, -700, "110 150 104 105 75 108 70 108 108 112 72 111")]
		[InlineData("Trailing", 94.25, -45, "90 96 88 95 97 98 92 92 92 94 88 89 89 95 86 94")]
		[InlineData("ATR", 110.75, 55, "110 112 104 105 103 108 102 108 108 112 106 111 111 114 105 106 106 145 106 140")]
		public void StopsAndTargetsFollowTheStopMode(string mode, double exitPrice, double profit, string bars)
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.UseFixedStop = mode == "Fixed";
			s.UseTrailingStop = mode == "Trailing";
			s.UseATR = mode == "ATR";
			s.SetState(State.Configure);
			s.Instrument = Nq;
			s.Run(Build(2, "10:00", bars));
			// Each case enters at market at the signal bar's close and the stub books (exit minus
			// entry) times direction times 20: fixed exits at 143, which is 108 plus 140 ticks,
			// for (143 - 108) x 20 = 700; the short trailing case enters at 92 and exits at 94.25
			// for -(94.25 - 92) x 20 = -45.
			Trade trade = s.SystemPerformance.AllTrades.Single();
			Assert.Equal(new[] { exitPrice, profit }, new[] { trade.ExitPrice, trade.ProfitCurrency });
		}

		[Theory]
		[InlineData(true, true, false, "Error1")]
		[InlineData(false, true, true, "Error1")]
		[InlineData(false, false, false, "Error2")]
		public void StopOptionCheckShowsBannerAndTakesNoTrade(bool atr, bool fixedStop, bool trailing, string banner)
		{
			foreach (bool micro in new[] { false, true })
			{
				NQ15minReversal s = new NQ15minReversal();
				s.SetState(State.SetDefaults);
				s.UseATR = atr;
				s.UseFixedStop = fixedStop;
				s.UseTrailingStop = trailing;
				s.UseMicroCrossover = micro;
				s.SetState(State.Configure);
				s.Instrument = Nq;
				// The last bar spans 60 to 145, so any entry or exit would show; the test expects
				// the banner tag and no orders at all, with and without the micro series.
				s.Run(Build(micro ? 3 : 2, "10:00", "110 112 104 105 103 108 102 108 108 145 60 140"));
				Assert.Contains(banner, s.DrawObjects.Keys);
				Assert.Empty(s.Orders);
			}
		}

		// Day one: a 1-point trade passes the $10 limit, and a later signal is not taken. Day two trades again.
		[Theory]
		[InlineData("Maximum Daily Loss", "-20", "108 108.5 106 107")]
		[InlineData("Maximum Daily Profit", "20", "108 110 107.5 109.5")]
		public void DailyLimitStopsEntriesForTheRestOfTheDay(string banner, string pnl, string exitBar)
		{
			// From 23:50 day one runs to 23:58: the signal bar at 23:51 closes at its high of 108
			// for a market entry at 108, and the exit bar at 23:52 hits 107 or 109, one point
			// either side, for -20 or +20; the reversal at 23:55 and 23:56 is the signal not
			// taken.
			string day1 = "110 112 104 105 103 108 102 108 " + exitBar + " 100 100 100 100 100 100 100 100 110 112 104 105 103 108 102 108 100 100 100 100 100 100 100 100";
			string day2 = " 100 100 100 100 110 112 104 105 103 108 102 108";
			foreach (bool nextDay in new[] { false, true })
			{
				NQ15minReversal s = new NQ15minReversal();
				s.SetState(State.SetDefaults);
				s.StartTime = DateTime.Parse("00:00");
				s.EndTime = DateTime.Parse("23:59");
				s.FixedStopLong = 4;
				s.ProfitTargetLong = 4;
				s.Max_Loss = 10;
				s.Max_Profit = 10;
				s.SetState(State.Configure);
				s.Instrument = Nq;
				s.Run(Build(2, "23:50", nextDay ? day1 + day2 : day1));
				Assert.Equal(nextDay ? 2 : 1, s.Orders.Count);
				// On day two the new entry has no later bar to exit on, so today's P/L is $0 while
				// the total keeps day one's result.
				Assert.Equal(nextDay ? "Today's Realized P/L: $0\r\nTotal Realized P/L: $" + pnl : "Today's Realized P/L: $" + pnl + "\r\nTotal Realized P/L: $" + pnl,
					((TextFixed)s.DrawObjects["P/L information"]).Text);
				if (nextDay)
					Assert.Equal(new[] { true, false }, new[] { s.DrawObjects.ContainsKey("newsession"), s.DrawObjects.ContainsKey("MaxPnL") });
				else
					Assert.StartsWith(banner, ((TextFixed)s.DrawObjects["MaxPnL"]).Text);
			}
		}

		[Fact]
		public void SettingsAreSavedAndRestored()
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.BackGroundColor = Brushes.Red;
			s.EMA1Color = new Brush("#FF102030");
			s.StartTime = DateTime.Parse("10:45");
			s.Qty = 3;
			s.SLATR = 1.5;
			s.UseATR = true;
			s.UseFixedStop = false;
			s.DrawType = TextPosition.TopLeft;
			StringWriter xml = new StringWriter();
			new XmlSerializer(typeof(NQ15minReversal)).Serialize(xml, s);
			NQ15minReversal r = (NQ15minReversal)new XmlSerializer(typeof(NQ15minReversal)).Deserialize(new StringReader(xml.ToString()));
			// Untouched settings travel with their default values, so EMA2Color comes back as Red
			// and EndTime as 14:15.
			Assert.Equal(new object[] { "Red", "#FF102030", "Red", "10:45", "14:15", 3, 1.5, true, false, TextPosition.TopLeft, "NQ_15min_Reversal v2.0.5" },
				new object[] { r.BackGroundColor.ToString(), r.EMA1Color.ToString(), r.EMA2Color.ToString(), r.StartTime.ToString("HH:mm"), r.EndTime.ToString("HH:mm"), r.Qty, r.SLATR, r.UseATR, r.UseFixedStop, r.DrawType, r.Name });
		}

		[Fact]
		public void TradeWindowBarsGetSessionColor()
		{
			NQ15minReversal s = new NQ15minReversal();
			s.SetState(State.SetDefaults);
			s.StartTime = DateTime.Parse("10:01");
			s.EndTime = DateTime.Parse("10:02");
			s.S1Color = Brushes.Red;
			s.SetState(State.Configure);
			s.Instrument = Nq;
			s.Run(Build(2, "10:00", "100 100 100 100 100 100 100 100 100 100 100 100 100 100 100 100"));
			// BackBrush keys the stub's dictionary by bar time, so the second series' copy of each
			// minute overwrites the first's, and only 10:01 and 10:02, both ends of the window,
			// are painted.
			Assert.Equal(new[] { "10:01 Red", "10:02 Red" }, s.BackBrushes.Select(b => b.Key.ToString("HH:mm") + " " + b.Value));
		}
	}
}
