using ScreenDelta.ViewModels;

namespace ScreenDelta.Tests;

public class ZoomableViewModelBaseTests
{
    private sealed class Viewer : ZoomableViewModelBase;

    [Theory]
    [InlineData(800, 600, 1600, 600, 0.5)]  // wide: the width decides
    [InlineData(800, 600, 400, 1200, 0.5)]  // tall: the height decides
    [InlineData(800, 600, 1, 100000, 0.1)]  // beyond the zoom range: clamped
    [InlineData(800, 600, 0, 600, 1.0)]     // degenerate: actual size
    public void ComputeFitScale_FitsTheWholeTarget(double availW, double availH, double targetW, double targetH, double expected)
    {
        Assert.Equal(expected, ZoomableViewModelBase.ComputeFitScale(availW, availH, targetW, targetH), 6);
    }

    [Fact]
    public void ZoomSteps_LeaveAutoFit_AndTurningItBackOnAsksForAFit()
    {
        var vm = new Viewer();
        int fitRequests = 0;
        vm.RequestAutoFitZoom += () => fitRequests++;

        vm.ApplyAutoFitScale(0.5);
        Assert.Equal((0.5, true), (vm.ZoomScale, vm.IsAutoFitZoom));

        vm.ZoomIn();
        Assert.Equal((0.625, false), (vm.ZoomScale, vm.IsAutoFitZoom));
        vm.ZoomOut();
        vm.ZoomOut();
        Assert.Equal(0.4, vm.ZoomScale, 6);
        for (int i = 0; i < 30; i++)
            vm.ZoomIn();
        Assert.Equal(8.0, vm.ZoomScale);
        Assert.Equal(0, fitRequests);

        vm.IsAutoFitZoom = true;
        Assert.Equal(1, fitRequests);
    }
}
