// Stands in for the host platform: instruments, orders, the position and the trades that fills make.
using System;

namespace NinjaTrader.Cbi
{
	public enum MarketPosition
	{
		Flat,
		Long,
		Short
	}

	public enum OrderAction
	{
		Buy,
		SellShort
	}

	public enum OrderType
	{
		Market,
		StopLimit
	}

	/// <summary>
	/// Three states only; the platform's orders also pass through others such as Submitted,
	/// Accepted, PartFilled and Rejected.
	/// </summary>
	public enum OrderState
	{
		Working,
		Filled,
		Cancelled
	}

	public enum TimeInForce
	{
		Gtc
	}

	public class MasterInstrument
	{
		public double TickSize { get; set; }

		public double PointValue { get; set; }

		public double RoundToTickSize(double price)
		{
			return Math.Round(price / TickSize) * TickSize;
		}
	}

	public class Instrument
	{
		public string FullName { get; set; }

		public MasterInstrument MasterInstrument { get; set; }
	}

	public class Order
	{
		public DateTime Time { get; set; }

		public string Name { get; set; }

		public OrderAction OrderAction { get; set; }

		public OrderType OrderType { get; set; }

		public int Quantity { get; set; }

		public double LimitPrice { get; set; }

		public double StopPrice { get; set; }

		public OrderState OrderState { get; set; }

		public int BarsInProgress { get; set; }
	}

	public class Position
	{
		public MarketPosition MarketPosition { get; set; }

		public int Quantity { get; set; }

		public double AveragePrice { get; set; }
	}

	public class Trade
	{
		public MarketPosition MarketPosition { get; set; }

		public int Quantity { get; set; }

		public DateTime EntryTime { get; set; }

		public double EntryPrice { get; set; }

		public DateTime ExitTime { get; set; }

		public double ExitPrice { get; set; }

		public double ProfitCurrency { get; set; }
	}
}
