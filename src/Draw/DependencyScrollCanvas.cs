/*
 * Shows a DependencyPanel inside a clipped white canvas, scaled by Scale and scrolled either with
 * two scroll bars or by dragging with the left mouse button. The panel is never resized. Its
 * position is set only through its Margin. UpdateScrollBar recomputes that margin, the bar sizes
 * and the bar visibility whenever the panel, the scale, the canvas size or a bar value changes.
 * Dragging adds the mouse movement directly onto the margin between those recomputations.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DependencyViewer.Draw {
	class DependencyScrollCanvas : Canvas {
		private DependencyPanel _dependencyPanel;

		private readonly ScrollBar _horScrollBar = new ScrollBar();
		/// <summary>
		/// Last size reported by SizeChanged, and the size UpdateScrollBar lays everything out
		/// against; until the first SizeChanged it is the default zero size.
		/// </summary>
		private Size _currentSize;
		private readonly ScrollBar _verScrollBar = new ScrollBar();
		/// <summary>
		/// Position from the previous mouse event, so each drag step shifts the panel by the
		/// distance moved since that event.
		/// </summary>
		private Point _lastMousePosition;
		private bool _movePanel;
		private double _scale = 1;

		public DependencyScrollCanvas() {
			Background = Brushes.White;
			ClipToBounds = true;
			_horScrollBar.Orientation = Orientation.Horizontal;
			_verScrollBar.Orientation = Orientation.Vertical;
			SetBottom(_horScrollBar, 0);
			SetRight(_verScrollBar, 0);
			SizeChanged += SentenceScrollCanvasSizeChanged;
			_horScrollBar.ValueChanged += UpdateScrollBar;
			_verScrollBar.ValueChanged += UpdateScrollBar;
			MouseLeftButtonDown += DependencyScrollCanvasMouseLeftButtonDown;
			MouseLeftButtonUp += DependencyScrollCanvasMouseLeftButtonUp;
			MouseMove += DependencyScrollCanvasMouseMove;
		}

		public DependencyPanel DependencyPanel {
			get { return _dependencyPanel; }
			// Clearing every child and re-adding the panel before the two bars keeps the bars
			// drawn above the panel, because later canvas children render on top. The old panel's
			// ControlUpdated handler is detached so that it no longer triggers layout here.
			set {
				Children.RemoveRange(0, Children.Count);
				if(_dependencyPanel != null)
					_dependencyPanel.ControlUpdated -= DependencyPanelControlUpdated;
				_dependencyPanel = value;
				Children.Add(_dependencyPanel);
				Children.Add(_verScrollBar);
				Children.Add(_horScrollBar);
				_dependencyPanel.ControlUpdated += DependencyPanelControlUpdated;
				UpdateScrollBar(null, null);
			}
		}

		public double Scale {
			get { return _scale; }
			set {
				// Values at or below 0.01 are ignored and the previous scale stays in effect.
				if(value <= 0.01)
					return;
				_scale = value;
				UpdateScrollBar(null, null);
			}
		}

		/// <summary>
		/// RenderTransform does not change the layout size, so the scaled extent is computed here
		/// by hand.
		/// </summary>
		private double DependencyPanelWidth {
			get { return DependencyPanel.Width * Scale; }
		}

		private double DependencyPanelHeight {
			get { return DependencyPanel.Height * Scale; }
		}

		private void DependencyPanelControlUpdated(object sender, object args) {
			UpdateScrollBar(null, null);
		}

		private void SentenceScrollCanvasSizeChanged(object sender, SizeChangedEventArgs e) {
			_currentSize = e.NewSize;
			UpdateScrollBar(null, null);
		}

		/// <summary>
		/// With the ScrollBar default range of 0 to 1, a bar value is the scrolled fraction of the
		/// overflow: margin = -Value * (scaled size - visible size). For example, a 1000-wide
		/// scaled panel in a 400-wide visible area with Value 0.5 gets left margin -300 and
		/// ViewportSize 0.4. An axis that fits is centred instead, so a 600-wide panel in an
		/// 800-wide canvas gets left margin 100.
		/// </summary>
		private void UpdateScrollBar(object sender, RoutedPropertyChangedEventArgs<double> e) {
			if(DependencyPanel == null)
				return;
			DependencyPanel.RenderTransform = new ScaleTransform(Scale, Scale);
			var newWidth = _currentSize.Width;
			// The horizontal bar is shown only when the scaled width plus room for the vertical
			// bar exceeds the canvas width. The vertical test mirrors this using the horizontal
			// bar's height.
			_horScrollBar.Visibility = DependencyPanelWidth + _verScrollBar.Width <= _currentSize.Width
																	 ? Visibility.Hidden
																	 : Visibility.Visible;
			_verScrollBar.Visibility = DependencyPanelHeight + _horScrollBar.Height <= _currentSize.Height
																	 ? Visibility.Hidden
																	 : Visibility.Visible;
			var newHeight = _currentSize.Height - (_horScrollBar.Visibility == Visibility.Visible ? _horScrollBar.Height : 0);
			// Clamped so that a canvas smaller than a bar never produces a negative size, which
			// WPF rejects for Width and Height.
			newWidth = newWidth > 0 ? newWidth : 0;
			newHeight = newHeight > 0 ? newHeight : 0;
			_horScrollBar.Width = newWidth;
			_verScrollBar.Height = newHeight;

			// Each new Thickness keeps the other axis from the current margin, so the horizontal
			// and vertical steps can be applied one after the other.
			if(_horScrollBar.Visibility != Visibility.Visible)
				DependencyPanel.Margin = new Thickness((_currentSize.Width - DependencyPanelWidth)/2,
																							 DependencyPanel.Margin.Top, 0, 0);
			if(_verScrollBar.Visibility != Visibility.Visible)
				DependencyPanel.Margin = new Thickness(DependencyPanel.Margin.Left,
																							 (_currentSize.Height - DependencyPanelHeight)/2, 0, 0);
			var visibleWidth = _currentSize.Width - (_verScrollBar.Visibility == Visibility.Visible ? _verScrollBar.Width : 0);
			var visibleHeight = _currentSize.Height - (_horScrollBar.Visibility == Visibility.Visible ? _horScrollBar.Height : 0);
			visibleWidth = visibleWidth >= 0 ? visibleWidth : 0;
			visibleHeight = visibleHeight >= 0 ? visibleHeight : 0;
			var visibleSize = new Size(visibleWidth, visibleHeight);
			// The near-zero check avoids dividing by a zero scaled extent.
			if(_horScrollBar.Visibility == Visibility.Visible && Math.Abs(DependencyPanelWidth - 0.0) > 0.00001) {
				_horScrollBar.ViewportSize = visibleSize.Width / DependencyPanelWidth;
				DependencyPanel.Margin = new Thickness(
					-1*_horScrollBar.Value*(DependencyPanelWidth - visibleSize.Width), DependencyPanel.Margin.Top, 0, 0);
			}
			if(_verScrollBar.Visibility == Visibility.Visible && Math.Abs(DependencyPanelHeight - 0.0) > 0.00001) {
				_verScrollBar.ViewportSize = (visibleSize.Height/DependencyPanelHeight);
				DependencyPanel.Margin = new Thickness(DependencyPanel.Margin.Left,
					-1*_verScrollBar.Value*(DependencyPanelHeight - visibleSize.Height), 0, 0);
			}
		}

		private void DependencyScrollCanvasMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
			_movePanel = false;
			Cursor = Cursors.Arrow;
		}

		private void DependencyScrollCanvasMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			_movePanel = true;
			Cursor = _movePanel ? Cursors.SizeAll : Cursors.Arrow;
			_lastMousePosition = e.GetPosition(this);
		}

		/// <summary>
		/// The panel moves only while a drag that started on this canvas is in progress. The last
		/// position is updated on every move, even when not dragging, so the next delta starts from
		/// here.
		/// </summary>
		private void DependencyScrollCanvasMouseMove(object sender, MouseEventArgs e) {
			var mousePosition = e.GetPosition(this);
			if(e.LeftButton == MouseButtonState.Pressed && _movePanel) {
				DependencyPanel.Margin = new Thickness(DependencyPanel.Margin.Left + mousePosition.X - _lastMousePosition.X,
																							DependencyPanel.Margin.Top + mousePosition.Y - _lastMousePosition.Y, 0, 0);
			}

			_lastMousePosition = mousePosition;
		}
	}
}
