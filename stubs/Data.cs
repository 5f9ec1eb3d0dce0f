// Stands in for the host platform: the bars that the host loads for each series, in time order.
using System;
using System.Collections.Generic;
using NinjaTrader.NinjaScript;

namespace NinjaTrader.Data
{
	public enum BarsPeriodType
	{
		Tick,
		Minute
	}

	public enum MarketDataType
	{
		Last
	}

	public class Bars
	{
		private readonly List<DateTime>	times	= new List<DateTime>();
		private readonly List<double>	opens	= new List<double>();
		private readonly List<double>	highs	= new List<double>();
		private readonly List<double>	lows	= new List<double>();
		private readonly List<double>	closes	= new List<double>();

		public Bars()
		{
			CurrentBar	= -1;
			Time		= new Series<DateTime>(this, times);
			Open		= new Series<double>(this, opens);
			High		= new Series<double>(this, highs);
			Low			= new Series<double>(this, lows);
			Close		= new Series<double>(this, closes);
		}

		public int Count
		{
			get { return times.Count; }
		}

		public int CurrentBar { get; internal set; }

		public bool IsFirstBarOfSession
		{
			// A session here starts at each change of calendar date; the platform takes session
			// starts from the instrument's trading hours instead.
			get { return CurrentBar == 0 || times[CurrentBar].Date != times[CurrentBar - 1].Date; }
		}

		internal Series<DateTime>	Time	{ get; private set; }
		internal Series<double>		Open	{ get; private set; }
		internal Series<double>		High	{ get; private set; }
		internal Series<double>		Low		{ get; private set; }
		internal Series<double>		Close	{ get; private set; }

		public void Add(DateTime time, double open, double high, double low, double close)
		{
			times.Add(time);
			opens.Add(open);
			highs.Add(high);
			lows.Add(low);
			closes.Add(close);
		}

		internal DateTime NextTime
		{
			get { return times[CurrentBar + 1]; }
		}
	}
}
