/*
 * Lists four license states, from free and trial to licensed and store-licensed.
 */
namespace ScreenDelta.Services;

public enum LicenseState
{
    Free,
    Trial,
    Licensed,
    StoreLicensed
}
