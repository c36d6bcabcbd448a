/*
 * Tests GUIStyleManager's font scaling and how GUIElement images and texts are placed by
 * alignment. The Host component initialises its button in Start and counts the frames in which
 * Draw returns true. The alignment factor times the element's size is subtracted from its point:
 * left alignment puts the top-left corner on the point, right alignment the bottom-right.
 */
using UnityEngine;
using Xunit;

public class MenuStyleTests {
    class Host : MonoBehaviour {
        public GUIElement_Button button;
        public int clicks;
        void Start() { button.Init(); }
        void OnGUI() { if (button.Draw()) clicks++; }
    }

    [Fact]
    public void StyleManagerScalesFontsOnceAndFallsBackToTheFirstStyle() {
        float refDim = GlobalInformation.RefDim;
        // RefDim 2 doubles the base sizes, so the text style, 20 points at RefDim 1 as in the next
        // test, becomes 40. The old value is restored because the field is static.
        GlobalInformation.RefDim = 2;
        try {
            Game.Start("Main");
            GUIStyleManager manager = GUIStyleManager.Instance;
            Assert.Equal(80, manager.GetStyle("title").fontSize);
            Assert.Equal(40, manager.GetStyle("text").fontSize);
            Assert.Same(manager.styles[0], manager.GetStyle("unknown"));
        } finally {
            GlobalInformation.RefDim = refDim;
        }
    }

    [Theory]
    [InlineData(Alignment.LeftAlign, 0, 0)]
    [InlineData(Alignment.Center, 0.5f, 0.5f)]
    [InlineData(Alignment.RightAlign, 1, 1)]
    public void PositionedElementsPutTheirAlignedCornerOnTheirPoint(Alignment alignment, float fx, float fy) {
        GlobalInformation.RefDim = 1;
        Game.Start("Main");
        var host = new GameObject("Host").AddComponent<Host>();
        host.button = new GUIElement_Button {
            image = new GUIElement_Image { image = Scenes.Texture("Go", 64, 32), scale = 2, position = new Vector2(0.5f, 0.25f), alignment = alignment },
            text = new GUIElement_Text { text = "Play", styleName = "text", position = new Vector2(0.5f, 0.25f), alignment = alignment } };
        Game.Play("wait 0.1");
        // The image is 128 x 64 (scaled twice), the text 4 characters of a 20-point font: 40 x 20.
        GUIDrawn image = Menu.Drawn("Go"), text = Menu.Drawn("Play", false);
        // With Center, fx = fy = 0.5. The point (0.5, 0.25) on a 1024 x 768 screen is (512, 192),
        // so the image's corner lands at (512 - 64, 192 - 32) = (448, 160).
        Assert.Equal(new Rect(512 - 128 * fx, 192 - 64 * fy, 128, 64), image.rect);
        Assert.Equal(new Rect(512 - 40 * fx, 192 - 20 * fy, 40, 20), text.rect);

        Menu.Click(image);
        Assert.Equal(1, host.clicks);
        // An inactive button no longer counts clicks on the same spot.
        host.button.active = false;
        Menu.Click(image);
        Assert.Equal(1, host.clicks);
    }
}
