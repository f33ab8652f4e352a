/*
 * Declares a pair of string-to-string methods, where decryptValue is meant to reverse
 * encryptValue.
 */
namespace ralderix
{
    public interface IDataEncryption
    {
        string encryptValue(string pValue);

        string decryptValue(string pValue);
    }
}
