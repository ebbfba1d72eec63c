/// <summary>
/// Four platform choices with explicit integer values, two mobile and two desktop.
/// </summary>
public enum TargetPlatform {
  MOBILE = 0,
  MOBILE_WITH_ADS = 1,
  DESKTOP = 2,
  DESKTOP_NO_STEAM = 3
}
