/*
 * Lists the results a save can report: no error, an unknown error, or a missing file.
 */
namespace Valbezo.Game
{
  public enum ESaveValbezoError
  {
    NoError,
    UnknowError,
    FileNotExist
  }
}
