/*
 * Defines view-state enums for the main view: preview background choices, navigation tabs, which
 * project view is shown (including none), and which side panel is active.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using ScreenDelta.Models;
using ScreenDelta.Services;

namespace ScreenDelta.ViewModels;

public enum PreviewBackgroundMode
{
    Checkerboard,
    Dark,
    Light,
    Green
}

public enum NavigationTab
{
    Capture,
    Compare,
    Projects,
    Transparent,
    Settings
}

public enum ProjectViewMode
{
    None,
    Comparison,
    Review
}

public enum ProjectSidePanel
{
    Markup,
    Adjust
}
