/*
 * Boots the game, saves a value through PlayerPrefStorage, checks that the raw PlayerPrefs string
 * differs from it, then reads it back unchanged.
 */
using UnityEngine;
using Xunit;

public class StorageTests
{
    [Fact]
    public void SavedValueIsEncryptedAndReadBack()
    {
        TestGame.Boot();
        PlayerPrefStorage.SP.SaveData("Password", "secret 1");
        Assert.NotEqual("secret 1", PlayerPrefs.GetString(PlayerPrefStorage.SP.PlayerPrefsPrefix + "Password"));
        Assert.Equal("secret 1", PlayerPrefStorage.SP.GetData("Password"));
    }
}
