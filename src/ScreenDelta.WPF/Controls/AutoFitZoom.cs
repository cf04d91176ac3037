/*
 * Attached behavior for a ScrollViewer that keeps a zoomable view model's scale fitted to the
 * visible area and turns Ctrl plus mouse wheel into zoom in or out. Setting IsEnabled stores a
 * per-viewer Handler in a private attached property, and any previous handler is detached first.
 * The Handler listens to the viewer's load, unload, size, data-context and wheel events. It binds
 * to the DataContext when that is a ZoomableViewModelBase and also reacts to the model's
 * RequestAutoFitZoom. Each fit measures the space inside the content's margin minus a slack, and
 * when that space is too small it queues one deferred attempt on the dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ScreenDelta.ViewModels;

namespace ScreenDelta.Controls;

public static class AutoFitZoom
{
    /// <summary>
    /// Subtracted from both the available width and the available height before a fit scale is
    /// computed.
    /// </summary>
    private const double ScrollBarSlack = 10;
    /// <summary>
    /// If either available dimension is below this, the fit is deferred rather than applied, for
    /// example while ActualWidth is still 0 before layout.
    /// </summary>
    private const double MinViewportSize = 50;

    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(AutoFitZoom),
            new PropertyMetadata(false, OnIsEnabledChanged));

    private static readonly DependencyProperty HandlerProperty =
        DependencyProperty.RegisterAttached(
            "Handler",
            typeof(Handler),
            typeof(AutoFitZoom),
            new PropertyMetadata(null));

    public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
    public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only ScrollViewer hosts are handled; on any other element the property has no effect.
        if (d is not ScrollViewer viewer)
            return;

        // The old handler is unhooked before a new one is created, so re-setting the property
        // never leaves duplicate subscriptions on the viewer or the model.
        if (d.GetValue(HandlerProperty) is Handler existing)
        {
            existing.Detach();
            d.ClearValue(HandlerProperty);
        }

        if (e.NewValue is true)
        {
            var handler = new Handler(viewer);
            d.SetValue(HandlerProperty, handler);
        }
    }

    private sealed class Handler
    {
        private readonly ScrollViewer _viewer;
        private ZoomableViewModelBase? _vm;
        /// <summary>
        /// Set while a deferred fit is pending, so repeated too-small fits queue only one
        /// dispatcher callback.
        /// </summary>
        private bool _deferredFitQueued;

        public Handler(ScrollViewer viewer)
        {
            _viewer = viewer;
            _viewer.Loaded += OnLoaded;
            _viewer.Unloaded += OnUnloaded;
            _viewer.SizeChanged += OnSizeChanged;
            _viewer.DataContextChanged += OnDataContextChanged;
            _viewer.PreviewMouseWheel += OnPreviewMouseWheel;

            // If the viewer is already loaded when the handler is created, OnLoaded will not run
            // for that load, so bind and fit immediately.
            if (_viewer.IsLoaded)
            {
                Bind(_viewer.DataContext as ZoomableViewModelBase);
                Fit();
            }
        }

        public void Detach()
        {
            _viewer.Loaded -= OnLoaded;
            _viewer.Unloaded -= OnUnloaded;
            _viewer.SizeChanged -= OnSizeChanged;
            _viewer.DataContextChanged -= OnDataContextChanged;
            _viewer.PreviewMouseWheel -= OnPreviewMouseWheel;
            // Unhooks RequestAutoFitZoom so the view model stops calling back into this handler.
            Bind(null);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Bind(_viewer.DataContext as ZoomableViewModelBase);
            Fit();
        }

        /// <summary>
        /// Dropping the model while unloaded stops model-triggered fits; OnLoaded binds it again.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e) => Bind(null);

        private void OnSizeChanged(object sender, SizeChangedEventArgs e) => Fit();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Before load the change is ignored, because OnLoaded reads the current DataContext
            // anyway.
            if (!_viewer.IsLoaded)
                return;
            Bind(e.NewValue as ZoomableViewModelBase);
            Fit();
        }

        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_vm == null)
                return;
            // Without Ctrl the wheel is left alone, so normal scrolling still works.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;
            if (e.Delta > 0)
                _vm.ZoomIn();
            else if (e.Delta < 0)
                _vm.ZoomOut();
            // Marked handled even when Delta is 0, so a Ctrl+wheel gesture never also scrolls the
            // viewer.
            e.Handled = true;
        }

        private void Bind(ZoomableViewModelBase? vm)
        {
            // Same model reference means nothing to rewire, which avoids an unsubscribe and
            // resubscribe.
            if (ReferenceEquals(_vm, vm))
                return;
            if (_vm != null)
                _vm.RequestAutoFitZoom -= Fit;
            _vm = vm;
            if (_vm != null)
                _vm.RequestAutoFitZoom += Fit;
        }

        private void Fit()
        {
            // Fits only when the model has auto-fit turned on and offers a target to fit.
            if (_vm == null || !_vm.IsAutoFitZoom)
                return;
            var target = _vm.ZoomFitTarget;
            if (target == null)
                return;

            var (availW, availH) = GetAvailableSize();
            if (availW < MinViewportSize || availH < MinViewportSize)
            {
                QueueDeferredFit();
                return;
            }

            _vm.ApplyAutoFitScale(ZoomableViewModelBase.ComputeFitScale(
                availW, availH, target.Width, target.Height));
        }

        private (double Width, double Height) GetAvailableSize()
        {
            var margin = (_viewer.Content as FrameworkElement)?.Margin ?? new Thickness(0);
            // Example: an ActualWidth of 800 with a 20 margin on each side gives 800 - 20 - 20 -
            // 10 = 750.
            var availW = _viewer.ActualWidth - margin.Left - margin.Right - ScrollBarSlack;
            var availH = _viewer.ActualHeight - margin.Top - margin.Bottom - ScrollBarSlack;

            // Negative results are clamped to 0, so a viewer smaller than its margins falls under
            // MinViewportSize and the fit is deferred.
            return (
                Math.Max(0, availW),
                Math.Max(0, availH));
        }

        private void QueueDeferredFit()
        {
            if (_deferredFitQueued)
                return;
            _deferredFitQueued = true;
            // Loaded priority runs after pending layout and render work, so the actual sizes have
            // a chance to be updated first.
            _viewer.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // The size is checked again here, and if it is still too small the callback does
                // nothing until the next size change or fit request.
                _deferredFitQueued = false;
                var (availW, availH) = GetAvailableSize();
                if (availW >= MinViewportSize && availH >= MinViewportSize)
                    Fit();
            }));
        }
    }
}
