/*
 * Reversibly scrambles text: each character is XORed with a key-derived value and written as two
 * characters, one per 4-bit half, taken from a 64-character table, and DecryptAndBase64 undoes
 * this with the same key. Instance builds the reverse lookup table once, on first access, and
 * decryption depends on it. Both methods must advance the key index and the A and B counters the
 * same way, or the pairs will not line up.
 */
using System.Text;
using UnityEngine;

public class EncryptorDecryptor
{
  #region singleton

  private static EncryptorDecryptor _instance = null;
  public static EncryptorDecryptor Instance
  {
    get
    {
      if(_instance == null)
      {
        _instance = new EncryptorDecryptor();
        _instance.init();
      }

      return _instance;
    }
  }

  #endregion

  private EncryptorDecryptor()
  {
  }

  /// <summary>
  /// Maps each table character's code back to its position, so 'A' maps to 0 and '/' to 63; every
  /// other code keeps the default 0.
  /// </summary>
  private void init()
  {
    _decodeBase64Table = new int[256];
    for (int i = 0; i < ENCODE_BASE_64_TABLE.Length; ++i)
    {
      char c = ENCODE_BASE_64_TABLE[i];
      _decodeBase64Table[c] = i;
    }
  }

  private const string DEFAULT_KEY = "YOUR_DEFAULT_KEY_HERE";
  private const string ENCODE_BASE_64_TABLE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
  private int[] _decodeBase64Table;

  public string EncryptAndBase64(string stringToEncrypt, string key)
  {
    if (key == null) key = DEFAULT_KEY;
    StringBuilder encryptedString = new StringBuilder(string.Empty);
    int keyLenght = key.Length;
    int stringLenght = stringToEncrypt.Length;

    int indexKey = 0;
    int i = 0;
    char A = (char)0;
    char B = (char)1;


    while (i < stringLenght)
    {
      // Key-stream value in the range 0..127. On the first pass A is 0 and B is 1, so C is the key
      // character's code mod 128: key 'b' (98) with input 'a' (97) gives 97 ^ 98 = 3, written as
      // "AD".
      char C = (char)((key[indexKey] * B + A) % 128);
      char stringEncryptedChar = (char)(stringToEncrypt[i] ^ C);

      encryptedString.Append(ENCODE_BASE_64_TABLE[stringEncryptedChar >> 4]);
      encryptedString.Append(ENCODE_BASE_64_TABLE[stringEncryptedChar & 0x0F]);
      
      // After each full pass over the key, A grows by 7 and B by 1, so the second pass uses (k * 2
      // + 7) % 128.
      if (++indexKey >= keyLenght)
      {
        indexKey = 0;
        A += (char)7;
        ++B;
      }
      i++;
    }
    return encryptedString.ToString();
  }

  public string DecryptAndBase64(string stringToDecrypt, string key)
  {
    if (key == null) key = DEFAULT_KEY;
    StringBuilder decryptedString = new StringBuilder(string.Empty);
    int keyLenght = key.Length;
    // Each input character became two output characters, so an odd trailing character is ignored.
    int stringLenght = stringToDecrypt.Length/2;

    int indexKey = 0;
    int i = 0;
    char A = (char)0;
    char B = (char)1;

    while (i < stringLenght)
    {
      char inputChar1 = stringToDecrypt[2 * i];
      char inputChar2 = stringToDecrypt[2 * i + 1];

      //decode source string from supra table
      char restoredChar1 = (char)(_decodeBase64Table[inputChar1] << 4);
      char restoredChar2 = (char)(_decodeBase64Table[inputChar2]);
      char restoredChar = (char)(restoredChar1 | restoredChar2);

      //decrypt
      char C = (char)((key[indexKey] * B + A) % 128);
      decryptedString.Append((char)(restoredChar ^ C));
      


      ++indexKey;
      if (indexKey >= keyLenght)
      {
        indexKey = 0;
        A += (char)7;
        ++B;
      }
      ++i;
    }
    return decryptedString.ToString();
  }

}
