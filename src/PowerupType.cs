/// <summary>
/// Powerup kinds stored as int values counting up from zero, with Disabled set apart at -1.
/// </summary>
public enum PowerupType : int
{
  Disabled = -1,
  SpeedBoost = 0,
  SuperJump = 1,
  SuperFlight = 2,
  SlowTraffic = 3,
  MegaCarrot = 4,
  SuperCarrot = 5,
  BabyMagnet = 6
}
