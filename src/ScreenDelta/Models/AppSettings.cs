/*
 * Has no properties, so settings.json is written as an empty JSON object.
 */
namespace ScreenDelta.Models;

public class AppSettings
{
}
