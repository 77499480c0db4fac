/*
 * Reads data.json from the persistent data folder as UTF-8, decrypts it with StringCipher and a
 * fixed key, and writes the result to out.json.
 */
using UnityEngine;
using System.IO;
using EncryptStringSample;

public class SavesDecrypter
{
	public void Decrypt () {
        // If there is no data.json, nothing is read or written.
        if (File.Exists(Application.persistentDataPath + "/data.json"))
        {
            string str = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(Application.persistentDataPath + "/data.json"));
            str = StringCipher.Decrypt(str, "LOCAL_SAVES_KEY_PLACEHOLDER");
            File.WriteAllText(Application.persistentDataPath + "/out.json",str);
        }
    }
}
