// Stand-in for Windows Phone's Silverlight runtime (System.Windows): the elements, events, dispatcher,
// touch input, brushes and storyboards that the page and its view use. Nothing is drawn.
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
	public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

	public class RoutedEventArgs : EventArgs
	{
	}

	public class DependencyObject
	{
		public Dispatcher Dispatcher { get; } = new Dispatcher();
	}

	public class UIElement : DependencyObject
	{
		public double Opacity { get; set; } = 1;
		public bool IsHitTestVisible { get; set; } = true;
		public event EventHandler<GestureEventArgs> Tap;
		public event EventHandler<GestureEventArgs> DoubleTap;
		public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;

		internal void RaiseTap() => Tap?.Invoke(this, new GestureEventArgs());
		internal void RaiseDoubleTap() => DoubleTap?.Invoke(this, new GestureEventArgs());
		internal void RaiseManipulationStarted() => ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs());
	}

	public class FrameworkElement : UIElement
	{
		// The x:Names of the XAML that this element was loaded from, in the order they stand there.
		internal readonly Dictionary<string, object> names = new Dictionary<string, object>();
		public event RoutedEventHandler Loaded;

		internal void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs());

		public object FindName(string name)
		{
			names.TryGetValue(name, out object found);
			return found;
		}
	}
}

namespace System.Windows.Threading
{
	public class Dispatcher
	{
		// The phone's UI thread is not modelled: the action runs at once, on the caller's thread.
		public void BeginInvoke(Action action) => action();
	}
}

namespace System.Windows.Controls
{
	public class Control : FrameworkElement
	{
		public bool IsEnabled { get; set; } = true;
	}

	public class ContentControl : Control
	{
		public object Content { get; set; }
	}

	public class Button : ButtonBase
	{
	}

	public class TextBlock : FrameworkElement
	{
		public string Text { get; set; } = string.Empty;
		public double FontSize { get; set; }
		public Media.Brush Foreground { get; set; }
	}

	public class Image : FrameworkElement
	{
	}

	public class Panel : FrameworkElement
	{
		public List<UIElement> Children { get; } = new List<UIElement>();
	}

	public class StackPanel : Panel
	{
	}

	public class Grid : Panel
	{
	}

	public class ListBox : Selector
	{
	}

	public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

	public class SelectionChangedEventArgs : RoutedEventArgs
	{
	}
}

namespace System.Windows.Controls.Primitives
{
	public class ButtonBase : ContentControl
	{
		public event RoutedEventHandler Click;

		internal void RaiseClick() => Click?.Invoke(this, new RoutedEventArgs());
	}

	public class Selector : Control
	{
		int selectedIndex = -1;
		public List<object> Items { get; } = new List<object>();
		public event SelectionChangedEventHandler SelectionChanged;

		public object SelectedItem => selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null;

		public int SelectedIndex
		{
			get => selectedIndex;
			set
			{
				if (value != selectedIndex)
				{
					selectedIndex = value;
					SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
				}
			}
		}
	}
}

namespace System.Windows.Input
{
	public class GestureEventArgs : RoutedEventArgs
	{
	}

	public class ManipulationStartedEventArgs : RoutedEventArgs
	{
	}

	public enum TouchAction { Down, Move, Up }

	public class TouchPoint
	{
		public TouchAction Action { get; internal set; }
	}

	public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

	public class TouchFrameEventArgs : EventArgs
	{
		readonly TouchAction action;

		internal TouchFrameEventArgs(TouchAction action) => this.action = action;

		// One finger is modelled: its point has the same action whatever element it is taken against.
		public TouchPoint GetPrimaryTouchPoint(UIElement relativeTo) => new TouchPoint { Action = action };
	}

	public static class Touch
	{
		public static event TouchFrameEventHandler FrameReported;

		internal static void Report(TouchAction action) => FrameReported?.Invoke(null, new TouchFrameEventArgs(action));
	}
}

namespace System.Windows.Media
{
	public struct Color
	{
		public byte A, R, G, B;

		public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
	}

	public class Brush : DependencyObject
	{
	}

	public class SolidColorBrush : Brush
	{
		// Nothing is drawn, so nothing reads the color.
		public SolidColorBrush(Color color)
		{
		}
	}
}

namespace System.Windows.Media.Animation
{
	public class DoubleAnimation : DependencyObject
	{
		public string TargetName { get; set; }
		public string TargetProperty { get; set; }
		public double To { get; set; }
	}

	public class Storyboard : DependencyObject
	{
		// The page whose names the animations' targets are looked up in.
		internal FrameworkElement Scope;
		public List<DoubleAnimation> Children { get; } = new List<DoubleAnimation>();

		// No time passes on the stand-in: each animation's target property takes its To value at once.
		public void Begin()
		{
			foreach (DoubleAnimation animation in Children)
			{
				object target = Scope.FindName(animation.TargetName);
				target.GetType().GetProperty(animation.TargetProperty).SetValue(target, animation.To);
			}
		}
	}
}
