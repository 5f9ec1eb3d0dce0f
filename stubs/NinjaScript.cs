// Stands in for the host platform: script states, the settings it doesn't act on, series and performance.
using System;
using System.Collections.Generic;
using System.Linq;
using NinjaTrader.Cbi;
using NinjaTrader.Data;

namespace NinjaTrader.NinjaScript
{
	/// <summary>
	/// Three states only; the platform also steps a script through Active, Historical, Transition,
	/// Realtime and Terminated.
	/// </summary>
	public enum State
	{
		SetDefaults,
		Configure,
		DataLoaded
	}

	public enum Calculate
	{
		OnBarClose
	}

	public enum EntryHandling
	{
		AllEntries
	}

	public enum MaximumBarsLookBack
	{
		Infinite
	}

	public enum OrderFillResolution
	{
		Standard
	}

	public enum StartBehavior
	{
		WaitUntilFlat
	}

	public enum RealtimeErrorHandling
	{
		StopCancelClose
	}

	public enum StopTargetHandling
	{
		PerEntryExecution
	}

	public enum CalculationMode
	{
		Ticks,
		Price
	}

	public class NinjaScriptPropertyAttribute : Attribute
	{
	}

	public class Series<T>
	{
		private readonly Bars		bars;
		private readonly List<T>	values;

		internal Series(Bars bars, List<T> values)
		{
			this.bars	= bars;
			this.values	= values;
		}

		public int Count
		{
			get { return bars.CurrentBar + 1; }
		}

		public T this[int barsAgo]
		{
			get { return values[bars.CurrentBar - barsAgo]; }
		}

		public T GetValueAt(int index)
		{
			return values[index];
		}
	}

	public class TradesPerformanceValues
	{
		public double CumProfit { get; internal set; }
	}

	public class TradesPerformance
	{
		public TradesPerformanceValues Currency { get; internal set; }
	}

	public class TradeCollection : List<Trade>
	{
		public TradesPerformance TradesPerformance
		{
			get { return new TradesPerformance { Currency = new TradesPerformanceValues { CumProfit = this.Sum(t => t.ProfitCurrency) } }; }
		}
	}

	public class SystemPerformance
	{
		public SystemPerformance()
		{
			AllTrades = new TradeCollection();
		}

		public TradeCollection AllTrades { get; private set; }
	}
}

namespace NinjaTrader.NinjaScript.PerformanceMetrics
{
	public class PerformanceMetricBase
	{
	}
}
