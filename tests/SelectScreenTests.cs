using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The select screen (SelectLevel): privacy, level mode list, chapters, parks, settings.
public class SelectScreenTests : GameTest
{
    [Fact]
    public void PrivacyConsentIsAskedOnceAndRemembered()
    {
        Start(privacyGiven: false);
        Assert.True(Find("Canvas/PrivacyPanel").activeInHierarchy);
        Assert.True(Find("Canvas/PrivacyPanel/FirstButtons/Yes").activeInHierarchy);
        Assert.False(Find("Canvas/PrivacyPanel/Ok").activeInHierarchy);

        Do("click Canvas/PrivacyPanel/FirstButtons/Yes");
        Assert.False(Find("Canvas/PrivacyPanel").activeInHierarchy);

        SceneManager.LoadScene("SelectLevel");
        Engine.Step(3);
        Assert.False(Find("Canvas/PrivacyPanel/FirstButtons").activeSelf);
        Assert.True(Find("Canvas/PrivacyPanel/Ok").activeSelf);
    }
}
