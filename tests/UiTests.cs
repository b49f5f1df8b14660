/*
 * Drives the UI components of a freshly built scene through simulated frames and checks what they
 * show: letter-by-letter text, pulsing and fading, rewarded adverts with their volume and
 * time-scale handling, the Escape back button, pressed-label offsets and kinematic previews. xUnit
 * constructs a new instance for each test, so each test gets its own scene, built after the host
 * reset and with the game time scale at 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests
{
    readonly Scenes.UiScene scene;

    public UiTests() {
        Host.Reset(true);
        GameManager.timeScale = 1f;
        scene = Scenes.BuildUi();
    }

    /// <summary>
    /// Every AdvText assertion reads the Text component on advText through this.
    /// </summary>
    Text Title { get { return scene.advText.GetComponent<Text>(); } }

    [Fact]
    public void AdvText_PrintsOneLetterPerIntervalWithTheNextInWhite() {
        // One frame passes before SetText. The next 0.06 s frame prints one letter and shows the
        // following letter in white.
        Host.Frame(0.06f);
        scene.advText.SetText("SLAM");
        Assert.Equal("", Title.text);
        Host.Frame(0.06f);
        Assert.Equal("S<color=#ffffffff>L</color>", Title.text);
        Host.Frame(0.06f);
        Assert.Equal("SL<color=#ffffffff>A</color>", Title.text);
        // After 0.12 s more, the last two letters are printed and no color tag remains.
        Host.Frame(0.12f);
        Assert.Equal("SLAM", Title.text);
    }

    [Fact]
    public void AdvText_SetTextWithoutClearMarksOnlyTheChangedLettersForOneInterval() {
        Host.Frame(0.06f);
        scene.advText.ReplaceText("SLAM");
        scene.advText.SetText("SLIMY", false);
        Assert.Equal("SL<color=#ffffffff>I</color>M<color=#ffffffff>Y</color>", Title.text);
        Host.Frame(0.06f);
        Assert.Equal("SLIMY", Title.text);
    }

    [Fact]
    public void AdvText_BulgePulsesAndSettlesAndDoFadeEndsAtZeroAlpha() {
        Host.Frame(0.06f);
        var baseColor = Title.color;
        // Within 0.1 s, Bulge(true) enlarges the scale and shifts the color. A second later, both
        // are back to their starting values.
        scene.advText.Bulge(true);
        Host.Frame(0.1f);
        Assert.True(scene.advText.transform.localScale.x > 1f);
        Assert.NotEqual(baseColor, Title.color);
        Host.Run(1f);
        Assert.Equal(Vector3.one, scene.advText.transform.localScale);
        Assert.Equal(baseColor, Title.color);

        // After 0.05 s of DoFade, alpha is still 1, and it reaches 0 within a second.
        scene.advText.DoFade();
        Host.Frame(0.05f);
        Assert.Equal(1f, Title.color.a);
        Host.Run(1f);
        Assert.Equal(0f, Title.color.a);
    }

    [Fact]
    public void Advert_FinishedVideoRewardsAndRestoresVolumeAndTimeScale() {
        Host.Frame(0.1f);
        // These values are not the defaults, so restoring them is distinguishable from resetting.
        // Time.fixedDeltaTime is expected to be 0.01 at a time scale of 0.5.
        GameManager.timeScale = 0.5f;
        AudioListener.volume = 0.7f;
        int rewards = 0;
        scene.advert.Show(() => rewards++);
        Host.Frame(0.1f);
        Assert.Equal(1, rewards);
        Assert.Equal(0.7f, AudioListener.volume);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.01f, Time.fixedDeltaTime, 5);
        Assert.True(scene.adButton.activeSelf);
        // Half a second after the reward, the advert image and the internet window are both
        // hidden.
        Host.Run(0.5f);
        Assert.False(scene.advert.GetComponent<Image>().enabled);
        Assert.False(scene.advert.internetRequiredWindow.activeSelf);
    }

    [Fact]
    public void Advert_SkippedVideoGivesNoReward() {
        Host.Frame(0.1f);
        // The skipped result gives no reward and leaves volume and time scale at 1.
        Host.adResult = ShowResult.Skipped;
        int rewards = 0;
        scene.advert.Show(() => rewards++);
        Host.Frame(0.1f);
        Assert.Equal(0, rewards);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Advert_WithNoAdReadyShowsTheInternetWindowAfterFiveSeconds() {
        // With the GameManager destroyed, the image shows at alpha 0.2 at 4.9 s with the ad button
        // hidden. By 5.1 s the internet window appears, with no reward given.
        Object.Destroy(Object.FindObjectOfType<GameManager>());
        int rewards = 0;
        scene.advert.Show(() => rewards++);
        Host.Run(4.9f);
        var image = scene.advert.GetComponent<Image>();
        Assert.False(scene.advert.internetRequiredWindow.activeSelf);
        Assert.False(scene.adButton.activeSelf);
        Assert.True(image.enabled);
        Assert.Equal(0.2f, image.color.a);
        Host.Run(0.2f);
        Assert.True(scene.advert.internetRequiredWindow.activeSelf);
        Assert.Equal(0, rewards);
    }

    [Fact]
    public void BackButton_EscapeFiresPointerUpOnce() {
        int fired = 0;
        var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
        entry.callback.AddListener(data => fired++);
        scene.backTrigger.triggers.Add(entry);
        Host.Frame(0.1f);
        // Across two frames, one Escape press must fire the added PointerUp entry exactly once.
        Host.PressKey(KeyCode.Escape);
        Host.Frame(0.1f);
        Host.Frame(0.1f);
        Assert.Equal(1, fired);
    }

    [Fact]
    public void ButtonText_ShiftsTheLabelOncePerPress() {
        var label = scene.buttonText.subTransform;
        // Two presses shift the label by -0.1 only once, and two releases return it to 0.
        scene.buttonText.OnPressDown();
        scene.buttonText.OnPressDown();
        Assert.Equal(-0.1f, label.localPosition.y, 5);
        scene.buttonText.OnPressUp();
        scene.buttonText.OnPressUp();
        Assert.Equal(0f, label.localPosition.y, 5);
    }

    [Fact]
    public void CharSelectPlayer_MakesEveryRigidbodyKinematicInactiveOnesIncluded() {
        // Passing true includes inactive children, so the inactive one of the two bodies is
        // checked as well.
        var bodies = scene.preview.GetComponentsInChildren<Rigidbody>(true);
        Assert.Equal(2, bodies.Length);
        Assert.All(bodies, body => Assert.True(body.isKinematic));
        Assert.Contains(bodies, body => !body.gameObject.activeSelf);
    }
}
