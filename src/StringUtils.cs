/*
 * Returns the first length characters of a lowercase hex MD5 digest of time values, random numbers
 * and fixed text.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class StringUtils : MonoBehaviour {
	
	
	public static string GetRandomString(int length){
		string randomString = (Time.deltaTime+UnityEngine.Random.Range(1,999999)).ToString()+"ahsfdsgahrahaeh"+UnityEngine.Random.Range(1,999999).ToString()+"trdhrsdhtsrtzrg"+Time.time.ToString();
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(randomString);
		bytes = md5.ComputeHash(bytes);
		// The digest gives 32 characters, so length must be 0 to 32.
		return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLower().Substring(0, length);
	}
}
