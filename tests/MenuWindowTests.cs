/*
 * Tests the options window: its opening and closing transition, and that a click reaches only the
 * topmost control. It also covers the Description texts of the GUI parts, the radio list, tabs and
 * their row and column layout, the self-scrolling credits, and the logo preview with its
 * particles. Each test starts Main anew.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuWindowTests {
    [Fact]
    public void OptionsWindowOpensAndClosesWithItsTransition() {
        Game.Start("Main");
        Menu.Click("Options");
        GUIDrawn close = Menu.Drawn("Close");
        // Right after the click the window is still in transition: Close is partly transparent and
        // wider than its final 180 pixels.
        Assert.True(close.color.a < 1f && close.rect.width > 180f, close.ToString());
        Game.Play("wait 0.3");
        close = Menu.Drawn("Close");
        Assert.Equal(1f, close.color.a);
        // After 0.3 s the transition is over, with full alpha and the final rectangle.
        Assert.Equal(new Rect(612, 640, 180, 60), close.rect);

        Menu.Click("Close");
        // Closing runs the transition backwards before the window stops being drawn.
        Assert.True(Menu.Drawn("Close").color.a < 1f);
        Game.Play("wait 0.3");
        Assert.False(Menu.Shows("Close"));
    }

    [Fact]
    public void ClickGoesToTheTopmostControlOnly() {
        Game.Start("Main");
        Menu.OpenOptions();
        // The menu bar's Options button lies under the open window, whose blocker takes the click.
        Game.Play("click 914 50", "wait 0.3");
        // After the click and 0.3 s the window is still shown at full alpha, not closing.
        Assert.True(Menu.Shows("Close"));
        Assert.Equal(1f, Menu.Drawn("Close").color.a);
    }

    [Fact]
    public void DescriptionsIncludeTheirCallbacks() {
        Game.Start("Main");
        GameObject options = GameObject.Find("MenuBar").GetComponent<GUICallbackToggleObject>().m_target;
        GUIButton close = options.GetComponents<GUIButton>().Single(b => b.m_label.m_value == "options.close");
        // A description is the label key, an arrow, then each callback's own description, each one
        // followed by a space.
        Assert.Equal("options.close  \u25b6  Despawn object of tag Preview, toggle optionswindow ", close.Description);
        Assert.Equal("Window \"OptionsWindow\"", options.GetComponent<GUIWindow>().Description);
        Assert.Equal("Difficulty  \u25b6  3 buttons ", options.GetComponent<GUIRadioButtonList>().Description);

        GUIButtonList quick = options.transform.Find("TabGeneral").GetComponent<GUIButtonList>();
        // Index 3 gives null because it lies past the last describable item.
        Assert.Equal("Parent  \u25b6  Toggling System.Boolean.ParticleEffectsOn to False ", quick.GetDescriptable(1).Description);
        Assert.Equal("Parent  \u25b6  Variable \"ParticleEffectsOn\" ", quick.GetDescriptable(2).Description);
        Assert.Null(quick.GetDescriptable(3));
    }

    [Fact]
    public void ListsPickTheDifficultySwitchTabsAndSitInRowsColumnsOrTheirSprites() {
        Game.Start("Main");
        Menu.OpenOptions();
        Menu.Click("Hard");
        Assert.Equal("hard", Scenes.Difficulty.Value);
        // Only the chosen radio button is drawn as "toggle on".
        Assert.Equal(new[] { "toggle off", "toggle off", "toggle on" }, new[] { "Easy", "Medium", "Hard" }.Select(t => Menu.Drawn(t).kind));
        Rect easy = Menu.Drawn("Easy").rect, medium = Menu.Drawn("Medium").rect, hard = Menu.Drawn("Hard").rect;
        // The radio buttons sit in one row, left to right, with no overlap. Defaults sits above
        // "Switch particles" in one column, since GUI y grows downward.
        Assert.True(easy.y == hard.y && easy.xMax < medium.x && medium.xMax < hard.x);
        Rect defaults = Menu.Drawn("Defaults").rect, toggle = Menu.Drawn("Switch particles").rect;
        Assert.True(defaults.x == toggle.x && defaults.yMax < toggle.y);

        Menu.Click("More");
        // The More tab hides the General tab's controls and shows its own, and General switches
        // back.
        Assert.False(Menu.Shows("Defaults"));
        Assert.Equal(new Rect(532, 420, 300, 50), Menu.Drawn("Tilt controls").rect);
        Menu.Click("General");
        Assert.True(Menu.Shows("Defaults"));
        Assert.False(Menu.Shows("Tilt controls"));
    }

    [Fact]
    public void CreditsScrollByThemselvesUntilScrolledByHand() {
        Game.Start("Main");
        Menu.OpenOptions();
        Menu.Click("More");
        // Reads the y of the single GUITextArea on each call, so it returns the current scroll
        // position.
        System.Func<float> top = () => Simulation.Drawn.Single(d => d.owner is GUITextArea).rect.y;
        Assert.Equal(350f, top());
        Game.Play("wait 0.5");
        // The text is still at 350 after 0.5 s and has moved up by 1.5 s, so the automatic
        // scrolling starts after a delay.
        Assert.Equal(350f, top());
        Game.Play("wait 1");
        float scrolled = top();
        Assert.True(scrolled < 350f);
        Game.Play("swipe 300 400 300 390");
        float byHand = top();
        // A 10-pixel downward drag moves the text back down. It then stays put, so scrolling by
        // hand stops the automatic scrolling.
        Assert.True(byHand > scrolled);
        Game.Play("wait 0.5");
        Assert.Equal(byHand, top());
    }

    [Fact]
    public void LogoSpawnsAPreviewWithParticlesOnCloseDespawnsItAndCornersClearTheSparkles() {
        Game.Start("Main");
        // A click on the logo spawns one object tagged Preview, and the corner click at (40, 728)
        // removes the sparkles.
        Game.Play("click 512 688");
        Assert.Single(GameObject.FindGameObjectsWithTag("Preview"));
        Game.Play("click 40 728");
        Assert.Null(GameObject.Find("Sparkles"));

        Menu.OpenOptions();
        Menu.Click("Close");
        Game.Play("wait 0.3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Preview"));

        // With particle effects off, a logo click spawns no preview.
        Scenes.ParticleEffectsOn.Value = false;
        Game.Play("click 512 688");
        Assert.Empty(GameObject.FindGameObjectsWithTag("Preview"));
    }
}
