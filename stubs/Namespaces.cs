// Stands in for the host platform: namespaces that the scripts name in using directives and never use.
namespace NinjaTrader.Core.FloatingPoint { }

namespace NinjaTrader.Gui.Chart { }

namespace System.Windows.Controls { }
