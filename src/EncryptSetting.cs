/*
 * Stores string settings in PlayerPrefs under an MD5-derived key, with each value encrypted by
 * TripleDES in ECB mode and saved as Base64. Init must run before GetString or SetString, because
 * it fills the shared static _secret that both use as the cipher key, and _secret stays null until
 * then. SetString encrypts, encodes, writes and saves in one step. GetString reverses the same
 * steps, so both must keep the same key derivation and cipher settings.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
 
public class EncryptSetting : MonoBehaviour {
   private static byte[] _secret = null;
 
	public static void Init() {
		string pass = "<ENCRYPTION_PASSPHRASE>";
 
		MD5CryptoServiceProvider cryptoProvider = new MD5CryptoServiceProvider();
		// MD5 yields 16 bytes, a key length TripleDES accepts.
		_secret = cryptoProvider.ComputeHash(Encoding.UTF8.GetBytes(pass));
	}
 
   void Start () {
	}

	void Update () {
	}

    public static string GetString(string _key) {
        MD5 md5 = MD5.Create();
		byte[] bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_key));
		string key = System.Text.Encoding.UTF8.GetString(bytes);

		string _value = PlayerPrefs.GetString(key, string.Empty);
		// A key that was never written returns string.Empty here without reaching the cipher.
		if(string.IsNullOrEmpty(_value))
		{
			return string.Empty;
		}
 
		// Throws FormatException if the stored text is not valid Base64.
		byte[] encryptedData  = Convert.FromBase64String(_value);
 
		TripleDES cryptoService = new TripleDESCryptoServiceProvider();
		cryptoService.Key = _secret;
		cryptoService.Mode = CipherMode.ECB;
		ICryptoTransform cryptTransform = cryptoService.CreateDecryptor();
		byte[] encryptedBytes = cryptTransform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
		   
		string decryptValue = System.Text.Encoding.UTF8.GetString(encryptedBytes);
		return decryptValue;
	}
 
   public static void SetString(string _key, string _value) {
		MD5 md5 = MD5.Create();
		byte[] bytes = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(_key));
		string key = System.Text.Encoding.UTF8.GetString(bytes);

      byte[] originalData = System.Text.Encoding.UTF8.GetBytes(_value);
 
      TripleDES cryptoService = new TripleDESCryptoServiceProvider();
      cryptoService.Key = _secret;
      cryptoService.Mode = CipherMode.ECB;
      ICryptoTransform cryptTransform = cryptoService.CreateEncryptor();
      byte[] encryptedBytes = cryptTransform.TransformFinalBlock(originalData, 0, originalData.Length);
       
      string encryptValue = Convert.ToBase64String (encryptedBytes);
      PlayerPrefs.SetString(key, encryptValue);
      PlayerPrefs.Save();
   }
}
