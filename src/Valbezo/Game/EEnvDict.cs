/*
 * Names the two save groups, Player and Shop, that settings are stored under.
 */
namespace Valbezo.Game
{
  [System.Serializable]
  public enum EEnvDict
  {
    Player,
    Shop
  }
}
