using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Unique identifier of user device
/// </summary>
public class UniqueIdentifier
{
	/// <summary>
	/// The key to identify user in filesystem and db
	/// </summary>
	private const string PlayerPrefsIdentifier = "SpaceBash_SSID";

	/// <summary>
	/// Singleton
	/// </summary>
	private static UniqueIdentifier instance;

	/// <summary>
	/// When not possible to identify bad clients and bind corrupt identifiers
	/// </summary>
	private readonly List<string> corruptedIdentifiers = new List<string>();

	/// <summary>
	/// Prevents a default instance of the <see cref="UniqueIdentifier"/> class from being created
	/// </summary>
	private UniqueIdentifier()
	{
	}

	/// <summary>
	/// Gets the singleton of the object
	/// </summary>
	public static UniqueIdentifier Instance
	{
		get
		{
			// Created lazily on first access; this is a plain class, not a MonoBehaviour.
			return instance ?? (instance = new UniqueIdentifier());
		}
	}

	/// <summary>
	/// Gets or sets the identifier.
	/// </summary>
	/// <value>
	/// The identifier.
	/// </value>
	public string Identifier
	{
		get
		{
			// Reads PlayerPrefs on every access and gives an empty string when nothing is stored.
			// The setter stores the value as given, without any check.
			return LoadIdentifier();
		}

		set
		{
			SaveIdentifier(value);
		}
	}

    /// <summary>
    /// Deletes the current identifier.
    /// </summary>
    public void DeleteIdentifier()
    {
        // Deleting when nothing is stored does nothing.
        if (!PlayerPrefs.HasKey(PlayerPrefsIdentifier))
        {
            return;
        }

        PlayerPrefs.DeleteKey(PlayerPrefsIdentifier);
    }

	/// <summary>
	/// Gets a the identifier when the device has no status of identifing it by itself
	/// </summary>
	/// <param name="hash">Should the sha512 hash of the id be used</param>
	/// <param name="salt">The extra value to make the hash that much harder that outsiders can find the pattern</param>
	/// <returns>Creates a unique identifier of the device by as much data sources as possible and conserve save resets by fake data manipulation</returns>
	public string GetUniqueDeviceIdentifier(bool hash, string salt)
	{
		string identifier = LoadIdentifier();

		// A stored value on the corrupted list is treated like a missing one. A fresh identifier
		// then replaces it and is stored at once.
		if (!this.CheckIdentifier(identifier))
		{
			identifier = string.Empty;
		}

		if (!string.IsNullOrEmpty(identifier))
		{
			return identifier;
		}

		identifier = GenerateNewIdentifier(hash, salt);

		SaveIdentifier(identifier);
		return identifier;
	}

	/// <summary>
	/// Generates the new identifier.
	/// </summary>
	/// <param name="hash">Should the sha512 hash of the id be used</param>
	/// <param name="salt">The extra value to make the hash that much harder that outsiders can find the pattern</param>
	/// <returns>A full new identifer</returns>
	private static string GenerateNewIdentifier(bool hash, string salt)
	{
		// derived from the os specific ids share a unique identifier over the pool of applications and reset only via restore, update or device deletion
		string identifier = SystemInfo.deviceUniqueIdentifier + "|" + SystemInfo.deviceModel + "|" + SystemInfo.operatingSystem + "|" + System.DateTime.Now + "|" + SecureRandomRange(1, 99999999) + SecureRandomRange(1, 99999999) + "|" + salt;

		// The time and random parts make each generated value differ. ASCII encoding turns any
		// non-ASCII character into '?'. SHA-512 gives 64 bytes, which become 128 uppercase hex
		// characters once the dashes are removed.
		if (hash)
		{
			var hasher = new SHA512Managed();
			var hashed = hasher.ComputeHash(Encoding.ASCII.GetBytes(identifier));
			identifier = BitConverter.ToString(hashed).Replace("-", string.Empty);
		}

		return identifier;
	}

	/// <summary>
	/// Returns a cryptographically strong random number in the range [min, max)
	/// </summary>
	/// <param name="min">Inclusive lower bound</param>
	/// <param name="max">Exclusive upper bound</param>
	/// <returns>The random number</returns>
	private static int SecureRandomRange(int min, int max)
	{
		// An empty or inverted range returns min.
		if (max <= min)
		{
			return min;
		}

		byte[] bytes = new byte[4];
		using (var rng = new RNGCryptoServiceProvider())
		{
			rng.GetBytes(bytes);
		}

		uint value = BitConverter.ToUInt32(bytes, 0);
		// Example: min 1 and max 99999999 give value % 99999998, which lies in 0..99999997, so the
		// result is 1..99999998.
		return min + (int)(value % (uint)(max - min));
	}

	private static string LoadIdentifier()
	{
		return PlayerPrefs.HasKey(PlayerPrefsIdentifier) ? PlayerPrefs.GetString(PlayerPrefsIdentifier) : string.Empty;
	}

	private static void SaveIdentifier(string identifier)
	{
		PlayerPrefs.SetString(PlayerPrefsIdentifier, identifier);
	}

	/// <summary>
	/// Check for valid identifier
	/// </summary>
	/// <param name="identifier">The current identifier to check</param>
	/// <returns>including null and empty check - multiple identifies - ""</returns>
	private bool CheckIdentifier(string identifier)
	{
		bool validUuid = true;

		// Uses an exact, case-sensitive match; an empty list accepts every identifier, including
		// an empty one.
		for (int i = 0; i < this.corruptedIdentifiers.Count; i++)
		{
			if (identifier != this.corruptedIdentifiers[i])
			{
				continue;
			}

			validUuid = false;
			break;
		}

		return validUuid;
	}
}
