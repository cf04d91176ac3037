/*
 * Base view model for zoomable image views. ZoomScale is set either by auto-fit through
 * ApplyAutoFitScale or by ZoomIn and ZoomOut, and manual zooming switches IsAutoFitZoom off.
 * Setting IsAutoFitZoom back to true raises RequestAutoFitZoom, and a subscriber can then compute
 * ComputeFitScale and pass the result to ApplyAutoFitScale. Note that ApplyAutoFitScale does not
 * clamp the value it is given.
 */
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace ScreenDelta.ViewModels;

/// <summary>
/// 画像を拡大縮小して表示するビューモデルの基底。自動フィット中は AutoFitZoom がビューの大きさから倍率を決める。
/// </summary>
public abstract partial class ZoomableViewModelBase : ObservableObject
{
    private const double MinZoom = 0.1;
    private const double MaxZoom = 8.0;
    private const double ZoomStep = 1.25;

    [ObservableProperty]
    private double _zoomScale = 1.0;

    [ObservableProperty]
    private bool _isAutoFitZoom = true;

    /// <summary>自動フィットを求める（自動フィットに戻したとき）。</summary>
    public event Action? RequestAutoFitZoom;

    /// <summary>フィットさせる対象（表示中の画像）。無ければ自動フィットしない。</summary>
    public virtual ImageSource? ZoomFitTarget => null;

    /// <summary>対象全体が表示領域に収まる倍率。大きさが求まらないときは等倍。</summary>
    public static double ComputeFitScale(double availableWidth, double availableHeight, double targetWidth, double targetHeight)
    {
        // The check is written as a negated conjunction so that NaN sizes also return 1.0, because
        // NaN > 0 is false.
        if (!(availableWidth > 0 && availableHeight > 0 && targetWidth > 0 && targetHeight > 0))
            return 1.0;
        // For example, an 800x600 area and a 1600x900 image give min(0.5, 0.667) = 0.5. A 10000x10
        // image gives 0.08, which is clamped up to 0.1.
        return Math.Clamp(Math.Min(availableWidth / targetWidth, availableHeight / targetHeight), MinZoom, MaxZoom);
    }

    /// <summary>自動フィットの倍率を適用する（自動フィットは続く）。</summary>
    public void ApplyAutoFitScale(double scale) => ZoomScale = scale;

    /// <summary>
    /// Each step multiplies by 1.25, so 1.0 becomes 1.25 and then 1.5625. At 8.0 the scale stays at
    /// 8.0, and ZoomOut at 0.1 stays at 0.1.
    /// </summary>
    public void ZoomIn() => SetManualZoom(ZoomScale * ZoomStep);

    public void ZoomOut() => SetManualZoom(ZoomScale / ZoomStep);

    private void SetManualZoom(double scale)
    {
        // The generated setter runs OnIsAutoFitZoomChanged only when the value actually changes,
        // and manual zoom only ever sets false. So zooming never raises RequestAutoFitZoom.
        IsAutoFitZoom = false;
        ZoomScale = Math.Clamp(scale, MinZoom, MaxZoom);
    }

    partial void OnIsAutoFitZoomChanged(bool value)
    {
        if (value)
            RequestAutoFitZoom?.Invoke();
    }
}
