using UnityEngine;
using Xunit;

public class TutorialTests
{
    readonly Scenes.TutorialScene scene;
    readonly Player player;

    public TutorialTests() {
        Host.Reset(true);
        scene = Scenes.BuildTutorial();
        player = scene.player;
    }

    /// <summary>
    /// This is null when the text object is hidden, so an assert can tell a missing prompt from a
    /// shown one.
    /// </summary>
    string Prompt { get { return scene.tutorial.tutorialText.gameObject.activeSelf ? scene.tutorial.tutorialText.text : null; } }

    void ToTapPrompt() {
        Scenes.RunUntil(() => Tutorial.state == 2 && scene.tapUI.gameObject.activeSelf);
    }

    void ToBlockSection() {
        ToTapPrompt();
        scene.tutorial.NextState();
        Scenes.RunUntil(() => Tutorial.state == 4);
        player.ResetSlam();
        player.velocity = Vector3.zero;
        // Stopped at x 61, the player starts the block section from the spot where the guided run
        // checks for it, and the section opens paused in state 5.
        player.transform.position = new Vector3(61f, 0f, 0f);
        Scenes.RunUntil(() => Tutorial.state == 5 && Time.timeScale == 0f);
    }

    /// <summary>
    /// After Start, jumps the state machine to the given state.
    /// </summary>
    void AtState(int state) {
        Host.Frame(0.05f);
        Tutorial.state = state;
    }

    [Fact]
    public void GuidedRun_FromStartToTheEnd() {
        player.velocity = new Vector3(4f, 0f, 0f);
        Host.Run(0.65f);
        Assert.Equal(0, Tutorial.state);
        // By 0.75 s the tutorial has spawned its kid, a Player of its own rather than the main
        // one.
        Host.Run(0.1f);
        var kid = scene.tutorial.currentEntity;
        Assert.Equal(new Vector3(-1.3f, -2f, -8.5f), kid.transform.position);
        Assert.NotSame(kid.GetComponent<Player>(), Player.mainPlayer);

        ToTapPrompt();
        Assert.Equal("Tap where to Slam", Prompt);
        Assert.Equal(0f, Time.timeScale);
        // The tap marker sits at the canvas point of the ground 0.5 below the kid, at y -2.5.
        var ground = UIManager.WorldToCanvasPos(new Vector3(-1.3f, -2.5f, 0f));
        Assert.Equal(ground.x, scene.tapUI.anchoredPosition.x, 3);
        Assert.Equal(ground.y, scene.tapUI.anchoredPosition.y, 3);
        var x = player.transform.position.x;
        // With timeScale at 0, a whole second passes without the player moving.
        Host.Run(1f);
        Assert.Equal(x, player.transform.position.x);

        // NextState starts the slam and hides the prompt; time runs slowed until state 4 restores
        // UIManager.initialTimeScale.
        scene.tutorial.NextState();
        Assert.True(player.slamming);
        Host.Frame(0.05f);
        Assert.Null(Prompt);
        Assert.InRange(Time.timeScale, 0.01f, 0.9f);
        Scenes.RunUntil(() => Tutorial.state == 4);
        Assert.Equal(UIManager.initialTimeScale, Time.timeScale);

        player.ResetSlam();
        player.velocity = new Vector3(20f, 0f, 0f);
        Scenes.RunUntil(() => Tutorial.state == 5 && Time.timeScale == 0f);
        Assert.Equal("Tap between blocks", Prompt);
        Assert.True(player.transform.position.x >= 61f);
        player.StartSlam();
        Host.Frame(0.05f);
        Assert.Equal(6, Tutorial.state);
        Assert.Equal(1f, Time.timeScale);

        Scenes.RunUntil(() => Tutorial.state == 7);
        Host.Run(0.15f);
        Assert.True(scene.ui.tutorialQuest.activeSelf);
        Scenes.RunUntil(() => Quest.CurrentProgress == 1);
        Assert.Equal(7, Tutorial.state);
        Scenes.RunUntil(() => Tutorial.state == 10);
        Assert.Equal(3, Quest.CurrentProgress);
        Assert.Equal(1, Tutorial.TutorialState);
        // The last reward lies about 200 units behind the player: with x at 250.4 the allowed
        // range is 49 to 51.
        Assert.InRange(LevelGenerator.lastRewardDist, (int)player.transform.position.x - 201, (int)player.transform.position.x - 199);

        // Triggers 11 and 14 move the machine on. The double-jump prompt waits for the player to
        // be 4 units higher, and each swipe prompt ends on a slamDir, up-right for 13 and
        // down-right for 20.
        Tutorial.OnTrigger(11);
        Host.Frame(0.05f);
        Assert.Equal(11, Tutorial.state);
        player.transform.position += new Vector3(0f, 4f, 0f);
        Host.Frame(0.05f);
        Assert.Equal("Swipe to Double Jump", Prompt);
        Assert.Equal(0f, Time.timeScale);
        player.slamDir = new Vector3(1f, 1f, 0f);
        Host.Frame(0.05f);
        Assert.Equal(13, Tutorial.state);
        Assert.Equal(1f, Time.timeScale);

        player.slamDir = Vector3.zero;
        Tutorial.OnTrigger(14);
        Host.Frame(0.05f);
        Assert.Equal("Swipe then tap", Prompt);
        Assert.Equal(0f, Time.timeScale);
        player.slamDir = new Vector3(1f, -1f, 0f);
        Host.Run(0.2f);
        // State 20 ends the tutorial: the component is disabled, time runs at 1 and the score
        // reads 0.
        Assert.Equal(20, Tutorial.state);
        Assert.Equal("0", scene.ui.scoreText.text);
        Assert.False(scene.tutorial.enabled);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Respawn_BeforeTheSwipeStepReturnsToTapBetweenBlocks() {
        ToBlockSection();
        player.StartSlam();
        player.velocity = new Vector3(20f, 0f, 0f);
        Host.Run(0.5f);
        // Failing after the slam in the block section respawns with no slam, velocity or direction
        // and goes back to the state 5 prompt.
        Tutorial.Failed();
        Tutorial.ResetFromDeath();
        Assert.Equal(new Vector3(61.8f, 5.5f, 0f), player.transform.position);
        Assert.False(player.slamming);
        Assert.Equal(Vector3.zero, player.velocity);
        Assert.Equal(Vector3.zero, player.slamDir);
        Host.Frame(0.05f);
        Assert.Equal(5, Tutorial.state);
        Assert.Equal("Tap between blocks", Prompt);
    }

    [Fact]
    public void Respawn_PastTheSwipeStepReturnsToSwipeThenTap() {
        AtState(13);
        player.pivotNode.localPosition = new Vector3(0f, 1f, 0f);
        player.transform.position = new Vector3(80f, 4f, 0f);
        player.dead = true;
        // A death in state 13, after the swipe step, respawns in state 14 with the pivot offset
        // cleared; here a death at x 80 respawns at x 80.8, y 5.5.
        Tutorial.ResetFromDeath();
        Assert.Equal(14, Tutorial.state);
        Assert.Equal(new Vector3(80.8f, 5.5f, 0f), player.transform.position);
        Assert.False(player.dead);
        Assert.Equal(Vector3.zero, player.pivotNode.localPosition);
        Host.Frame(0.05f);
        Assert.Equal("Swipe then tap", Prompt);
    }

    [Fact]
    public void SlamBaby_PlaysTheSuccessOncePerPromptAndNotWhenHidden() {
        ToTapPrompt();
        scene.tutorial.NextState();
        // The success animation is logged once, although SlamBaby is called on two frames of the
        // same prompt.
        var log = Log.Capture(() => {
            Tutorial.SlamBaby();
            Host.Frame(0.05f);
            Tutorial.SlamBaby();
            Host.Frame(0.05f);
        });
        Assert.Single(log.Split('\n'), line => line.Contains("SlamBabyUI plays TargetBabySuccess"));

        // A fresh scene whose SlamBabyUI is hidden logs no success at all.
        Host.Reset(true);
        var hidden = Scenes.BuildTutorial();
        Scenes.RunUntil(() => Tutorial.state == 2 && hidden.tapUI.gameObject.activeSelf);
        hidden.slamBabyUI.gameObject.SetActive(false);
        hidden.tutorial.NextState();
        log = Log.Capture(() => {
            Tutorial.SlamBaby();
            Host.Frame(0.05f);
        });
        Assert.DoesNotContain("TargetBabySuccess", log);
    }

    [Fact]
    public void Branches_OfTheStateMachine() {
        AtState(14);
        // In state 14, trigger 11 no longer applies.
        Tutorial.OnTrigger(11);
        Assert.Equal(14, Tutorial.state);

        Tutorial.state = 11;
        player.transform.position = new Vector3(0f, 4f, 0f);
        Host.Frame(0.05f);
        Assert.Equal(12, Tutorial.state);
        // NextState in state 12 neither advances nor starts a slam.
        scene.tutorial.NextState();
        Assert.Equal(12, Tutorial.state);
        Assert.False(player.slamming);

        // With SessionPlays at 2, trigger 16 ends the tutorial within one frame.
        UIManager.SessionPlays = 2;
        Tutorial.OnTrigger(16);
        Host.Frame(0.05f);
        Assert.Equal(20, Tutorial.state);
        Assert.False(scene.tutorial.enabled);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void Branches_ADeadKidSkipsTheTapPrompt() {
        scene.tutorial.simpleKid.GetComponent<Player>().dead = true;
        // With a dead kid the run reaches state 3, and no prompt is showing at the end.
        Host.Run(1.2f);
        Assert.True(Tutorial.state >= 3);
        Assert.Null(Prompt);
    }
}
